using Microsoft.Xna.Framework;

namespace NGameBase
{
    /// <summary>
    /// Converts between the game's pixels and the physics simulation's metres, at one fixed ratio.
    /// </summary>
    public static class ConvertUnits
    {
        // 50 pixels make a metre: a 96 px bee is about two metres, the 20 m/s speed cap is
        // 1000 px/s and the probe 600 px below a bee reaches 12 m down.
        private const float kPixelsPerMeter = 50.0f;

        public static float ToMeters(float pixels)
        {
            return pixels / kPixelsPerMeter;
        }

        public static Vector2 ToMeters(Vector2 pixels)
        {
            return pixels / kPixelsPerMeter;
        }

        public static BoundingBox ToMeters(BoundingBox pixels)
        {
            return new BoundingBox(pixels.Min / kPixelsPerMeter, pixels.Max / kPixelsPerMeter);
        }

        public static Vector2 ToPixels(Vector2 meters)
        {
            return meters * kPixelsPerMeter;
        }

        /// <summary>
        /// Only the translation is scaled; the rotation part is kept.
        /// </summary>
        public static Matrix ToPixels(Matrix meters)
        {
            meters.Translation *= kPixelsPerMeter;
            return meters;
        }
    }
}
