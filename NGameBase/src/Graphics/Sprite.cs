using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace NGameBase.Graphics
{
    public struct Sprite
    {
        /// <summary>
        /// The source rectangle of the texture that represents
        /// the area of the texture that will actually be drawn.
        /// </summary>
        public Rectangle SrcRect;

        /// <summary>
        /// The center of rotation.
        /// Rotation is relative to the texture center.
        /// </summary>
        public Vector2 RotationCenter;
        /// <summary>
        /// The rotation value in radians.
        /// </summary>
        public float Rotation;

        /// <summary>
        /// The position to which the texture will be drawn.
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// The scale of the texture.
        /// </summary>
        public float Scale;

        /// <summary>
        /// The texture to be drawn.
        /// </summary>
        public Texture2D Texture;

        /// <summary>
        /// The layer depth used with SpriteSortMode.BackToFront.
        /// 0 is front, 1 is back.
        /// </summary>
        public float Layer;

        /// <summary>
        /// If true the texture will be drawn mirrored.
        /// </summary>
        public bool Mirrored;

        /// <summary>
        /// Scroll offset compared with camera pos;
        /// Vector2(1,1) = no parallax
        /// </summary>
        public Vector2 Parallax;
    }
}
