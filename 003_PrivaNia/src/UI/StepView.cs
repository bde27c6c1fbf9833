/*
 * Shows one step's state through an Image and an in-progress object, driven by the StepStage
 * property.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
	public class StepView : MonoBehaviour
	{
		[SerializeField]
		private StepStage stepStage = StepStage.NONE;

		[SerializeField]
		private Sprite completeSprite = null;
		[SerializeField]
		private Color completeColor = default;

		[SerializeField]
		private Sprite noneSprite = null;
		[SerializeField]
		private Color noneColor = default;

		[SerializeField]
		private Image imageStage = null;

		[SerializeField]
		private GameObject inprogressGO = null;

        /// <summary>
        /// Only this setter refreshes the visuals; the serialized stage is not drawn until the
        /// property is assigned.
        /// </summary>
        public StepStage StepStage
		{
			get => stepStage;
            set
            {
                stepStage = value;
                ChangeVisualStage(stepStage);

            }
		}


        private void ChangeVisualStage(StepStage value)
        {
            // In progress hides the image by making it transparent and shows the in-progress
            // object, leaving the sprite as it was. Stage values not listed here change nothing.
            switch (value)
            {
				case StepStage.NONE:
					imageStage.color = noneColor;
					imageStage.sprite = noneSprite;
					inprogressGO.SetActive(false);
					break;
				case StepStage.COMPLETED:
                    imageStage.color = completeColor;
                    imageStage.sprite = completeSprite;
                    inprogressGO.SetActive(false);
                    break;
				case StepStage.INPROGRESS:
					imageStage.color = Color.clear;
					inprogressGO.SetActive(true);
					break;
            }
        }



    }
}
