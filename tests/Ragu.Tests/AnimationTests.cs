/*
 * Checks animation handling inside TheGame.Run in two ways. First, an AnimationSettings object is
 * saved through SerializingManager and read back, and it must keep its tile size, its named
 * animation lists and their entries. Second, an Animated2DComponent is drawn at spaced times, and
 * its source rectangle must step through 96-pixel tiles and wrap. The second test reads each
 * result from the sprite queued in GraphicsManager during Draw. That is why the queue is cleared
 * before every draw and once more after the loop.
 */
using System.Collections.Generic;
using System.IO;
using NGameBase;
using NGameBase.Actors;
using NGameBase.Managers;
using Xunit;

namespace Ragu.Tests
{
    /// <summary>
    /// Animation settings as .anim files hold them, and the tile stepping they drive.
    /// </summary>
    public class AnimationTests
    {
        [Fact]
        public void AnimationSettings_KeepTilesAndFramesThroughAFile()
        {
            TheGame.Run(() =>
            {
                AnimationSettings settings = new AnimationSettings();
                settings.TileX = 32;
                settings.TileY = 48;
                settings.Animations["Walk"] = new List<Pair<int, bool>> { new Pair<int, bool> { First = 3, Second = true } };
                // An empty animation list is included so the read-back check can show it stays
                // present and empty rather than being dropped.
                settings.Animations["Rest"] = new List<Pair<int, bool>>();
                string file = Path.GetTempFileName();
                Singleton<SerializingManager>.Instance.SaveToFile(settings, file);

                AnimationSettings read = Singleton<SerializingManager>.Instance.LoadFromFile<AnimationSettings>(file);
                Assert.Equal(32, read.TileX);
                Assert.Equal(48, read.TileY);
                // Keys are compared as a sequence, so the order Walk then Rest must survive the
                // file, not just the set of names.
                Assert.Equal(new[] { "Walk", "Rest" }, read.Animations.Keys);
                Assert.Equal(3, read.Animations["Walk"][0].First);
                Assert.True(read.Animations["Walk"][0].Second);
                Assert.Empty(read.Animations["Rest"]);
            });
        }

        [Fact]
        public void Animated2D_StepsToTheNextTileAfterItsInterval()
        {
            TheGame.Run(() =>
            {
                Actor bee = new Actor();
                Animated2DComponent animation = new Animated2DComponent();
                animation.Owner = bee;
                animation.TextureFile = "PinkBeeAnimation";
                // With 100 as the interval and draws at 0.2, 0.25, 0.35, 0.5 and 0.65, the
                // expected tiles 1, 1, 2, 3, 0 allow at most one step per 100 ms. At 0.25, only 50
                // ms after 0.2, the tile holds, and after index 3 it wraps to 0.
                animation.UpdateInterval = 100;
                bee.AddComponent(animation);

                List<int> tiles = new List<int>();
                foreach (double t in new[] { 0.2, 0.25, 0.35, 0.5, 0.65 })
                {
                    Singleton<GraphicsManager>.Instance.TransparentSprites.Clear();
                    bee.Draw(TheGame.Time(t, 0.05));
                    // Dividing the source rectangle's X by the 96-pixel tile width turns the first
                    // queued sprite into a tile index.
                    tiles.Add(Singleton<GraphicsManager>.Instance.TransparentSprites[0].SrcRect.X / 96);
                }
                Singleton<GraphicsManager>.Instance.TransparentSprites.Clear();
                Assert.Equal(new[] { 1, 1, 2, 3, 0 }, tiles);
                // The bounding box must be exactly one tile wide, not the width of the whole
                // texture.
                Assert.Equal(96, bee.BoundingBox.Max.X - bee.BoundingBox.Min.X);
            });
        }
    }
}
