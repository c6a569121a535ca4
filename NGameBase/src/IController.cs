using Microsoft.Xna.Framework; 

namespace NGameBase
{
    /// <summary>
    /// One input device; InputManager gives each one a list index through RegisterControls.
    /// </summary>
    public interface IController
    {
        /// <summary>
        /// Registers the controllers input-methods.
        /// </summary>
        /// <param name="controller_index"></param>
        void RegisterControls(int controller_index);

        /// <summary>
        /// Gets the digital movement of the bee.
        /// </summary>
        /// <returns></returns>
        Vector2 GetMovement();

        /// <summary>
        /// Checks if a game-button if currently pressed by the player.
        /// It is not checked if the button has changed! I.e. if the player pressed
        /// the button when the last method-call was done and the button is again depressed.
        /// In this cases it would result in IsButtonPressed(button) == true as well.
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        bool IsButtonPressed(ESpecialGameButtons button);

        /// <summary>
        /// Gets the name of the icon this controller uses.
        /// </summary>
        /// <returns></returns>
        string GetIconName();

        /// <summary>
        /// Gets the player-index associated with this controller.
        /// </summary>
        /// <returns></returns>
        int GetPlayerIndex();
    }
}
