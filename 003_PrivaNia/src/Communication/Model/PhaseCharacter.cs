/*
 * Serializable placement of a story character in a phase. It holds the expression id, position,
 * scale, rotation, a flip flag and a hidden flag stored as ints, and a pose for each limb.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class PhaseCharacter
    {
        public int id;
        public int story_character_id;
        public int expression_id;
        public float position_x;
        public float position_y;
        public float scale;
        public float rotation;
        public int horizontal_flip;
        public int is_hidden;
        /// <summary>
        /// Every limb has an x, a y and a rotation, in the order left hand, right hand, left foot,
        /// right foot.
        /// </summary>
        public float left_hand_position_x;
        public float left_hand_position_y;
        public float left_hand_rotation;
        public float right_hand_position_x;
        public float right_hand_position_y;
        public float right_hand_rotation;
        public float left_foot_position_x;
        public float left_foot_position_y;
        public float left_foot_rotation;
        public float right_foot_position_x;
        public float right_foot_position_y;
        public float right_foot_rotation;
    }
}
