using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using NGameBase.Graphics;
using NGameBase.AssetUtilities;
using NGameBase.Managers;
using System.IO;
using System.ComponentModel;

namespace NGameBase.Actors
{
    /// <summary>
    /// Tile-sheet animation drawn through the sprite queue. The texture sheet is cut into TileX by
    /// TileY cells numbered row by row, and the active animation is a named list of (cell index,
    /// flip) pairs stepped once per UpdateInterval.
    /// </summary>
    [Serializable()]
    public class Animated2DComponent : DrawableComponent
    {
        /// <summary>
        /// Default animated component. Just set texture file to a texture and animation settings file to activate it.
        /// </summary>
        public Animated2DComponent()
            : base()
        {
            // Goes through the property setter, so this becomes 500 ms, stored as 5,000,000 ticks.
            UpdateInterval = 500;
            Scale = 1;
            // Zero parallax means the sprite ignores the camera centre and stays fixed in world
            // space.
            m_ParallaxFactor = new Vector2(0, 0);
        }

        /// <summary>
        /// Draw the animation
        /// </summary>
        /// <param name="gametime"></param>
        public override void Draw(GameTime gametime)
        {
            // If texture has not been loaded, do not try and draw it.
            if (m_Sprite.Texture == null)
                return;

            // Do animation
            if (m_ActiveAnimation != null)
            {
                // Read time from gametime
                TimeSpan newtime = gametime.TotalGameTime;

                // If time elapsed, update next animation
                if (newtime.Subtract(m_LastTime).Ticks > m_UpdateInterval)
                {
                    // Resets to the current time rather than adding one interval, so a long frame
                    // skips ahead to a single step instead of playing several frames back to back.
                    m_LastTime = gametime.TotalGameTime;

                    // Update to next animation index in animation, so that current_index < than animation length
                    m_CurrentFrame = (m_CurrentFrame + 1) % m_Animation.Animations[m_ActiveAnimation].Count;

                    // Divide current image index with the tilex number of images, remainder gives tile coordinates
                    m_Sprite.SrcRect.X = m_Animation.TileX * (m_Animation.Animations[m_ActiveAnimation][m_CurrentFrame].First %
                                        (m_Sprite.Texture.Width / m_Animation.TileX));

                    // Vice versa
                    m_Sprite.SrcRect.Y = m_Animation.TileY * (m_Animation.Animations[m_ActiveAnimation][m_CurrentFrame].First /
                                        (m_Sprite.Texture.Width / m_Animation.TileX));
                }

                // Update direction if on the next animation is specified by the animation file. Normal behaviour is to
                // use the previously chosen direction.
                try
                {
                    // This works as an XOR: the frame's own flip is reversed when the component is
                    // mirrored. An active animation name that is missing from the settings throws
                    // here, and the empty catch keeps the previous mirroring.
                    m_Sprite.Mirrored = (m_Animation.Animations[m_ActiveAnimation][m_CurrentFrame].Second && !m_Mirrored) || (!m_Animation.Animations[m_ActiveAnimation][m_CurrentFrame].Second && m_Mirrored);
                }
                catch (Exception)
                {

                }
            }

            // The parallax term adds a share of the camera centre. With a factor of 0.5 and the
            // camera at x = 200, the sprite shifts 100 units.
            Vector2 cam_center = Singleton<CameraManager>.Instance.ActiveCamera.Center;

            // Update the texture position according to the bounding box.
            m_Sprite.Position.X = (int)(Owner.Position.X + m_Offset.X - m_Sprite.SrcRect.Width / 2 + cam_center.X * m_ParallaxFactor.X);
            // X subtracts half the tile width but Y adds half the tile height, because world Y
            // points up while the source rectangle's Y points down.
            m_Sprite.Position.Y = (int)(Owner.Position.Y + m_Offset.Y + m_Sprite.SrcRect.Height / 2 + cam_center.Y * m_ParallaxFactor.Y);

            m_Sprite.Rotation = m_Rotation + Owner.Rotation;
            // Offset.Z acts as a small depth bias on top of Layer. Layer itself is clamped to
            // 0..1, but the sum is not clamped.
            m_Sprite.Layer = m_Layer + m_Offset.Z;

            // Nothing is drawn here. The sprite is only queued for the graphics manager, so the
            // position and rotation set above must be final before this line.
            Singleton<GraphicsManager>.Instance.TransparentSprites.Add(m_Sprite);
        }

