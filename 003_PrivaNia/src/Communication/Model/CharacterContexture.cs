/*
 * Serializable id, name and two URLs; unlike the body part records, it does not implement
 * IDatabaseObject.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class CharacterContexture
    {
        public int id;
        public string name;
        public string thumb_url;
        public string file_url;
    }
}
