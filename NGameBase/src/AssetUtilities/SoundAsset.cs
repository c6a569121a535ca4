/*
 * Empty subclass of AssetType that adds no members of its own.
 */
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace NGameBase.AssetUtilities
{
    public class SoundAsset : AssetType
    {
    }
}
