/*
 * Loads levels holding Physics2DComponent bodies and checks gravity, stored velocity, collision
 * groups, ground contact, bee flight, bee abilities, and rain on flowers. The levels are either
 * generated XML or the Meadow level. Each test steps the returned MainGameState by hand through
 * TheGame.Step. Where a test steps in several parts, it passes the returned total time t into the
 * next call so game time keeps rising. Bee tests first replace the players with one pink keyboard
 * player from PinkBee, then drive it with held keys.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NGameBase;
using NGameBase.Actors;
using NGameBase.Managers;
using NTestGame.GameStates;
using Xunit;

namespace Ragu.Tests
{
    /// <summary>
    /// Bodies through Physics2DComponent, stepped by the game state as the frame loop steps it.
    /// </summary>
    public class PhysicsTests
    {
        /// <summary>
        /// Builds a Cloud1 picture and a body of mass 1 with the Cloud1 polygon; further physics
        /// XML is appended after those two properties.
        /// </summary>
        private static string Body(string name, float x, float y, string physics)
        {
            return TheGame.Actor(name, x, y,
                TheGame.Component("Graphics2DComponent", "<TextureAsset>Cloud1</TextureAsset>"),
                TheGame.Component("Physics2DComponent", "<Mass>1</Mass><PolygonAsset>Cloud1</PolygonAsset>" + physics));
        }

        [Fact]
        public void Gravity_PullsABodyDownUnlessItIgnoresGravity()
        {
            TheGame.Run(() =>
            {
                // The two bodies start 1000 apart, so they cannot meet while the stone falls.
                MainGameState game = TheGame.LoadActors(Body("Stone", -500, 0, ""), Body("Balloon", 500, 0, "<IgnoreGravity>true</IgnoreGravity>"));
                TheGame.Step(game, 20);
                // In 20 steps (0.6 s) the stone must drop more than 50 units, while the balloon
                // must stay within one unit of where it started.
                Assert.True(TheGame.Named("Stone").Position.Y < -50);
                Assert.InRange(TheGame.Named("Balloon").Position.Y, -1, 1);
            });
        }

        [Fact]
        public void Bodies_StoredVelocityReachesTheBodyAndAComponentWithoutABodyStepsAndSaves()
        {
            TheGame.Run(() =>
            {
                MainGameState game = TheGame.LoadActors(
                    Body("Arrow", 0, 0, "<IgnoreGravity>true</IgnoreGravity><Velocity><X>100</X><Y>0</Y></Velocity>"),
                    TheGame.Actor("Marker", 0, 500, TheGame.Component("Physics2DComponent", "<Mass>1</Mass>")));
                // The velocity written in the level must already be on the component right after
                // loading, before any step.
                Assert.Equal(new Vector2(100, 0), TheGame.Part<Physics2DComponent>(TheGame.Named("Arrow")).Velocity);
                TheGame.Step(game, 2);
                // Marker's physics has no polygon and no picture, and stepping it and saving the
                // level are checked only by not throwing.
                Singleton<SerializingManager>.Instance.SaveToFile(Singleton<DataManager>.Instance.Level, System.IO.Path.GetTempFileName());
            });
        }

        [Fact]
        public void Groups_BodiesSharingANonZeroGroupPassThroughEachOther()
        {
            TheGame.Run(() =>
            {
                MainGameState game = TheGame.LoadActors(
                    Body("Shelf", 0, -200, "<Stuck>true</Stuck><CollisionGroup>2</CollisionGroup>"),
                    Body("Ghost", 0, 0, "<CollisionGroup>2</CollisionGroup>"),
                    Body("Left", -1000, 0, "<IgnoreGravity>true</IgnoreGravity>").Replace("Cloud1</Poly", "Bee_Animation</Poly"),
                    Body("Right", -770, 0, "<IgnoreGravity>true</IgnoreGravity>").Replace("Cloud1</Poly", "Bee_Animation</Poly"));
                TheGame.Step(game, 60);
                // The ghost shares group 2 with the stuck shelf at -200, so it must fall through
                // the shelf and end below -300 after 1.8 s without touching ground.
                Assert.True(TheGame.Named("Ghost").Position.Y < -300);
                Assert.False(TheGame.Named("Ghost").TouchedGroundLastFrame);

                // Group 0 bodies touching side by side push apart, and a side contact is no ground.
                Assert.True(TheGame.Named("Right").Position.X > -769);
                // Right started at -770, so ending beyond -769 shows that it was pushed.
                Assert.False(TheGame.Named("Left").TouchedGroundLastFrame || TheGame.Named("Right").TouchedGroundLastFrame);
            });
        }

        [Fact]
        public void Raindrop_FallsAndStopsOnTheGroundRaisingCollisionOnItsActor()
        {
            TheGame.Run(() =>
            {
                MainGameState game = TheGame.Load("Game/Meadow.level");
                // Cloud1's spawner makes the drop, and one step later the drop is found by its
                // name prefix.
                TheGame.Part<SpawnComponent>(TheGame.Named("Cloud1")).SpawnActor();
                double t = TheGame.Step(game, 1);
                Actor drop = Singleton<DataManager>.Instance.Level.Actors.Find(a => a.Name.StartsWith("Raindrop"));
                EventRecorder events = new EventRecorder();
                drop.AddComponent(events);
                // The recorder is attached after the first step, so only events from later steps
                // reach it.
                Singleton<DataManager>.Instance.AddActorComponent(events);
                Assert.True(drop.Position.Y > 300);

                // Steps one at a time, at most 150 steps (4.5 s), until the drop reports ground
                // contact, passing t on each time.
                for (int i = 0; i < 150 && !drop.TouchedGroundLastFrame; i++)
                    t = TheGame.Step(game, 1, t);
                GameEvent hit = events.Events.Find(e => e.Name == "collision");
                // The collision event carries the other rigid body, whose Tag is a
                // Physics2DComponent; that component's owner must be the Ground actor.
                Assert.Equal("Ground", ((Physics2DComponent)((FarseerGames.FarseerXNAPhysics.Dynamics.RigidBody)hit.Data).Tag).Owner.Name);
                Assert.InRange(drop.Position.Y, -360, -320);
                // A drop that has landed keeps no velocity.
                Assert.Equal(Vector2.Zero, TheGame.Part<Physics2DComponent>(drop).Velocity);
            });
        }

        /// <summary>
        /// Meadow with one pink keyboard player (W/A/S/D), as the join screen leaves it.
        /// </summary>
        private static Actor PinkBee()
        {
            // Clearing first leaves the pink player as the only one.
            Singleton<DataManager>.Instance.Players.Clear();
            Player player = new Player(Singleton<InputManager>.Instance.Controllers[4], EColor.EPink);
            Singleton<DataManager>.Instance.Players.Add(player);
            // The bee is the actor that owns the new player's controller component.
            return player.CurrentControllerComponent.Owner;
        }

        [Fact]
        public void Fly_SetVelocityPushesTheBeeUpToTheSpeedCap()
        {
            TheGame.Run(() =>
            {
                MainGameState game = TheGame.Load("Game/Meadow.level");
                Actor bee = PinkBee();
                float x = bee.Position.X;
                // D stays held for all 60 steps (1.8 s) and is released before the checks.
                TheGame.Hold(Keys.D);
                TheGame.Step(game, 60);
                TheGame.Hold();
                float speed = TheGame.Part<Physics2DComponent>(bee).Velocity.Length();
                // The speed must reach at least 750 and may not exceed 1000 by more than half a
                // unit.
                Assert.InRange(speed, 750, 1000.5f);
                Assert.True(bee.Position.X > x + 500);
            });
        }

        [Fact]
        public void PushClouds_ABeeBumpingACloudSendsItToTheBeesFlower()
        {
            TheGame.Run(() =>
            {
                MainGameState game = TheGame.Load("Game/Meadow.level");
                Actor bee = PinkBee();
                Actor cloud = TheGame.Named("Cloud1");
                Actor flower = TheGame.Named("PinkPlant");
                float before = (cloud.Position - flower.Position).Length();
                // The bee starts 60 units below Cloud1, so it bumps the cloud early.
                bee.Transform = Matrix.CreateTranslation(cloud.Position + new Vector3(0, -60, 0));
                TheGame.Step(game, 30);
                // After 30 steps the cloud must be less than a third of its starting distance from
                // PinkPlant.
                Assert.True((cloud.Position - flower.Position).Length() < before / 3);
            });
        }

        [Fact]
        public void Connect_FirstAbilityHooksASpringThatPullsTheBodyBelow()
        {
            TheGame.Run(() =>
            {
                MainGameState game = TheGame.Load("Game/Meadow.level");
                Actor bee = PinkBee();
                Actor cloud = TheGame.Named("Cloud2");
                float y = cloud.Position.Y;
                // The bee starts 600 units above Cloud2, which makes the cloud the body below it.
                bee.Transform = Matrix.CreateTranslation(cloud.Position + new Vector3(0, 600, 0));
                // Shift is held for exactly one step, which uses the first ability once; it is
                // then released for the 20 steps that follow.
                TheGame.Hold(Keys.LeftShift);
                double t = TheGame.Step(game, 1);
                TheGame.Hold();
                TheGame.Step(game, 20, t);
                // The spring must have pulled the cloud up by more than 100 units.
                Assert.True(cloud.Position.Y > y + 100);
                // RenderLine is called between the bee and the cloud only to see that it runs;
                // nothing about it is asserted.
                TheGame.Part<BeeController>(bee).RenderLine(new Vector2(bee.Position.X, bee.Position.Y), new Vector2(cloud.Position.X, cloud.Position.Y), Color.Black);
            });
        }

        [Fact]
        public void Rain_ADropNearAFlowerGrowsItAndItsPictureFollowsWhileADryFlowerShrinks()
        {
            TheGame.Run(() =>
            {
                MainGameState game = TheGame.Load("Game/Meadow.level");
                Actor flower = TheGame.Named("PinkPlant");
                Actor cloud = TheGame.Named("Cloud1");
                // Cloud1 is moved 150 units above PinkPlant so that its drops land by the flower.
                cloud.Transform = Matrix.CreateTranslation(flower.Position + new Vector3(0, 150, 0));
                double t = 0;
                // Spawns four drops, each followed by one step; a final step comes after the loop.
                for (int i = 0; i < 4; i++)
                {
                    TheGame.Part<SpawnComponent>(cloud).SpawnActor();
                    t = TheGame.Step(game, 1, t);
                }
                t = TheGame.Step(game, 1, t);
                FlowerComponent growth = TheGame.Part<FlowerComponent>(flower);
                // After the four drops, Growth must be 5 and Size 2, the picture must have
                // switched to PinkPlant2, and every drop must be gone.
                Assert.Equal(5, growth.Growth);
                Assert.Equal(2, growth.Size);
                Assert.Equal("PinkPlant2", TheGame.Part<Graphics2DComponent>(flower).TextureAsset);
                Assert.DoesNotContain(Singleton<DataManager>.Instance.Level.Actors, a => a.Name.StartsWith("Raindrop"));

                // A single update 6 s after the last step, with 6 s elapsed and no rain, lowers
                // Growth from 5 to 4.
                growth.Update(TheGame.Time(t + 6, 6));
                Assert.Equal(4, growth.Growth);
            });
        }
    }
}
