/*
 * Walks the player through a five-page tutorial over a running game. On each unpaused Update the
 * active camera is pointed at the current page's actor: first the first controller's owner, then
 * the first actor whose name contains "Cloud", then one containing "Plant", then the owner again
 * for the last two pages. The TutorialActor's box is placed at that target, and Draw writes the
 * page's text next to the box. A page advances on an OK press, but only after every OK and Abort
 * button has been released; m_PlayerHasLetGo and the two button helpers track this. Confirming the
 * last page removes the tutorial and resets the stack to a fresh MenuState.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using NGameBase;
using NGameBase.Actors;
using NGameBase.Managers;
using NGameBase.AssetUtilities;

namespace NTestGame.GameStates
{
	public class TutorialState : GameState
	{
        /// <summary>
        /// The pages run in declaration order, but that order comes from the transitions in Update,
        /// not from the enum values.
        /// </summary>
        enum ETutorialState
        {
            EShowingBees,
            EShowingClouds,
            EShowingFlowers,
            EShowingConclusion,
            EShowingTips
        }

        private TutorialActor m_Actor;
        /// <summary>
        /// Starts false so that a button still held when this state is created is not read as a
        /// confirmation. Update sets it only once no controller holds OK or Abort, and the two
        /// helpers clear it whenever they see their button down.
        /// </summary>
        private bool m_PlayerHasLetGo;

        private ETutorialState m_CurrentState;

        private SpriteBatch m_SpriteBatch;

        public TutorialState()
        {
            BlocksUpdate = true;
            BlocksDraw = false;

            m_SpriteBatch = new SpriteBatch(Singleton<GraphicsManager>.Instance.Device);

            m_CurrentState = ETutorialState.EShowingBees;
            m_PlayerHasLetGo = false;

            m_Actor = new TutorialActor();
        }	
		override public void Update(GameTime time)
		{
            // Nothing happens while the game run is paused, including the camera and the text
            // box.
            if (Singleton<DataManager>.Instance.RunState == DataManager.GameRunState.Paused)
            {
                return;
            }
            // This check comes after the pause test, so a paused run without a level does not
            // throw. Once the run is unpaused, the level must be set, because the cloud and plant
            // searches and the final RemoveActor read it.
            if (Singleton<DataManager>.Instance.Level == null)
            {
                throw new Exception("apa!");
            }

            // Puts the camera target 550 world units left of the shown actor's X and keeps its Y.
            // For example, an actor at X 1000 gives a target X of 450.
            const int kXDifference = -550;

            // Each frame ends here until the buttons are released. Because PlayerPressesOK clears
            // the flag whenever it returns true, one held press advances exactly one page, and
            // later frames wait here until the button comes up.
            if (m_PlayerHasLetGo == false)
            {
                if (PlayerPressesOK() == false && PlayerPressesAbort() == false)
                {
                    m_PlayerHasLetGo = true;
                }
                return;
            }

            if (m_CurrentState == ETutorialState.EShowingBees)
            {
                // The owner of the first controller component is taken as the player's bee, so
                // that list must not be empty.
                ControllerComponent beeController = Singleton<DataManager>.Instance.ControllerComponents[0];

                Singleton<CameraManager>.Instance.ActiveCamera.IsTargetting = true;
                Singleton<CameraManager>.Instance.ActiveCamera.CurrentTarget = new Vector2(beeController.Owner.Position.X + kXDifference, beeController.Owner.Position.Y);

                if (PlayerPressesOK() == true)
                {
                    // Returning right after the change leaves the camera and box where they were.
                    // The new page's target is first applied once the button has been released.
                    m_CurrentState = ETutorialState.EShowingClouds;
                    return;
                }
            }
            else if (m_CurrentState == ETutorialState.EShowingClouds)
            {
                Actor cloudActor = null;
                // Takes the first actor whose name contains "Cloud", using an ordinal,
                // case-sensitive match. The level must hold such an actor for the camera line
                // below to work.
                foreach (Actor actor in Singleton<DataManager>.Instance.Level.Actors)
                {
                    if (actor.Name.Contains("Cloud"))
                    {
                        cloudActor = actor;
                        break;
                    }
                }

                Singleton<CameraManager>.Instance.ActiveCamera.IsTargetting = true;
                Singleton<CameraManager>.Instance.ActiveCamera.CurrentTarget = new Vector2(cloudActor.Position.X + kXDifference, cloudActor.Position.Y);

                if (PlayerPressesOK() == true)
                {
                    m_CurrentState = ETutorialState.EShowingFlowers;
                    return;
                }
            }
            else if (m_CurrentState == ETutorialState.EShowingFlowers)
            {
                Actor plantActor = null;
                // Same search as the cloud page, looking for the first actor whose name contains
                // "Plant".
                foreach (Actor actor in Singleton<DataManager>.Instance.Level.Actors)
                {
                    if (actor.Name.Contains("Plant"))
                    {
                        plantActor = actor;
                        break;
                    }
                }

                Singleton<CameraManager>.Instance.ActiveCamera.IsTargetting = true;
                Singleton<CameraManager>.Instance.ActiveCamera.CurrentTarget = new Vector2(plantActor.Position.X + kXDifference, plantActor.Position.Y);

                if (PlayerPressesOK() == true)
                {
                    m_CurrentState = ETutorialState.EShowingConclusion;
                    return;
                }
            }
            else if (m_CurrentState == ETutorialState.EShowingConclusion)
            {
                ControllerComponent beeController = Singleton<DataManager>.Instance.ControllerComponents[0];

                Singleton<CameraManager>.Instance.ActiveCamera.IsTargetting = true;
                Singleton<CameraManager>.Instance.ActiveCamera.CurrentTarget = new Vector2(beeController.Owner.Position.X + kXDifference, beeController.Owner.Position.Y);

                if (PlayerPressesOK() == true)
                {
                    m_CurrentState = ETutorialState.EShowingTips;
                    return;
                }
            }
            else if (m_CurrentState == ETutorialState.EShowingTips)
            {
                ControllerComponent beeController = Singleton<DataManager>.Instance.ControllerComponents[0];

                Singleton<CameraManager>.Instance.ActiveCamera.IsTargetting = true;
                Singleton<CameraManager>.Instance.ActiveCamera.CurrentTarget = new Vector2(beeController.Owner.Position.X + kXDifference, beeController.Owner.Position.Y);

                if (PlayerPressesOK() == true)
                {
                    // Camera targeting is released, the tutorial actor removed and the sprite batch
                    // released before the stack is reset to a fresh menu.
                    Singleton<CameraManager>.Instance.ActiveCamera.IsTargetting = false;
                    Singleton<DataManager>.Instance.Level.RemoveActor(m_Actor.Actor);
                    m_SpriteBatch.Dispose();
                    Singleton<GameStateManager>.Instance.PopAllStates();
                    Singleton<GameStateManager>.Instance.PushState(new MenuState());
                    return;
                }
            }

            // Every page branch above sets IsTargetting before reaching here, so the box follows
            // the current target each frame.
            if (Singleton<CameraManager>.Instance.ActiveCamera.IsTargetting == true)
            {
                Matrix transform = Matrix.Identity;
                // The tutorial actor is moved to the camera target and updated before its bounding
                // box is read.
                transform.Translation = new Vector3(Singleton<CameraManager>.Instance.ActiveCamera.CurrentTarget, 0.0f);
                m_Actor.Actor.Transform = transform;
                m_Actor.Actor.Update(time);
                // Shifts the box by minus half of its extents less (800, 400). For example, a box
                // 1200 by 700 gives a size of (400, 300) and a move of (-200, -150). The Z extent
                // is halved and applied the same way.
                Vector3 size = m_Actor.Actor.BoundingBox.Max - m_Actor.Actor.BoundingBox.Min;
                size.Y -= 400;
                size.X -= 800;
                m_Actor.Actor.Move(size * -0.5f);
            }
        }

        /// <summary>
        /// Abort never changes the page. It only has to be released, like OK, before the next press
        /// counts.
        /// </summary>
        private bool PlayerPressesAbort()
        {
            foreach (IController controller in Singleton<InputManager>.Instance.Controllers)
            {
                if (controller.IsButtonPressed(ESpecialGameButtons.Abort))
                {
                    m_PlayerHasLetGo = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if any controller in the input manager's list holds Ok. As a side effect it
        /// marks the button as not yet released, which is what limits one press to one page.
        /// </summary>
        private bool PlayerPressesOK()
        {
            foreach (IController controller in Singleton<InputManager>.Instance.Controllers)
            {
                if (controller.IsButtonPressed(ESpecialGameButtons.Ok))
                {
                    m_PlayerHasLetGo = false;
                    return true;
                }
            }
            return false;
        }

        public override void Draw(GameTime time)
        {
            m_SpriteBatch.Begin();

            SpriteFont font = Singleton<AssetManager>.Instance.GetAsset<FontAsset, SpriteFont>("Verdana");

            // The text anchor is the box corner with the smallest X and largest Y. It is offset by
            // the actor's position and then mapped from world to screen space by the active
            // camera.
            Vector2 boxCornerWorldPos = new Vector2(m_Actor.Actor.BoundingBox.Min.X, m_Actor.Actor.BoundingBox.Max.Y);
            boxCornerWorldPos.X += m_Actor.Actor.Position.X;
            boxCornerWorldPos.Y += m_Actor.Actor.Position.Y;
            Vector2 firstLine = Singleton<CameraManager>.Instance.ActiveCamera.TransformWorldToScreen(boxCornerWorldPos);

            const int marginX = 80;
            const int marginY = 80;

            const int lineSpacingY = 20;

            // Text begins 80 pixels right of and 80 pixels below that screen point. Each line is
            // 20 pixels below the one before, so the tops of the first and tenth lines of a
            // ten-line page are 180 pixels apart.
            int currX = (int)firstLine.X + marginX;
            int currY = (int)firstLine.Y + marginY;

            List<string> textLines = new List<string>();
            if (m_CurrentState == ETutorialState.EShowingBees)
            {
                textLines.Add("Hi! I'm a yellow bumble bee. You control me!");
                // An empty string still takes its 20-pixel slot, so it works as a blank line.
                textLines.Add("");
                textLines.Add("You can fly me around using the left ");
                textLines.Add("gamepad stick or using WSAD/arrow keys");
                textLines.Add("if you are using the keyboard.");
                textLines.Add("");
                textLines.Add("By flying into stuff, such as clouds,");
                textLines.Add("you can push them around.");
                textLines.Add("Press A on your gamepad or Shift");
                textLines.Add("on your keyboard to continue.");
            }
            else if (m_CurrentState == ETutorialState.EShowingClouds)
            {
                // The two leading blank lines start the cloud page's text 40 pixels lower than the
                // other pages.
                textLines.Add("");
                textLines.Add("");
                textLines.Add("I'm a cloud! Clouds rain, some ");
                textLines.Add("more than others. You should push");
                textLines.Add("us so that we rain on flowers!");
                textLines.Add("");
            }
            else if (m_CurrentState == ETutorialState.EShowingFlowers)
            {
                textLines.Add("Hi there! I'm a yellow flower!");
                textLines.Add("Each team has a flower of the");
                textLines.Add("same color. When water falls");
                textLines.Add("on a flower, it will grow.");
                textLines.Add("When it doesn't get water, it will");
                textLines.Add("shrink!");
                textLines.Add("The larger it is, the more points");
                textLines.Add("it will generate for that team.");
            }
            else if (m_CurrentState == ETutorialState.EShowingConclusion)
            {
                textLines.Add("Conclusion: Move your ");
                textLines.Add("bee around, steal clouds from");
                textLines.Add("the other players/teams by");
                textLines.Add("pushing them to your own");
                textLines.Add("flower! ");
                textLines.Add("");
                textLines.Add("Press A on your gamepad or Shift");
                textLines.Add("on your keyboard to continue.");
            }
            else if (m_CurrentState == ETutorialState.EShowingTips)
            {
                textLines.Add("Oh, and one final tip! ");
                textLines.Add("");
                textLines.Add("Press B on your gamepad or Control");
                textLines.Add("on your keyboard to zoom out!");
                textLines.Add("This can be useful when you are");
                textLines.Add("lost in the clouds. :)");
                textLines.Add("");
                textLines.Add("Press A on your gamepad or Shift");
                textLines.Add("on your keyboard to continue.");
            }
            
            int i = 0; 
            foreach(string textLine in textLines)
            {
                m_SpriteBatch.DrawString(font, textLine, new Vector2(currX, currY + lineSpacingY * i), Color.Black);
                i++;
            }

            m_SpriteBatch.End(); 
        }
	}
}
