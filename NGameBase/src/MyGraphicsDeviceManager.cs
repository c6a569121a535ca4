/*
 * Extends GraphicsDeviceManager so the device can render into a given window. Both constructors
 * subscribe to PreparingDeviceSettings, and the handler puts the stored handle into the
 * presentation parameters unless it is IntPtr.Zero, which keeps the default game window.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class MyGraphicsDeviceManager : GraphicsDeviceManager
{
    private IntPtr m_WindowHandle;

    public MyGraphicsDeviceManager(Microsoft.Xna.Framework.Game game)
        : base(game)
    {
        m_WindowHandle = IntPtr.Zero;
        PreparingDeviceSettings += OnPreparingDeviceSettings;
    }

    public MyGraphicsDeviceManager(Microsoft.Xna.Framework.Game game, IntPtr window_handle)
        : base(game)
    {
        m_WindowHandle = window_handle;
        PreparingDeviceSettings += OnPreparingDeviceSettings;
    }

    protected void OnPreparingDeviceSettings(Object sender, PreparingDeviceSettingsEventArgs args)
    {
        if (m_WindowHandle != IntPtr.Zero)
        {
            args.GraphicsDeviceInformation.PresentationParameters.DeviceWindowHandle = m_WindowHandle;
        }
    }
}
