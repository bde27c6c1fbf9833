/*
 * Mutable record of a story being edited: storyId, linkedActivityId and lastCompletedStageIndex
 * start at -1, and both per-stage id arrays are sized to StoryData.StagesCount.
 */
namespace PrivaNia.Presentation
{
    public class StoryEdition
    {
        //Story
        public int storyId = -1;
        public bool isNewStory;

        public int linkedActivityId = -1;

        public int[] stagesIds = new int[StoryData.StagesCount];
        public int[] stageImagesIds = new int[StoryData.StagesCount];

        public int stageBeingEditedIndex;
        public int lastCompletedStageIndex = -1;

        public bool isComplete;
    }
}
