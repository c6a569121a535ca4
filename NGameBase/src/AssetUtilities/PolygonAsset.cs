/*
 * Marker asset type; the class body is empty beyond its AssetType base.
 */
using System.Xml.Serialization;

namespace NGameBase.AssetUtilities
{
    public class PolygonAsset : AssetType
    {
    }
}
