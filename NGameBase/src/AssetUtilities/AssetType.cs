namespace NGameBase.AssetUtilities
{
    /// <summary>
    /// Base of the asset marker types; AssetManager maps each marker type to its folder.
    /// </summary>
    public abstract class AssetType
    {
    }
}
