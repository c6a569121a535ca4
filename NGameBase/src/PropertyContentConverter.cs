/*
 * Gives a property grid a drop-down of asset names: the standard values are whatever
 * AssetManager.GetAssets<T>() returns, fetched again each time the list is requested.
 */
using System.ComponentModel;

namespace NGameBase
{
    public class PropertyContentConverter<T> : StringConverter where T : class
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {

            return new StandardValuesCollection(Singleton<Managers.AssetManager>.Instance.GetAssets<T>());
        }
    }
}
