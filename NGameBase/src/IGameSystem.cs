using Microsoft.Xna.Framework;

namespace NGameBase 
{
    /// <summary>
    /// Levels keep systems in two lists. Initialize and ShutDown walk game systems first, then
    /// render systems.
    /// </summary>
    public abstract class IGameSystem
    {
        /// <summary>
        /// initializes the system
        /// </summary>
        /// <returns>true on success</returns>
        public virtual bool Initialize() { return true; }

        /// <summary>
        /// shuts down the system
        /// the system does not have to call ShutDown on any other systems.
        /// thats taken care of separatley.
        /// </summary>
        /// <returns>true on success</returns>
        public abstract bool ShutDown();

        /// <summary>
        /// called when the level has been loaded.
        /// 
        /// this is called AFTER the level and its systems has been created.
        /// </summary>
        public virtual bool LoadLevel() { return true; }

        /// <summary>
        /// shuts down the system. do any cleanup here.
        /// 
        /// this is called before the level and its systems are destroyed.
        /// </summary>
        public virtual bool UnloadLevel() { return true; }

        /// <summary>
        /// update logic for the system
        /// </summary>
        /// <param name="gametime">time since last update</param>
        public abstract void Update(GameTime gametime);        
    }

    /// <summary>
    /// interface for software that should be drawn with a seperate rendertarget
    /// </summary>
    public abstract class IRenderSystem : IGameSystem
    {
        /// <summary>
        /// Render systems sit in LevelBase.RenderSystems and must implement this too.
        /// </summary>
        public abstract void Render(GameTime gametime);
    }

}
