/*
 * Drives the real game through TheGame by pressing and holding keys and advancing frames. After
 * each action it checks which GameState is on top of the GameStateManager stack and what
 * DataManager, SoundManager and the camera hold. Private fields such as the music cue, the queued
 * music, the join screen's current colour and the score map are read by name through
 * TheGame.Field, so renaming them breaks these tests. Most tests start from TheGame.ToMenu. The
 * menu rows they reach with Up and Down presses are, from the top: start, level choice, tutorial,
 * full screen, credits and quit. StartWithOnePlayer is shared by the tests that need a running
 * round with one keyboard bee.
 */
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using NGameBase;
using NGameBase.Actors;
using NGameBase.Managers;
using NGameSystems;
using NTestGame.GameStates;
using Xunit;

namespace Ragu.Tests
{
    /// <summary>
    /// The jobs a player meets in the menu and around a round, driven with keys frame by frame.
    /// </summary>
    public class GameFlowTests
    {
        [Fact]
        public void Start_StartupStateHandsOverToTheMenuAndItsMusicPlays()
        {
            TheGame.Run(() =>
            {
                // FirstTop and FirstCount describe the stack as first seen inside Run, before
                // ToMenu: only the menu is left by then.
                Assert.IsType<MenuState>(TheGame.FirstTop);
                Assert.Equal(1, TheGame.FirstCount);

                TheGame.ToMenu();
                Cue music = null;
                // The music can take several frames to switch, so frames advance one at a time, up
                // to 150, until the m_Music cue is mus_menu and playing. The asserts after the
                // loop fail if that never happens.
                for (int i = 0; i < 150 && (music == null || music.Name != "mus_menu" || !music.IsPlaying); i++)
                {
                    TheGame.Frames(1);
                    music = TheGame.Field<Cue>(Singleton<SoundManager>.Instance, "m_Music");
                }
                Assert.Equal("mus_menu", music.Name);
                Assert.True(music.IsPlaying);
            });
        }

        [Fact]
        public void Menu_LevelRowWrapsBothWaysWhileLeftRightElsewhereDoNothing()
        {
            TheGame.Run(() =>
            {
                TheGame.ToMenu();
                // Right on the top row must do nothing. Down reaches the level row, where Left
                // wraps from the starting level round to Garden.
                TheGame.Press(Keys.Right);
                TheGame.Press(Keys.Down);
                TheGame.Press(Keys.Left);
                TheGame.Press(Keys.Enter);
                Assert.Equal("Garden", Singleton<DataManager>.Instance.Level.Name);

                TheGame.ToMenu();
                // Two Rights from the starting level come back round to Meadow, so moving right
                // wraps as well.
                TheGame.Press(Keys.Down);
                TheGame.Press(Keys.Right);
                TheGame.Press(Keys.Right);
                TheGame.Press(Keys.Enter);
                Assert.Equal("Meadow", Singleton<DataManager>.Instance.Level.Name);
            });
        }

        [Fact]
        public void Menu_UpAndDownStopAtTheEnds()
        {
            TheGame.Run(() =>
            {
                TheGame.ToMenu();
                // Up on the top row stays there, so Enter still opens the join screen.
                TheGame.Press(Keys.Up);
                TheGame.Press(Keys.Enter);
                Assert.IsType<PlayerSelectionState>(TheGame.Top);

                TheGame.ToMenu();
                // Eight Downs overshoot the six rows, so the cursor stops on quit and one Up lands
                // on credits.
                for (int i = 0; i < 8; i++)
                    TheGame.Press(Keys.Down);
                TheGame.Press(Keys.Up);
                TheGame.Press(Keys.Enter);
                Assert.IsType<CreditsState>(TheGame.Top);
            });
        }

