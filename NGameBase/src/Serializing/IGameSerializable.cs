namespace NGameBase.Serializing
{
    /// <summary>
    /// This interface enables the game engine to do
    /// some post deserializtion processing if needed.
    /// </summary>
    public interface IGameSerializable
    {
        /// <summary>
        /// Called after deserialization to rebuild state the serializer does not restore.
        /// </summary>
        void OnDeserialized();
    }
}
