/*
 * Base for per-level systems: the three lifecycle hooks default to succeeding, while every
 * subclass must supply Update and ShutDown.
 */
using System;
using Microsoft.Xna.Framework;

namespace NGameSystems
{
    public abstract class GameSystemInterface
    {
        public virtual Boolean Initialize() { return true; }
        public virtual Boolean LoadLevel() { return true; }
        public virtual Boolean UnloadLevel() { return true; }
        public abstract void Update(GameTime delta_time);
        public abstract Boolean ShutDown();
    }
}
