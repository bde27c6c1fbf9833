/*
 * Serializable placement of one asset in a phase, with rotation, scale, flips stored as ints, and
 * an x, y, z position.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class PhaseAsset
    {
        public int asset_id;
        public float rotation;
        public float scale;
        public int horizontal_flip;
        public int vertical_flip;
        public float position_x;
        public float position_y;
        public float position_z;
    }
}
