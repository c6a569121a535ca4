using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NGameBase.Graphics;

namespace NGameBase.Managers
{
    /// <summary>
    /// this stands for everything graphics. usually just stuff related to the window etc.
    /// also contains the primary graphics device
    /// </summary>
    public class GraphicsManager : Singleton<GraphicsManager>
    {
        protected GraphicsDeviceManager m_GraphicsDeviceManager;

        private GraphicsManager()
        {
            m_TranspSpriteList = new List<Sprite>();
        }

        public void Initialize(IServiceProvider provider, IntPtr window_handle)
        {
            // A zero handle makes the game use its own window. Any other handle sends rendering to
            // that external window.
            if (window_handle == System.IntPtr.Zero)
            {
                m_GraphicsDeviceManager = new MyGraphicsDeviceManager(Singleton<DataManager>.Instance.Game);
            }
            else
            {
                m_GraphicsDeviceManager = new MyGraphicsDeviceManager(Singleton<DataManager>.Instance.Game, window_handle);
            }
            // ApplyChanges below is needed for this 1024x768 request to take effect before the
            // viewport is read.
            m_GraphicsDeviceManager.PreferredBackBufferWidth = 1024;
            m_GraphicsDeviceManager.PreferredBackBufferHeight = 768;

            m_GraphicsDeviceManager.ApplyChanges();

            // The aspect is read from the viewport that was actually created, which may differ
            // from the requested size.
            m_Aspect = (float)m_GraphicsDeviceManager.GraphicsDevice.Viewport.Width / (float)m_GraphicsDeviceManager.GraphicsDevice.Viewport.Height;
        }

        /// <summary>
        /// window's 'render' width. 
        /// 
        /// in fullscreen this is always the native resolution
        /// </summary>
        public int WindowWidth
        {
            get { return m_GraphicsDeviceManager.GraphicsDevice.Viewport.Width; }
        }

        /// <summary>
        /// window's 'render' height
        /// 
        /// in fullscreen this is always the native resolution
        /// </summary>
        public int WindowHeight
        {
            get { return m_GraphicsDeviceManager.GraphicsDevice.Viewport.Height; }
        }

        /// <summary>
        /// window size. only changeable if FullScreen == false
        /// </summary>
        public Vector2 WinindowSize
        {
            get
            {
                Viewport vp = m_GraphicsDeviceManager.GraphicsDevice.Viewport;
                return new Vector2(vp.Width, m_GraphicsDeviceManager.GraphicsDevice.Viewport.Height);
            }
            set
            {
                m_GraphicsDeviceManager.PreferredBackBufferWidth = (int)value.X;
                m_GraphicsDeviceManager.PreferredBackBufferHeight = (int)value.Y;
                // The aspect here comes from the requested size, not the viewport, and a height of
                // zero gives infinity or NaN.
                m_Aspect = value.X / value.Y;
                m_GraphicsDeviceManager.ApplyChanges();
            }
        }

        /// <summary>
        /// toggles fullscreen on/off
        /// </summary>
        public void ToggleFullscreen()
        {
            m_GraphicsDeviceManager.ToggleFullScreen();
        }

        public float m_Aspect;

        private List<Sprite> m_TranspSpriteList;

        public List<Sprite> TransparentSprites
        {
            get { return m_TranspSpriteList; }
            set { m_TranspSpriteList = value; }
        }

        public GraphicsDevice Device
        {
            get { return m_GraphicsDeviceManager.GraphicsDevice; }
        }

    }
}
