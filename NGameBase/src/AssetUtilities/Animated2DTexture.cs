/*
 * Asset type deriving from AssetType that declares no members of its own.
 */
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace NGameBase.AssetUtilities
{
    public class Animated2DTexture : AssetType
    {
    }
}
