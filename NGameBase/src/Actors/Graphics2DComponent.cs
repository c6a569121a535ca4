/*
 * Wraps a Sprite for an actor and queues it for drawing each frame. TextureAsset loads the texture
 * through the asset manager, makes the source rectangle cover the whole image and resets the pivot
 * to its centre. Rotation is stored in radians but shown in degrees. MassCenter gives the pivot's
 * offset from the texture centre with Y negated, while the sprite's RotationCenter is measured
 * from the top-left. Draw rebuilds the sprite position from the owner, the offset and the camera
 * scaled by parallax; GetBoundingBox rotates the texture corners about the pivot.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NGameBase.Managers;
using NGameBase.Graphics;
using NGameBase.AssetUtilities;
using System.Xml.Serialization;

namespace NGameBase.Actors
{
    [Serializable()]
    public class Graphics2DComponent : DrawableComponent
    {
        /// <summary>
        /// Excluded from both binary and XML serialization; most properties below read and write
        /// their state straight through it.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        private Sprite m_Sprite;
        private string m_Filename;

        /// <summary>
        /// Used as the sprite layer in Draw and as the Z of the bounding box; the setter keeps it
        /// in [0, 1].
        /// </summary>
        private float m_Layer;
        private Vector2 m_ParallaxFactor;
        private float m_Rotation;

        public Graphics2DComponent()
        {
            // Scale lives on the sprite, so this writes through to m_Sprite.
            Scale = 1f;
            m_ParallaxFactor = new Vector2(0, 0);
        }

        [TypeConverter(typeof(PropertyContentConverter<Basic2DTexture>))]
        public string TextureAsset
        {
            get
            {
                return m_Filename;
                
            }
            set
            {
                m_Filename = value;
                // The source rectangle is sized to the full texture, so Rect and all size-based
                // maths use the whole image.
                m_Sprite.Texture = AssetManager.Instance.GetAsset<Basic2DTexture, Texture2D>(m_Filename);
                m_Sprite.SrcRect.Width = m_Sprite.Texture.Width;
                m_Sprite.SrcRect.Height = m_Sprite.Texture.Height;
                // A MassCenter of zero maps to RotationCenter (w/2, h/2), e.g. (32, 16) for a
                // 64x32 texture.
                MassCenter = Vector2.Zero;
            }
        }

        public Rectangle Rect
        {
            get
            {
                return m_Sprite.SrcRect;
            }
            set
            {
            }
        }

        public float Layer
        {
            get
            {
                return m_Layer;
            }
            set
            {
                // Clamped to [0, 1], so 1.4 becomes 1 and -0.2 becomes 0.
                m_Layer = Math.Max(0, Math.Min(1, value));
            }
        }

        public Vector2 ParallaxFactor
        {
            get
            {
                return m_ParallaxFactor;
            }
            set
            {
                // Each axis is clamped to [0, 1]; in Draw, 0 adds none of the camera centre to the
                // position and 1 adds all of it.
                m_ParallaxFactor = new Vector2(Math.Max(0, Math.Min(1, value.X)), Math.Max(0, Math.Min(1, value.Y)));
                m_Sprite.Parallax = m_ParallaxFactor;
            }
        }

        public float Rotation
        {
            get
            {
                // Converts stored radians to degrees; setting 90 stores about 1.5708 and reads
                // back 90.
                return m_Rotation / (float)Math.PI * 180.0f;
            }
            set
            {
                m_Sprite.Rotation = m_Rotation = value / 180.0f * (float)Math.PI;
            }
        }

        public Vector2 MassCenter
        {
            get
            {
                // Half sizes use integer division, so a 65-pixel width has its centre taken as 32.
                return new Vector2(m_Sprite.RotationCenter.X - (Rect.Right - Rect.Left) / 2,
                    -(m_Sprite.RotationCenter.Y - (Rect.Bottom - Rect.Top) / 2));
            }
            set
            {
                // Inverse of the getter: adds the half size back and flips Y so RotationCenter is
                // measured from the top-left.
                Vector2 pos = value + new Vector2((Rect.Right - Rect.Left) / 2, -(Rect.Bottom - Rect.Top) / 2);
                m_Sprite.RotationCenter = new Vector2(pos.X , -pos.Y);
            }
        }

        public bool Mirrored
        {
            get
            {
                return m_Sprite.Mirrored;
            }
            set
            {
                m_Sprite.Mirrored = value;
            }
        }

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

        public override BoundingBox GetBoundingBox()
        {
            // Corners are taken relative to the pivot so the rotation below turns them about it.
            Vector3[] corners = new Vector3[4];
            Vector3 rotationCenter = new Vector3(m_Sprite.RotationCenter.X, m_Sprite.RotationCenter.Y, 0);
            corners[0] = new Vector3(0, 0, 0) - rotationCenter;
            corners[1] = new Vector3(0, Rect.Bottom - Rect.Top, 0) - rotationCenter;
            corners[2] = new Vector3(Rect.Right - Rect.Left, 0, 0) - rotationCenter;
            corners[3] = new Vector3(Rect.Right - Rect.Left, Rect.Bottom - Rect.Top, 0) - rotationCenter;


            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;

            for (int i = 0; i < 4; ++i)
            {
                Vector2 rotated = new Vector2();
                // Rotates by the component's own angle only; the owner's rotation is not part of
                // this box.
                rotated.X = (float)Math.Cos(m_Rotation) * corners[i].X - (float)Math.Sin(m_Rotation) * corners[i].Y;
                rotated.Y = (float)Math.Sin(m_Rotation) * corners[i].X + (float)Math.Cos(m_Rotation) * corners[i].Y;
                minX = Math.Min(minX, rotated.X);
                // Y is negated while collecting the extremes, giving a box with Y pointing the
                // other way from the sprite's.
                minY = Math.Min(minY, -rotated.Y);
                maxX = Math.Max(maxX, rotated.X);
                maxY = Math.Max(maxY, -rotated.Y);
            }
            // origin equals the negated MassCenter, so subtracting it adds the pivot's offset from
            // the texture centre.
            Vector3 origin = new Vector3((Rect.Right - Rect.Left) / 2 - rotationCenter.X, -(Rect.Bottom - Rect.Top) / 2 + rotationCenter.Y, 0);

            Vector3 min3 = new Vector3(minX, minY, m_Layer) + m_Offset - origin;
            Vector3 max3 = new Vector3(maxX, maxY, m_Layer) + m_Offset - origin;
            // Scaling comes last and applies to the offset and layer Z too; with Scale 2 an offset
            // X of 10 moves the box by 20.
            min3 *= Scale; max3 *= Scale;
            return new BoundingBox(min3, max3);
        }

        public override void Draw(GameTime gametime)
        {
            if (m_Sprite.Texture == null)
            {
                return;
            }

            Vector2 cameraShift = CameraManager.Instance.ActiveCamera.Center;
            // Whole pixels: owner X 100, offset 0, width 64, camera X 50 and parallax 0.5 give 100
            // - 32 + 25 = 93; in Y half the height is added instead.
            m_Sprite.Position.X = (int)(Owner.Position.X + m_Offset.X - m_Sprite.SrcRect.Width / 2 + cameraShift.X * m_ParallaxFactor.X);
            m_Sprite.Position.Y = (int)(Owner.Position.Y + m_Offset.Y + m_Sprite.SrcRect.Height / 2 + cameraShift.Y * m_ParallaxFactor.Y);
            m_Sprite.Rotation = m_Rotation + Owner.Rotation;
            // Offset Z is added after Layer's clamp, so the sprite layer is the sum.
            m_Sprite.Layer = m_Layer + m_Offset.Z;

            GraphicsManager.Instance.TransparentSprites.Add(m_Sprite);
        }


        public override void HandleEvent(GameEvent ev)
        {
            // Mirror events, as sent by Physics2DComponent, toggle mirroring; every event still
            // reaches the base handler.
            if (ev.Name == "Mirror")
            {
                Mirrored = !Mirrored;
            }
            base.HandleEvent(ev);
        }
    }
}
