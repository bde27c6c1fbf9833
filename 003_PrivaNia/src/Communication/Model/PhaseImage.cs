/*
 * Serializable image of a phase, given as an id and a file URL.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class PhaseImage
    {
        public int id;
        public string file_url;
    }
}
