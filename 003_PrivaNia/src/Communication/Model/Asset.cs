/*
 * Serializable asset record with a file URL and a type. Its Id and Name properties expose its id
 * and name fields through IDatabaseObject.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class Asset : IDatabaseObject
    {
        public int Id => id;
        public string Name => name;
        
        public int id;
        public string name;
        public string file_url;
        public AssetType asset_type;
    }
}
