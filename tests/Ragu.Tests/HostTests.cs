/*
 * Covers what an editor embedding the game relies on. The EditorHost example runs as a separate
 * process. A level is saved with SerializingManager and read back. The actor nearest a point is
 * picked through the camera's screen and world transforms. The component Factory and the
 * AssetManager listings are checked. Every test except the EditorHost run works inside TheGame.Run
 * on the shared managers.
 */
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework;
using NGameBase;
using NGameBase.Actors;
using NGameBase.Managers;
using NTestGame;
using Xunit;

namespace Ragu.Tests
{
    /// <summary>
    /// What an embedding editor calls: hosted start, save and load, picking, creators.
    /// </summary>
    public class HostTests
    {
        [Fact]
        public void EditorHost_DrivesTheGameWithManualTickToTheMenuThenLoadsPicksAndSaves()
        {
            // The build configuration is the name of the folder above the test output folder, for
            // example Debug for bin/Debug/net10.0. This way the EditorHost build of the same
            // configuration is run.
            string configuration = new DirectoryInfo(System.AppContext.BaseDirectory).Parent.Name;
            string folder = Path.GetFullPath(Path.Combine(System.AppContext.BaseDirectory,
                "../../../../../examples/EditorHost/bin", configuration, "net10.0"));
            string saved = Path.GetTempFileName();
            // EditorHost gets the level to open and a temporary file to save into. Only its
            // standard output and exit code are checked.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "EditorHost.dll Game/Garden.level " + saved);
            start.WorkingDirectory = folder;
            start.RedirectStandardOutput = true;
            using (Process host = Process.Start(start))
            {
                // Output is read to the end before waiting, so a full output pipe cannot stall the
                // host while the test waits for it to exit.
                string output = host.StandardOutput.ReadToEnd();
                Assert.True(host.WaitForExit(60000));
                Assert.Equal(0, host.ExitCode);
                Assert.Contains("state: MenuState", output);
                // Garden must load with 7 actors, and the saved file must read back with the same
                // 7.
                Assert.Contains("loaded: Garden with 7 actors", output);
                Assert.Contains("picked: ", output);
                Assert.Contains("(7 actors read back)", output);
            }
        }

        [Fact]
        public void SaveAndLoad_ALevelComesBackWithTheSameActorsAndComponents()
        {
            TheGame.Run(() =>
            {
                // A player is added beforehand and must still be counted after the level is saved
                // and read back, so reading a level file must not change DataManager's players.
                Singleton<DataManager>.Instance.Players.Add(new Player(Singleton<InputManager>.Instance.Controllers[4], EColor.EPink));
                int players = Singleton<DataManager>.Instance.Players.Count;
                TheGame.Load("Game/Garden.level");
                LevelBase level = Singleton<DataManager>.Instance.Level;
                string file = Path.GetTempFileName();
                Singleton<SerializingManager>.Instance.SaveToFile(level, file);

                Level copy = Singleton<SerializingManager>.Instance.LoadFromFile<Level>(file);
                Assert.Equal(players, Singleton<DataManager>.Instance.Players.Count);
                Assert.Equal(level.Actors.Count, copy.Actors.Count);
                // Actors are compared in order by name, by position, and by the ordered list of
                // their component types.
                for (int i = 0; i < level.Actors.Count; i++)
                {
                    Assert.Equal(level.Actors[i].Name, copy.Actors[i].Name);
                    Assert.Equal(level.Actors[i].Position, copy.Actors[i].Position);
                    Assert.Equal(level.Actors[i].Components.ConvertAll(c => c.GetType()), copy.Actors[i].Components.ConvertAll(c => c.GetType()));
                }
                Assert.Equal(EColor.EWhite, TheGame.Part<FlowerComponent>(copy.Actors.Find(a => a.Name == "WhitePlant")).Color);
                foreach (Actor actor in copy.Actors)
                    foreach (ActorComponent component in actor.Components)
                        component.Destroy();
            });
        }

        [Fact]
        public void Picking_TheActorNearestAScreenPointAndNothingBeyondRange()
        {
            TheGame.Run(() =>
            {
                TheGame.ToMenu();
                Singleton<GameStateManager>.Instance.PushState(TheGame.Load("Game/Meadow.level"));
                TheGame.Frames(2);
                Camera camera = Singleton<CameraManager>.Instance.ActiveCamera;
                Actor flower = TheGame.Named("YellowPlant");
                // A point 20 units right of the yellow flower's centre goes to screen space and
                // back to world space, so picking is tested through both transforms.
                Vector2 screen = camera.TransformWorldToScreen(new Vector2(flower.GetCenter().X + 20, flower.GetCenter().Y));
                Assert.Same(flower, Singleton<DataManager>.Instance.FindClosestActor(camera.TransformScreenToWorld(screen)));
                // A point five million units away must find no actor at all.
                Assert.Null(Singleton<DataManager>.Instance.FindClosestActor(new Vector2(5000000, 0)));

                // With nothing to frame the camera keeps its view, and picking still works.
                TheGame.LoadActors(TheGame.Actor("Rock", 0, 0));
                // camera.Update runs once before picking, and the same screen point, mapped again,
                // must now land nearest the lone Rock at the origin.
                camera.Update();
                Assert.Same(TheGame.Named("Rock"), Singleton<DataManager>.Instance.FindClosestActor(camera.TransformScreenToWorld(screen)));
            });
        }

        [Fact]
        public void Factory_ListsTheComponentTypesAndBuildsOneByName()
        {
            TheGame.Run(() =>
            {
                var creators = Factory<ActorComponent>.Instance.GetCreators();
                Assert.Contains("Physics2DComponent", creators);
                Assert.Contains("FlowerComponent", creators);
                // ControllerComponent must be absent from the creator list while the other named
                // components are present. SpawnComponent must be buildable from its name alone.
                Assert.DoesNotContain("ControllerComponent", creators);
                Assert.IsType<SpawnComponent>(Factory<ActorComponent>.Instance.Create("SpawnComponent"));
                Assert.Contains("Cloud1", Singleton<AssetManager>.Instance.GetAssets<NGameBase.AssetUtilities.Basic2DTexture>());
                // The polygon asset folder, asked for with false, must end in Polygons/.
                Assert.EndsWith("Polygons/", Singleton<AssetManager>.Instance.GetAssetFolder<NGameBase.AssetUtilities.PolygonAsset>(false));
            });
        }
    }
}
