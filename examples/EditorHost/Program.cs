// Example of the editor host: the embedding side of TestGame(IntPtr) and GameBase.ManualTick, as a
// level editor would drive them, one step per printed line.
// On DesktopGL the device draws in the game's own SDL window, so the handle below is only a stand-in
// for the editor's view; any non-zero IntPtr takes the handle path.
using System;
using System.IO;
using Microsoft.Xna.Framework;
using NGameBase;
using NGameBase.Actors;
using NGameBase.Managers;
using NTestGame;

namespace EditorHost
{
    /// <summary>
    /// Writes the game's log lines to the console.
    /// </summary>
    class ConsoleLog : ILog
    {
        public void Log(string text)
        {
            Console.WriteLine("log: " + text.Trim());
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            string level_file = args.Length > 0 ? args[0] : "Game/Meadow.level";
            string save_file = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "EditorHost.level");

            Logger.Instance.SetLogger(new ConsoleLog());

            IntPtr handle = new IntPtr(1);
            using (TestGame game = new TestGame(handle))
            {
                Console.WriteLine("handle: " + handle);

                // ManualTick only ticks, so the host initializes the game first (without it the
                // first tick fails in InputManager.Update); the first tick swaps StartupState for
                // MenuState.
                game.Initialize();
                for (int i = 0; i < 5; i++)
                {
                    game.ManualTick();
                }
                Console.WriteLine("state: " + Singleton<GameStateManager>.Instance.ActiveGameStates.First.Value.GetType().Name);

                Level level = Singleton<SerializingManager>.Instance.LoadFromFile<Level>(level_file);
                game.LoadLevel(level);
                Console.WriteLine("loaded: " + level.Name + " with " + level.Actors.Count + " actors");
                game.ManualTick();

                Vector2 centre = new Vector2(Singleton<GraphicsManager>.Instance.WindowWidth / 2, Singleton<GraphicsManager>.Instance.WindowHeight / 2);
                Vector2 world = Singleton<CameraManager>.Instance.ActiveCamera.TransformScreenToWorld(centre);
                Actor picked = Singleton<DataManager>.Instance.FindClosestActor(world);
                Console.WriteLine("picked: " + (picked != null ? picked.Name : "nothing") + " at " + world);

                // Reading back builds a second Level only to count its actors; it is never loaded,
                // but its polygon bodies are still added to the shared physics simulator.
                Singleton<SerializingManager>.Instance.SaveToFile(level, save_file);
                Level read_back = Singleton<SerializingManager>.Instance.LoadFromFile<Level>(save_file);
                Console.WriteLine("saved: " + save_file + " (" + read_back.Actors.Count + " actors read back)");
            }
            return 0;
        }
    }
}
