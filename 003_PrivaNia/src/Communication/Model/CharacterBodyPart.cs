/*
 * Serializable body part with thumbnail and file URLs. Id and Name forward to its fields for
 * IDatabaseObject.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class CharacterBodyPart :  IDatabaseObject
    {
        public int Id => id;
        public string Name => name;
        
        public int id;
        public string name;
        public string thumb_url;
        public string file_url;
    }
}
