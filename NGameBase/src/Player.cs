/*
 * Represents one player, who gets a sequential index from a static counter, a controller and a
 * color, and spawns a bee actor at the first flower of that color. The bee is built from
 * animation, physics and bee-controller components, added to the level and registered with
 * DataManager, and its controller component becomes the one this player drives. Each Update while
 * the game runs with input passes movement and new ability presses to that component. When no
 * component is set, Update picks one from DataManager by color.
 */
using System;
using NGameBase.Managers;
using Microsoft.Xna.Framework;
using NGameBase.Actors;

namespace NGameBase
{
    public class Player
    {
        /// <summary>
        /// This counter is shared by all Player instances and is not reset here, so indexes keep
        /// rising: 0, 1, 2 and so on.
        /// </summary>
        private static int s_NextAvailablePlayerIndex = 0;

        private int m_PlayerIndex;
        private EColor m_Color;
        private ControllerComponent m_CurrentControllerComponent;
        private IController m_Controller;
        /// <summary>
        /// These hold the button states seen on the previous Update, so an ability fires only on
        /// the step from released to pressed.
        /// </summary>
        private bool m_FirstAbilityHeld;
        private bool m_SecondAbilityHeld;

        /// <summary>
        /// Constructor
        /// </summary>
        public Player(IController controller, EColor color)
        {
            m_Controller = controller;
            PlayerIndex = s_NextAvailablePlayerIndex;
            s_NextAvailablePlayerIndex++;
            m_Color = color;
            
            //create bee(s)
            foreach (FlowerComponent flower in DataManager.Instance.GetFlowerComponents())
            {
                // Only the first matching flower gets a bee. If no flower has this color, no bee
                // is made and CurrentControllerComponent stays null until Update assigns one.
                if (flower.Color == m_Color)
                {
                    SpawnBeeAtFlower(flower);
                    break;
                }
            }
        }

        private void SpawnBeeAtFlower(FlowerComponent flower)
        {
			// Example: a yellow player with index 0 gets the name "Bee.EYellow.0".
			string name = "Bee." + m_Color.ToString() + "." + m_PlayerIndex.ToString();
            Actor bee = Factory<Actor>.Instance.Create();
            bee.Name = name;
            Random rand = new Random();
            // Three Move calls apply the flower position, a fixed (0, 200, 0) step and an
            // index-based step, in that order.
            bee.Move(flower.Owner.Position);
            bee.Move(new Vector3(0, 200, 0));
            // The factor is (index + 1) mod 3: index 0 gives (200, 200), index 1 gives (400, 400)
            // and index 2 gives (0, 0), so every third player gets no extra offset.
            bee.Move(new Vector3(200 * ((m_PlayerIndex + 1) % 3), 200 * ((m_PlayerIndex + 1) % 3), 0));
            //animation-component
            Animated2DComponent animatedTextureComponent = (Animated2DComponent)
                Factory<ActorComponent>.Instance.Create(typeof(Animated2DComponent).Name);
            animatedTextureComponent.Owner = bee;
            animatedTextureComponent.Name = typeof(Animated2DComponent).Name;
            if (m_Color == EColor.EYellow)
            {
                animatedTextureComponent.TextureFile = "YellowBeeAnimation";
            }else if (m_Color == EColor.EPink)
            {
                animatedTextureComponent.TextureFile = "PinkBeeAnimation";
            }
            else if (m_Color == EColor.EWhite)
            {
                animatedTextureComponent.TextureFile = "WhiteBeeAnimation"; 
            }
            animatedTextureComponent.UpdateInterval = 100;
            bee.AddComponent(animatedTextureComponent);
            //physics-component
            Physics2DComponent physicsComponent = (Physics2DComponent)
                Factory<ActorComponent>.Instance.Create(typeof(Physics2DComponent).Name);
            physicsComponent.Owner = bee;
            physicsComponent.Name = typeof(Physics2DComponent).Name;
            physicsComponent.Mass = 5;
            physicsComponent.PolygonAsset = "Bee_Animation";
            physicsComponent.IgnoreGravity = true;
            //now add physics-component to bee
            bee.AddComponent(physicsComponent);
            //controller-component
            BeeController controllerComponent = (BeeController)
                Factory<ActorComponent>.Instance.Create(typeof(BeeController).Name);
            controllerComponent.Owner = bee;
            controllerComponent.Name = typeof(BeeController).Name;
            controllerComponent.IsControlled = true;
            controllerComponent.Speed = 400;
            controllerComponent.Color = m_Color;
            //now add controller-component to bee
            bee.AddComponent(controllerComponent);
            //make sure that player can access the component
            CurrentControllerComponent = controllerComponent;
            
            //add bee to level
            DataManager.Instance.Level.Actors.Add(bee);
            //make sure that the Datamanager knows about the newly added components
            foreach (ActorComponent component in bee.Components)
            {
                DataManager.Instance.AddActorComponent(component);
            }
        }