        [Fact]
        public void StartLevel_LoadsItAndOpensTheJoinScreenOverTheGame()
        {
            TheGame.Run(() =>
            {
                TheGame.ToMenu();
                TheGame.Press(Keys.Enter);

                // The active states are copied top first: the join screen, then the game, with the
                // menu still underneath.
                GameState[] states = new GameState[3];
                Singleton<GameStateManager>.Instance.ActiveGameStates.CopyTo(states, 0);
                Assert.IsType<PlayerSelectionState>(states[0]);
                Assert.IsType<MainGameState>(states[1]);
                Assert.IsType<MenuState>(states[2]);
                // Meadow, started from the top row, must have two flowers, a cloud actor and a
                // CloudMoveSystem, and must queue the first in-game track.
                Assert.Equal(2, Singleton<DataManager>.Instance.GetFlowerComponents().Count);
                Assert.Contains(Singleton<DataManager>.Instance.Level.Actors, a => a.Name.Contains("Cloud"));
                Assert.Contains(Singleton<DataManager>.Instance.Level.GameSystems, s => s is CloudMoveSystem);
                Assert.Equal("mus_ingame_001", TheGame.Field<string>(Singleton<SoundManager>.Instance, "m_QueuedMusic"));
            });
        }

        [Fact]
        public void Join_EachOkGivesABeeOfTheShownTeamAndAllAbortsClose()
        {
            TheGame.Run(() =>
            {
                TheGame.ToMenu();
                TheGame.Press(Keys.Enter);
                PlayerSelectionState join = (PlayerSelectionState)TheGame.Top;

                // One held LeftControl while nobody has joined leaves the join screen up for two
                // frames.
                TheGame.Hold(Keys.LeftControl);
                TheGame.Frames(2);
                Assert.Same(join, TheGame.Top);

                // LeftShift and RightShift each add one player with the colour the screen shows.
                // The shown colour then goes pink, yellow and back to pink on this two-flower
                // level.
                TheGame.Press(Keys.LeftShift);
                TheGame.Press(Keys.RightShift);
                var players = Singleton<DataManager>.Instance.Players;
                Assert.Equal(2, players.Count);
                Assert.Equal(EColor.EPink, players[0].Color);
                Assert.Equal(EColor.EYellow, players[1].Color);
                Assert.Equal(EColor.EPink, TheGame.Field<EColor>(join, "m_CurrentColor"));
                foreach (Player p in players)
                {
                    BeeController bee = (BeeController)p.CurrentControllerComponent;
                    Assert.Equal(p.Color, bee.Color);
                    // The flower's name is the colour enum name without its leading E plus Plant;
                    // for example, EPink gives PinkPlant. Each bee must be placed between 199 and
                    // 722 units from its flower.
                    Actor flower = TheGame.Named(p.Color.ToString().Substring(1) + "Plant");
                    Assert.InRange((bee.Owner.Position - flower.Position).Length(), 199, 722);
                }

                // With two players, one held LeftControl is not enough. The join screen closes and
                // leaves the game on top only while both controls are held.
                TheGame.Hold(Keys.LeftControl);
                TheGame.Frames(2);
                Assert.Same(join, TheGame.Top);
                TheGame.Hold(Keys.LeftControl, Keys.RightControl);
                TheGame.Frames(2);
                Assert.IsType<MainGameState>(TheGame.Top);
            });
        }

        [Fact]
        public void Join_TheWhiteTeamComesOnlyWhereAWhiteFlowerGrows()
        {
            TheGame.Run(() =>
            {
                TheGame.ToMenu();
                // Down then Right picks the level that follows Meadow. After two joins there, the
                // third colour offered must be white.
                TheGame.Press(Keys.Down);
                TheGame.Press(Keys.Right);
                TheGame.Press(Keys.Enter);
                TheGame.Press(Keys.LeftShift);
                TheGame.Press(Keys.RightShift);
                Assert.Equal(EColor.EWhite, TheGame.Field<EColor>(TheGame.Top, "m_CurrentColor"));
            });
        }

        /// <summary>
        /// Starts Meadow with one keyboard player (W/A/S/D) and closes the join screen.
        /// </summary>
        private static Player StartWithOnePlayer()
        {
            TheGame.ToMenu();
            TheGame.Press(Keys.Enter);
            TheGame.Press(Keys.LeftShift);
            // With only one player joined, holding LeftControl for one frame closes the join
            // screen. The next frame, with nothing held, hands the caller a game with all keys
            // released.
            TheGame.Hold(Keys.LeftControl);
            TheGame.Frames(1);
            TheGame.Hold();
            TheGame.Frames(1);
            Assert.IsType<MainGameState>(TheGame.Top);
            return Singleton<DataManager>.Instance.Players[0];
        }

