/*
 * Empty subclass of AssetType, adding no fields, properties or methods.
 */
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace NGameBase.AssetUtilities
{
    public class AnimationAsset : AssetType
    {
    }
}
