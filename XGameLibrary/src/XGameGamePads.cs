/*
 * Keeps one GamePadHelper per player, lets callers fetch a player's helper by PlayerIndex, and
 * refreshes all four with one Update call. GamePadKeys lists buttons, d-pad directions, triggers
 * and thumbstick axis ends as separate values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XGameLibrary
{
    public class GamePads
    {
        /// <summary>
        /// The array order follows PlayerIndex, whose values run from 0 for One to 3 for Four, so
        /// the indexer's cast to int selects the matching helper.
        /// </summary>
        GamePadHelper[] gamePads = new GamePadHelper[] { new GamePadHelper(PlayerIndex.One), 
                                                         new GamePadHelper(PlayerIndex.Two), 
                                                         new GamePadHelper(PlayerIndex.Three), 
                                                         new GamePadHelper(PlayerIndex.Four) };

        public GamePadHelper this[PlayerIndex player]
        {
            get
            {
                return gamePads[(int)player];
            }
        }

        public void Update()
        {
            foreach (GamePadHelper pad in gamePads)
            {
                pad.Update();
            }
        }
    }

    public enum GamePadKeys
    {
        Start,
        Back,
        A,
        B,
        X,
        Y,
        Up,
        Down,
        Left,
        Right,
        LeftTrigger,
        RightTrigger,
        /// <summary>
        /// Each thumbstick axis has a Min and a Max entry, one for each direction of travel.
        /// </summary>
        ThumbstickLeftXMin,
        ThumbstickLeftXMax,
        ThumbstickLeftYMin,
        ThumbstickLeftYMax,
        ThumbstickRightXMin,
        ThumbstickRightXMax,
        ThumbstickRightYMin,
        ThumbstickRightYMax
    }
}