        [Fact]
        public void Fly_KeysPushTheBeeWhichTurnsItsWayAndTheCameraFollowsAndEasesOut()
        {
            TheGame.Run(() =>
            {
                Player player = StartWithOnePlayer();
                Actor bee = player.CurrentControllerComponent.Owner;
                Camera camera = Singleton<CameraManager>.Instance.ActiveCamera;
                float x = bee.Position.X;

                // Eight frames of D must carry the bee more than 50 units right of where it
                // started.
                TheGame.Hold(Keys.D);
                TheGame.Frames(8);
                Assert.True(bee.Position.X > x + 50);
                // After going left and then right again, the sprite's Mirrored flag must be set.
                TheGame.Hold(Keys.A);
                TheGame.Frames(8);
                TheGame.Hold(Keys.D);
                TheGame.Frames(8);
                Assert.True(TheGame.Part<Animated2DComponent>(bee).Mirrored);
                TheGame.Hold();
                // After 40 idle frames, the camera centre must be within 30 units of the bee's
                // centre in X.
                TheGame.Frames(40);
                Assert.InRange(camera.Center.X - bee.GetCenter().X, -30, 30);

                float zoom = camera.Zoom;
                // Holding LeftControl in game for 20 frames must pull the zoom down by more than
                // 0.1.
                TheGame.Hold(Keys.LeftControl);
                TheGame.Frames(20);
                Assert.True(camera.Zoom < zoom - 0.1f);
            });
        }

        [Fact]
        public void PauseAndMenuInGame_FreezeTheGameAndGiveItBack()
        {
            TheGame.Run(() =>
            {
                Actor bee = StartWithOnePlayer().CurrentControllerComponent.Owner;
                GameState game = TheGame.Top;

                // While PauseState is on top, five frames of held D must leave the bee exactly
                // where it was.
                TheGame.Press(Keys.P);
                Assert.IsType<PauseState>(TheGame.Top);
                Vector3 at = bee.Position;
                TheGame.Hold(Keys.D);
                TheGame.Frames(5);
                Assert.Equal(at, bee.Position);
                // D is released first so that only P is down when the pause is toggled off, and
                // the same game state instance must come back.
                TheGame.Hold();
                TheGame.Press(Keys.P);
                Assert.Same(game, TheGame.Top);

                // Escape in game opens the menu over it. Escape in that menu returns to the same
                // game state rather than a new one.
                TheGame.Press(Keys.Escape);
                Assert.IsType<MenuState>(TheGame.Top);
                TheGame.Press(Keys.Escape);
                Assert.Same(game, TheGame.Top);
            });
        }

        [Fact]
        public void Tutorial_WalksItsStepsOnePerOkThenReturnsToTheMenu()
        {
            TheGame.Run(() =>
            {
                TheGame.ToMenu();
                TheGame.Press(Keys.Down);
                TheGame.Press(Keys.Down);
                TheGame.Press(Keys.Enter);
                Assert.IsType<TutorialState>(TheGame.Top);
                Assert.Equal("Tutorial", Singleton<DataManager>.Instance.Level.Name);

                // Each of four OK presses must keep the tutorial on top with the camera
                // targetting. The fifth press leaves for the menu, with one state on the stack.
                for (int step = 0; step < 4; step++)
                {
                    TheGame.Press(Keys.LeftShift);
                    Assert.IsType<TutorialState>(TheGame.Top);
                    Assert.True(Singleton<CameraManager>.Instance.ActiveCamera.IsTargetting);
                }
                TheGame.Press(Keys.LeftShift);
                Assert.IsType<MenuState>(TheGame.Top);
                Assert.Equal(1, TheGame.StateCount);

                // From the menu opened over a game, the game does not stay below the tutorial.
                StartWithOnePlayer();
                // Escape opens the in-game menu, and two Downs reach the tutorial row from the
                // top.
                TheGame.Press(Keys.Escape, Keys.Down, Keys.Down, Keys.Enter);
                Assert.IsType<TutorialState>(TheGame.Top);
                Assert.Equal(2, TheGame.StateCount);
            });
        }

