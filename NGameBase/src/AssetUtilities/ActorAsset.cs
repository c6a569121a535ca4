/*
 * Marker asset type deriving from AssetType with no members of its own.
 */
using System.Xml.Serialization;

namespace NGameBase.AssetUtilities
{
    public class ActorAsset : AssetType
    {
    }
}
