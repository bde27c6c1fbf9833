/*
 * Shows story progress as three step views, worked out once in Start from the story edition data's
 * completion flag and the index of the stage being edited.
 */
using PrivaNia.Presentation;
using UnityEngine;

namespace PrivaNia.UI
{
    public class StoryProgressView : MonoBehaviour
    {
        [SerializeField]
        private StepView[] steps = null;

        [SerializeField]
        private StoryEditionData storyEditionData = null;

        private void Start()
        {
            // Without data, the steps are left as they are.
            if(storyEditionData == null || storyEditionData.data == null)
            {
                return;
            }

            // Each step's visuals update as its StepStage is assigned.
            SetCurrentState(GetCurrentProgressState());
        }

        private StoryProgressState GetCurrentProgressState()
        {
            StoryProgressState state;
            // Completion takes precedence over the stage index; otherwise indices 0 to 2 map to
            // editing the first to third stage, and any other index, such as -1, counts as not
            // started.
            if (!storyEditionData.data.isComplete)
            {
                switch (storyEditionData.data.stageBeingEditedIndex)
                {
                    case 0:
                        state = StoryProgressState.EditingFirstStage;
                        break;

                    case 1:
                        state = StoryProgressState.EditingSecondStage;
                        break;

                    case 2:
                        state = StoryProgressState.EditingThirdStage;
                        break;

                    default:
                        state = StoryProgressState.NotStarted;
                        break;
                }
            }
            else
            {
                state = StoryProgressState.Finished;
            }

            return state;
        }

        /// <summary>
        /// Steps before the current stage show completed, the current one shows in progress and
        /// later ones show none; for example, EditingSecondStage gives completed, in progress,
        /// none. The steps array needs at least three entries; extra entries are not touched, and a
        /// state not listed leaves all steps unchanged.
        /// </summary>
        public void SetCurrentState(StoryProgressState state)
        {
            switch (state)
            {
                case StoryProgressState.NotStarted:
                    steps[0].StepStage = StepStage.NONE;
                    steps[1].StepStage = StepStage.NONE;
                    steps[2].StepStage = StepStage.NONE;
                    break;
                case StoryProgressState.EditingFirstStage:
                    steps[0].StepStage = StepStage.INPROGRESS;
                    steps[1].StepStage = StepStage.NONE;
                    steps[2].StepStage = StepStage.NONE;
                    break;
                case StoryProgressState.EditingSecondStage:
                    steps[0].StepStage = StepStage.COMPLETED;
                    steps[1].StepStage = StepStage.INPROGRESS;
                    steps[2].StepStage = StepStage.NONE;
                    break;
                case StoryProgressState.EditingThirdStage:
                    steps[0].StepStage = StepStage.COMPLETED;
                    steps[1].StepStage = StepStage.COMPLETED;
                    steps[2].StepStage = StepStage.INPROGRESS;
                    break;
                case StoryProgressState.Finished:
                    steps[0].StepStage = StepStage.COMPLETED;
                    steps[1].StepStage = StepStage.COMPLETED;
                    steps[2].StepStage = StepStage.COMPLETED;
                    break;
            }
        }
    }
}
