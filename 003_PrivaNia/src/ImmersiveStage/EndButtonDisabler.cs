/*
 * Keeps the story finish button interactable only while no character is selected. This check only
 * runs between the view's OnStoryFinishEnabled and OnStoryFinishDisabled events, which set
 * isEnabled through handlers subscribed in Start and removed in OnDestroy.
 */
using PrivaNia.Presentation;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage
{
    public class EndButtonDisabler : MonoBehaviour
    {
        [SerializeField] private SpriteSelector spriteSelector = null;
        [SerializeField] private ImmersiveStageView immersiveStageView = null;

        private Button button = null;
        private bool isEnabled = false;

        private void Start()
        {
            button = GetComponent<Button>();
            immersiveStageView.OnStoryFinishEnabled += Enable;
            immersiveStageView.OnStoryFinishDisabled += Disable;
        }

        private void OnDestroy()
        {
            immersiveStageView.OnStoryFinishEnabled -= Enable;
            immersiveStageView.OnStoryFinishDisabled -= Disable;
        }

        private void Update()
        {
            // Unity's object truth test also treats destroyed objects as missing, so the check
            // stops if any reference is gone.
            if (!spriteSelector || !immersiveStageView || !button || !isEnabled) return;

            // The button's current state is checked so the view is only called when the state has
            // to change, not every frame.
            if (spriteSelector.CharacterSelected() && button.IsInteractable())
            {
                immersiveStageView.DisableFinishButton();
            }

            if (!spriteSelector.CharacterSelected() && !button.IsInteractable())
            {
                immersiveStageView.EnableFinishButton();
            }
        }

        private void Enable()
        {
            isEnabled = true;
        }

        private void Disable()
        {
            isEnabled = false;
        }
    }
}
