using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NGameBase;
using NGameBase.Managers;
using NTestGame;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ragu.Tests
{
    /// <summary>
    /// One TestGame for the whole run, built as Program builds it. Everything that touches it runs
    /// on one thread, the one that owns its OpenGL context.
    /// </summary>
    public static class TheGame
    {
        private static readonly BlockingCollection<System.Action> s_Work = new BlockingCollection<System.Action>();
        private static TestGame s_Game;
        private static GameState s_FirstTop;
        private static int s_FirstCount;
        private static int s_ExitRequests;

        static TheGame()
        {
            Thread thread = new Thread(() => { foreach (System.Action work in s_Work.GetConsumingEnumerable()) work(); });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Runs the action on the game's thread, starting the game (and so its first frame) once.
        /// </summary>
        public static void Run(System.Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                s_Work.Add(() =>
                {
                    try
                    {
                        if (s_Game == null)
                        {
                            Environment.CurrentDirectory = AppContext.BaseDirectory;
                            s_Game = new TestGame();
                            // The shared game stays alive: an exit is counted, not carried out.
                            s_Game.Exiting += (sender, args) => { args.Cancel = true; s_ExitRequests++; };
                            s_Game.RunOneFrame();
                            s_FirstTop = Top;
                            s_FirstCount = Singleton<GameStateManager>.Instance.ActiveGameStates.Count;
                        }
                        action();
                    }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static TestGame Game
        {
            get { return s_Game; }
        }

        /// <summary>
        /// The state on top, and how many there were, after the game's first frame.
        /// </summary>
        public static GameState FirstTop
        {
            get { return s_FirstTop; }
        }

        public static int FirstCount
        {
            get { return s_FirstCount; }
        }

        public static int ExitRequests
        {
            get { return s_ExitRequests; }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                s_Game.RunOneFrame();
        }

        /// <summary>
        /// Holds the keys down, as MonoGame's keyboard sees them, until the next call.
        /// </summary>
        public static void Hold(params Keys[] keys)
        {
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { new List<Keys>(keys) });
        }

        /// <summary>
        /// Presses and releases each key in turn over a frame each, so a toggled control fires once.
        /// </summary>
        public static void Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                Hold(key);
                Frames(1);
                Hold();
                Frames(1);
            }
        }

        public static GameState Top
        {
            get { return Singleton<GameStateManager>.Instance.ActiveGameStates.First.Value; }
        }

        public static int StateCount
        {
            get { return Singleton<GameStateManager>.Instance.ActiveGameStates.Count; }
        }

        /// <summary>
        /// Starts over from a fresh menu, as the game does after a finished round.
        /// </summary>
        public static void ToMenu()
        {
            Hold();
            Singleton<GameStateManager>.Instance.PopAllStates();
            Singleton<GameStateManager>.Instance.PushState(new NTestGame.GameStates.MenuState());
            Frames(1);
        }

        /// <summary>
        /// Loads a level file as the menu does, returning its game state to be stepped by hand.
        /// </summary>
        public static NTestGame.GameStates.MainGameState Load(string level_file)
        {
            Hold();
            return new NTestGame.GameStates.MainGameState(level_file);
        }

        /// <summary>
        /// Writes a level holding the given actors (XmlSerializer's form) and loads it.
        /// </summary>
        public static NTestGame.GameStates.MainGameState LoadActors(params string[] actors)
        {
            return Load(LevelFile(actors));
        }

        public static string LevelFile(params string[] actors)
        {
            string file = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(file, "<Level xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><Name>Test</Name><Actors>"
                + string.Concat(actors) + "</Actors></Level>");
            return file;
        }

        /// <summary>
        /// One actor at (x, y) with the given components, each an ActorComponent element.
        /// </summary>
        public static string Actor(string name, float x, float y, params string[] components)
        {
            return "<Actor><Name>" + name + "</Name><Transform><M11>1</M11><M22>1</M22><M33>1</M33><M44>1</M44><M41>" + x
                + "</M41><M42>" + y + "</M42></Transform><Components>" + string.Concat(components) + "</Components></Actor>";
        }

        public static string Component(string type, string properties)
        {
            return "<ActorComponent xsi:type=\"" + type + "\">" + properties + "</ActorComponent>";
        }

        /// <summary>
        /// Steps the game state as the frame loop does, 30 ms a step from the given time.
        /// </summary>
        public static double Step(GameState state, int count, double from_seconds = 0, double step_seconds = 0.03)
        {
            for (int i = 1; i <= count; i++)
                state.Update(Time(from_seconds + i * step_seconds, step_seconds));
            return from_seconds + count * step_seconds;
        }

        public static NGameBase.Actors.Actor Named(string name)
        {
            return Singleton<DataManager>.Instance.Level.Actors.Find(a => a.Name == name);
        }

        public static T Part<T>(NGameBase.Actors.Actor actor) where T : NGameBase.Actors.ActorComponent
        {
            return (T)actor.Components.Find(c => c is T);
        }

        public static T Field<T>(object obj, string name)
        {
            return (T)obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj);
        }

        public static GameTime Time(double total_seconds, double elapsed_seconds)
        {
            return new GameTime(TimeSpan.FromSeconds(total_seconds), TimeSpan.FromSeconds(elapsed_seconds));
        }
    }
}