        /// <summary>
        /// Animated component has to calculate its own bounding box based on all the rotations of the
        /// texture itself.
        /// </summary>
        /// <returns></returns>
        public override BoundingBox GetBoundingBox()
        {
            // top_left, bottom_left, top_right, down_right in it's own coordinates, which is sprite
            // center at 0,0
            Vector3[] vertices = new Vector3[4];
            // The corners are taken relative to the rotation centre, so the box rotates about the
            // same point the sprite does.
            Vector3 old_center = new Vector3(m_Sprite.RotationCenter.X, m_Sprite.RotationCenter.Y, 0);

            // Mess around with the order to get correct rotation. Starts at the left bottom corner
            // of the sprite in its own coordinate system
            vertices[0] = new Vector3(0, 0, 0) - old_center;
            vertices[1] = new Vector3(0, m_Animation.TileY, 0) - old_center;
            vertices[2] = new Vector3(m_Animation.TileX, 0, 0) - old_center;
            vertices[3] = new Vector3(m_Animation.TileX, m_Animation.TileY, 0) - old_center;

            // Calculate the coordinates of top_left and bottom_right in the sprite
            // rotated coordinate system.
            float xmin = float.MaxValue, ymin = float.MaxValue, xmax = float.MinValue, ymax = float.MinValue;
            // Rotates each corner by m_Rotation and negates Y into world-up space. The min/max
            // over all four corners gives an axis-aligned box that contains the rotated tile.
            for (int i = 0; i < 4; i++)
            {
                Vector2 new_vertex = new Vector2();
                new_vertex.X = (float)Math.Cos(m_Rotation) * vertices[i].X - (float)Math.Sin(m_Rotation) * vertices[i].Y;
                new_vertex.Y = (float)Math.Sin(m_Rotation) * vertices[i].X + (float)Math.Cos(m_Rotation) * vertices[i].Y;
                xmin = Math.Min(xmin, new_vertex.X);
                ymin = Math.Min(ymin, -new_vertex.Y);
                xmax = Math.Max(xmax, new_vertex.X);
                ymax = Math.Max(ymax, -new_vertex.Y);
            }

            // Integer division: with TileX = 33 this gives 16, so odd tile sizes are off by half a
            // pixel.
            Vector3 new_center = new Vector3(m_Animation.TileX / 2 - old_center.X, -m_Animation.TileY / 2 + old_center.Y, 0);

            // Add in the rotation vector for the sprite, then make the order use the same logic
            // for the sorting functions in bounding boxes.
            Vector3 top_left = new Vector3(xmin, ymin, m_Layer) + m_Offset -new_center;
            Vector3 bottom_right = new Vector3(xmax, ymax, m_Layer) + m_Offset -new_center;

            // Scaling comes after the offset is added, so the offset is scaled too.
            top_left *= Scale;
            bottom_right *= Scale;

            return new BoundingBox(top_left, bottom_right);
        }

        /// <summary>
        /// Action on events
        /// </summary>
        /// <param name="ev">Event</param>
        public override void HandleEvent(GameEvent ev)
        {
            // The event data must be a Vector2, or the cast throws. A positive X mirrors, and zero
            // or negative X un-mirrors.
            if (ev.Name == "Mirror")
            {
                Vector2 direction = (Vector2)ev.Data;
                Mirrored = direction.X > 0;
            }

            base.HandleEvent(ev);
        }

        [NonSerialized()]
        private Sprite m_Sprite;
        [NonSerialized()]
        private int m_CurrentFrame;
        /// <summary>
        /// This is the only animation state that is serialized. The sprite, current frame and timer
        /// are rebuilt at run time.
        /// </summary>
        private AnimationSettings m_Animation = new AnimationSettings();
        [NonSerialized()]
        private TimeSpan m_LastTime;
        
        private string m_ActiveAnimation;
        private string m_Filename;
        private float m_Rotation;
        private long m_UpdateInterval;
        private float m_Layer;
        private Vector2 m_ParallaxFactor;
        private bool m_Mirrored;

        /// <summary>
        /// Get or set the active animation.
        /// </summary>
        [TypeConverter(typeof(ActiveAnimationConverter))]
        public string ActiveAnimation
        {
            get
            {
                return m_ActiveAnimation;
            }
            set 
            {
                m_ActiveAnimation = value;
            }

        }
        /// <summary>
        /// Animation file name
        /// </summary>
        [TypeConverter(typeof(PropertyContentConverter<Animated2DTexture>))]
        public string TextureFile
        {
            get { return m_Filename; }
            set
            {
                m_Filename = value;
                // The setter depends on m_Sprite already existing. If the asset is not found, no
                // settings are read and the animation state stays as it was.
                m_Sprite.Texture = Singleton<AssetManager>.Instance.GetAsset<Animated2DTexture, Texture2D>(m_Filename);

                // Loading the file name will automatically load the animation settings for this
                // particular asset.
                if (m_Sprite.Texture != null)
                {
                    // Without a .anim file, the whole texture becomes a single frame.
                    // m_ActiveAnimation stays null in that case, so Draw skips the animation step
                    // entirely.
                    if (ReadSettings(value) == false)
                    {
                        // If there was no animation settings, the whole tile is regarded as one frame

                        m_Animation.TileX = m_Sprite.SrcRect.Width = m_Sprite.Texture.Width;
                        m_Animation.TileY = m_Sprite.SrcRect.Height = m_Sprite.Texture.Height;
                    }
                    else
                    {
                        // Read the first animation if there are several, and use it as an active animation
                        // by default

                        foreach (KeyValuePair<string, List<Pair<int, bool>>> pair in m_Animation.Animations)
                        {
                            // Dictionary enumeration order is not guaranteed, so "first" means
                            // whatever key the enumerator yields first.
                            m_ActiveAnimation = pair.Key;
                            break;
                        }
                    }

                    // Resets the rotation centre to the tile's middle for the new tile size.
                    MassCenter = Vector2.Zero;
                }

                
            }
        }

