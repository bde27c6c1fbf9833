/*
 * Serializable phase of a story. It holds the stage, a music asset id, status, order, text fields
 * and a horizontal stage position, plus arrays of the images, assets and characters placed in it.
 * is_finished and is_day are int flags.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class Phase
    {
        public int id;
        public int story_id;
        public Stage stage; 
        public int music_asset_id;
        public int phase_status_id;
        public int order;
        public string text;
        public string annotations;
        public string key_words;
        public float stage_position_x;
        public int is_finished;
        public int is_day;
        public PhaseImage[] images;
        public PhaseAsset[] assets;
        public PhaseCharacter[] characters;
    }
}