        /// <summary>
        /// Registers the players input controls
        /// </summary>
        public void RegisterControls()
        {
            
        }
        
        /// <summary>
        /// Gets or sets player index.
        /// </summary>
        public int PlayerIndex
        {
            get { return m_PlayerIndex; }
            set { m_PlayerIndex = value; }
        }

        public EColor Color
        {
            get { return m_Color; }
        }

        public ControllerComponent CurrentControllerComponent
        {
            get { return m_CurrentControllerComponent; }
            set
            {
                m_CurrentControllerComponent = value;
            }
        }

        public void Reset()
        {
            // Clearing the component makes the next Update pick one again from DataManager by
            // color.
            CurrentControllerComponent = null;
        }

        public IController Controller
        {
            get { return m_Controller; }
        }

        public void Update(GameTime gametime)
        {
            // Outside RunWithInput nothing is driven, and the held-button flags are not refreshed
            // either, so a press made during that time can still fire once input resumes.
            if (DataManager.Instance.RunState != DataManager.GameRunState.RunWithInput)
                return;

            if (CurrentControllerComponent == null)
            {
                // Only yellow and pink have a fallback: yellow takes the first controller
                // component and pink the second. A white player without a bee gets none, and
                // Update returns below.
                if (m_Color == EColor.EYellow && DataManager.Instance.ControllerComponents.Count > 0)
                {
                    CurrentControllerComponent = DataManager.Instance.ControllerComponents[0];
                }
                else if (m_Color == EColor.EPink && DataManager.Instance.ControllerComponents.Count > 1)
                {
                    CurrentControllerComponent = DataManager.Instance.ControllerComponents[1];
                }
            }

            if (CurrentControllerComponent == null)
                return;

            // The owner is enabled and marked controlled on every call, so these flags are set
            // again even if something else cleared them.
            CurrentControllerComponent.Owner.Enabled = true;
            CurrentControllerComponent.IsControlled = true;
            Vector2 movement = m_Controller.GetMovement();
            // Movement is forwarded on every call, not only when it changes.
            CurrentControllerComponent.OnDigitalMove(movement);

            // Abilities are handed on once per press, so a held button does not repeat them.
            bool first = m_Controller.IsButtonPressed(ESpecialGameButtons.FirstAbility);
            // Example: holding the button through three updates reads true, true, true, but the
            // ability fires only on the first; releasing it and pressing again fires it once more.
            if (first && !m_FirstAbilityHeld)
                CurrentControllerComponent.OnSpecialAbility(ControllerComponent.SpecialAbility.FirstAbility);
            m_FirstAbilityHeld = first;
            bool second = m_Controller.IsButtonPressed(ESpecialGameButtons.SecondAbility);
            if (second && !m_SecondAbilityHeld)
                CurrentControllerComponent.OnSpecialAbility(ControllerComponent.SpecialAbility.SecondAbility);
            m_SecondAbilityHeld = second;
        }
    }
}
