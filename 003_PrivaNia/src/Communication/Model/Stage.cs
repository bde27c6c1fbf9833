/*
 * Serializable stage with file and thumbnail URLs and a type. Id and Name expose its fields
 * through IDatabaseObject.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class Stage : IDatabaseObject
    {
        public int Id => id;
        public string Name => name;
        
        public int id;
        public string name;
        public string file_url;
        public string thumb_url;
        public StageType stage_type;
    }
}