        /// <summary>
        /// Read animation settings from the file (if found) with the same name as the tilefile
        /// with .anim after it.
        /// </summary>
        /// <param name="file_name">Name of the tilefile</param>
        /// <returns></returns>
        private bool ReadSettings(string file_name)
        {
            try
            {
                // Only the base name is kept, so "hero.png" in any folder maps to "hero.anim" in
                // the animated texture asset folder.
                string anim_file = Path.GetFileNameWithoutExtension(file_name);
                anim_file += ".anim";

                string folder = Singleton<AssetManager>.Instance.GetAssetFolder<Animated2DTexture>(true);
                folder += anim_file;
                // Any failure to load or parse, not just a missing file, is logged and handled as
                // "no settings".
                m_Animation = Singleton<SerializingManager>.Instance.LoadFromFile<AnimationSettings>(folder);

                m_Sprite.SrcRect.Width = m_Animation.TileX;
                m_Sprite.SrcRect.Height = m_Animation.TileY;

                return true;
            }
            catch (Exception)
            {
                Singleton<Logger>.Instance.Log("No animation definitions were found for " + file_name);
                return false;
            }
        }



        /// <summary>
        /// Get or set the rotation in degrees. Rotation is CLOCKWISE.
        /// </summary>
        public float Rotation
        {
            get
            {
                return m_Rotation * 180 / (float)Math.PI;
            }
            set
            {
                // Degrees are converted to radians. 90 is stored as about 1.5708.
                m_Sprite.Rotation = m_Rotation = (value / 180 * (float)Math.PI);
            }
        }
        /// <summary>
        /// Get or set the rotation origin. This defines what coordinates
        /// of the animation is considered to be the true center of the component.
        /// Use it for example to make the player rotate about the feet and not the head.
        /// </summary>
        public Vector2 MassCenter
        {
            get
            {
                // MassCenter is measured from the tile centre with Y up, while RotationCenter is
                // measured from the top-left with Y down. For a 64x64 tile, a centre of (32,32)
                // reads back as (0,0).
                return new Vector2(m_Sprite.RotationCenter.X - m_Animation.TileX / 2, -m_Sprite.RotationCenter.Y + m_Animation.TileY / 2);
            }
            set
            {
                // Makes rotation at the middle of the image
                Vector2 new_center = value +
                                     new Vector2(m_Animation.TileX / 2, -m_Animation.TileY/2);

                // For the 64x64 tile, setting (0,-16) gives a RotationCenter of (32,48), which is
                // lower in the image, such as the feet.
                m_Sprite.RotationCenter = new Vector2(new_center.X, -new_center.Y);
            }
        }

        /// <summary>
        /// Get or set the update interval in ms
        /// </summary>
        public long UpdateInterval
        {
            get
            {
                return m_UpdateInterval / TimeSpan.TicksPerMillisecond;
            }
            set
            {
                // Stored in ticks, where 1 ms is 10,000 ticks. Values below 1 ms become 1 ms, so
                // the interval is never zero or negative.
                m_UpdateInterval = Math.Max(value, 1) * TimeSpan.TicksPerMillisecond;
            }
        }
        /// <summary>
        /// Get or set the depth (0 = close, 1 = far away)
        /// </summary>
        public float Layer
        {
            get
            {
                return m_Layer;
            }
            set
            {
                m_Layer = Math.Max(0, Math.Min(1, value));
            }
        }
        /// <summary>
        /// Parallax factor defines how much the item should offset itself when rendering
        /// </summary>
        public Vector2 ParallaxFactor
        {
            get
            {
                return m_ParallaxFactor;
            }
            set
            {
                m_ParallaxFactor = new Vector2(Math.Max(0, Math.Min(1, value.X)),
                                               Math.Max(0, Math.Min(1, value.Y)));
                // Each axis is clamped to 0..1 before it is passed on to the sprite.
                m_Sprite.Parallax = m_ParallaxFactor;
            }
        }

        /// <summary>
        /// Mirror to the active animation direction.
        /// </summary>
        public bool Mirrored
        {
            get { return m_Mirrored; }
            set { m_Mirrored = value; }
        }

        /// <summary>
        /// Scale of the animation in its current position.
        /// </summary>
        public float Scale
        {
            get
            {
                return m_Sprite.Scale;
            }
            set
            {
                m_Sprite.Scale = value;
            }
        }

        /// <summary>
        /// Used to suggest that a certain animation should be used.
        /// </summary>
        public class ActiveAnimationConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                List<string> list = new List<string>();

                // context.Instance must be an Animated2DComponent, or the cast throws. This lists
                // the animation names in the property editor's dropdown.
                foreach (KeyValuePair<string, List<Pair<int, bool>>> pair in
                         ((Animated2DComponent)context.Instance).m_Animation.Animations)
                {
                    list.Add(pair.Key);
                }

                return new StandardValuesCollection(list);
            }
        }
    }
}
