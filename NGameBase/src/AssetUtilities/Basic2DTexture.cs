/*
 * Asset type with an empty body, inheriting everything from AssetType.
 */
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace NGameBase.AssetUtilities
{
    public class Basic2DTexture : AssetType
    {
    }
}
