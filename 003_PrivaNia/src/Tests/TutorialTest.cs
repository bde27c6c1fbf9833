/*
 * Lets a tester start a named tutorial on TutorialControls by pressing keypad keys 1 through 5,
 * each mapped to one tutorial name.
 */
using PrivaNia.ImmersiveStage.Tutorial;
using UnityEngine;

namespace PrivaNia.Tests
{
    public class TutorialTest : MonoBehaviour
    {

        [SerializeField]
        private TutorialControls tutorialControls = null;

        #region Methods

        /// <summary>
        /// The else-if chain handles at most one key per frame, so if several are pressed together
        /// only the lowest-numbered one activates.
        /// </summary>
        private void Update()
        {
            // Evaluates the keypad input to activate a tutorial manually
            if (Input.GetKeyDown(KeyCode.Keypad1))
            {
                tutorialControls.ActivateTutorial("Tutorial General");
            }
            else if (Input.GetKeyDown(KeyCode.Keypad2))
            {
                tutorialControls.ActivateTutorial("Tutorial Editar");
            }
            else if (Input.GetKeyDown(KeyCode.Keypad3))
            {
                tutorialControls.ActivateTutorial("Tutorial Editar Personaje");
            }
            else if (Input.GetKeyDown(KeyCode.Keypad4))
            {
                tutorialControls.ActivateTutorial("Tutorial Personaje");
            }
            else if (Input.GetKeyDown(KeyCode.Keypad5))
            {
                tutorialControls.ActivateTutorial("Tutorial Mi Historia");
            }
        }
        #endregion
    }
}
