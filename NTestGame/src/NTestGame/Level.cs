/*
 * Serializable level that installs its systems on construction and passes the deserialization hook
 * on to each actor.
 */
using System;
using NGameBase.Serializing;
using NGameBase;
using NGameBase.Managers;
using NGameSystems;

namespace NTestGame
{
    [Serializable]
    public class Level: LevelBase, IGameSerializable
    {
        public Level()
        {
            // The highlight and flower systems go in both lists so they are both updated and
            // rendered; GraphicsSystem is only rendered and CloudMoveSystem only updated.
            this.RenderSystems.Add(new GraphicsSystem());
            
            HighlightSystem hs = new HighlightSystem();
            this.GameSystems.Add(hs);
            this.RenderSystems.Add(hs);

            FlowerSystem fs = new FlowerSystem();
            this.GameSystems.Add(fs);
            this.RenderSystems.Add(fs);

            this.GameSystems.Add(new CloudMoveSystem());
        }
        #region IGameSerializable Members

        public void OnDeserialized()
        {
            foreach (var actor in Actors)
            {
                actor.OnDeserialized();
            }
        }
        #endregion
    }
}
