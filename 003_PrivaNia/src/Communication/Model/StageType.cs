/*
 * Serializable name and id pair that gives a stage's type.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class StageType
    {
        public string name;
        public int id;
    }
}