        [Fact]
        public void CreditsFullscreenAndQuit_DoWhatTheirRowsSay()
        {
            TheGame.Run(() =>
            {
                TheGame.ToMenu();
                for (int i = 0; i < 4; i++)
                    TheGame.Press(Keys.Down);
                TheGame.Press(Keys.Enter);
                CreditsState credits = (CreditsState)TheGame.Top;
                // The private m_currh value must fall over five frames while the credits are
                // shown.
                float scroll = TheGame.Field<float>(credits, "m_currh");
                TheGame.Frames(5);
                Assert.True(TheGame.Field<float>(credits, "m_currh") < scroll);
                // Enter closes the credits and the cursor stays on the credits row. The next Enter
                // therefore reopens them, and Escape closes them again.
                TheGame.Press(Keys.Enter);
                Assert.IsType<MenuState>(TheGame.Top);
                TheGame.Press(Keys.Enter);
                TheGame.Press(Keys.Escape);
                Assert.IsType<MenuState>(TheGame.Top);

                // The full-screen row sits directly above credits, and each Enter on it must flip
                // IsFullScreen.
                GraphicsDeviceManager graphics = (GraphicsDeviceManager)TheGame.Game.Services.GetService(typeof(IGraphicsDeviceManager));
                bool full = graphics.IsFullScreen;
                TheGame.Press(Keys.Up);
                TheGame.Press(Keys.Enter);
                Assert.NotEqual(full, graphics.IsFullScreen);
                TheGame.Press(Keys.Enter);
                Assert.Equal(full, graphics.IsFullScreen);

                // Two Downs from full screen reach quit, and choosing it must raise
                // TheGame.ExitRequests by exactly one.
                int exits = TheGame.ExitRequests;
                TheGame.Press(Keys.Down);
                TheGame.Press(Keys.Down);
                TheGame.Press(Keys.Enter);
                Assert.Equal(exits + 1, TheGame.ExitRequests);
            });
        }

        [Fact]
        public void ScoreAndWin_FlowersAboveSizeOneScoreAndPast300TheTeamWins()
        {
            TheGame.Run(() =>
            {
                TheGame.ToMenu();
                // The level is loaded and pushed directly, without going through the join screen.
                MainGameState game = TheGame.Load("Game/Meadow.level");
                Singleton<GameStateManager>.Instance.PushState(game);
                FlowerComponent pink = TheGame.Part<FlowerComponent>(TheGame.Named("PinkPlant"));
                // A long shrink time and a growth of 36 keep the pink flower large for the whole
                // run, so only pink should score.
                pink.TimeToShrink = 1000;
                pink.Growth = 36;

                double t = 0;
                // Each step continues from the returned time t. The loop runs at most 60 steps and
                // stops once the game is no longer on top.
                for (int i = 0; i < 60 && TheGame.Top == game; i++)
                    t = TheGame.Step(game, 1, t, 1.01);
                GameOverState over = Assert.IsType<GameOverState>(TheGame.Top);
                FlowerSystem scores = (FlowerSystem)Singleton<DataManager>.Instance.Level.GameSystems.Find(s => s is FlowerSystem);
                var points = TheGame.Field<System.Collections.Generic.Dictionary<EColor, int>>(scores, "m_PointMap");
                // The range 301 to 306 lets the last step carry the pink total a little past 300.
                // Yellow must stay at 0.
                Assert.InRange(points[EColor.EPink], 301, 306);
                Assert.Equal(0, points[EColor.EYellow]);
                // The winner texture shown on the game-over screen must be the pink one.
                Assert.EndsWith("PinkWins", TheGame.Field<Microsoft.Xna.Framework.Graphics.Texture2D>(over, "m_WinTexture").Name);

                // Escape on the game-over screen must return to the menu alone on the stack.
                TheGame.Press(Keys.Escape);
                Assert.IsType<MenuState>(TheGame.Top);
                Assert.Equal(1, TheGame.StateCount);
            });
        }

        [Fact]
        public void CrashLog_AnEscapingExceptionIsWrittenToErrorlog()
        {
            // Ragu.dll is started in a fresh, empty temporary folder. It must exit with code 0
            // within 60 seconds. It must also have written errorlog.txt there, holding the message
            // and stack headers around a message that names LevelOrder.game.
            string folder = Directory.CreateTempSubdirectory().FullName;
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Ragu.dll"));
            start.WorkingDirectory = folder;
            using (Process ragu = Process.Start(start))
            {
                Assert.True(ragu.WaitForExit(60000));
                Assert.Equal(0, ragu.ExitCode);
            }
            string[] log = File.ReadAllLines(Path.Combine(folder, "errorlog.txt"));
            Assert.Equal("message", log[0]);
            Assert.Contains("LevelOrder.game", log[1]);
            Assert.Equal("stack", log[2]);
        }
    }
}
