/*
 * Serializable id and name pair that describes an asset's type.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class AssetType
    {
        public int id;
        public string name;
    }
}
