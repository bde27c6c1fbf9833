/*
 * Manages the four IK knobs for the hands and feet. It stores a joint and target pair for each
 * limb, pushes them to the knobs and shows, flips or hides the knobs' LimbControl objects. Start
 * caches the LimbControls and hides them, so the show, hide and deactivate methods need Start to
 * have run first. Pairs stored with SetLimbsToControl do not reach the knobs until EnableControls
 * or ToggleControls is called.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    public class LimbsControlToggle : MonoBehaviour
    {
        [SerializeField] private IkKnob rightHandKnob;
        [SerializeField] private IkKnob leftHandKnob;
        [SerializeField] private IkKnob rightFootKnob;
        [SerializeField] private IkKnob leftFootKnob;
        /// <summary>
        /// Ordered right hand, left hand, right foot, left foot, matching the knob fields.
        /// </summary>
        private LimbControl[] limbControls;

        /// <summary>
        /// Each limb has a joint that its knob follows on screen and a target that the knob drags.
        /// </summary>
        private Transform rightHandLimbToPosition;
        private Transform rightHandLimbToControl;
        private Transform leftHandLimbToPosition;
        private Transform leftHandLimbToControl;
        private Transform rightFootLimbToPosition;
        private Transform rightFootLimbToControl;
        private Transform leftFootLimbToPosition;
        private Transform leftFootLimbToControl;

        private void Start()
        {
            limbControls = new LimbControl[4];
            limbControls[0] = rightHandKnob.gameObject.GetComponent<LimbControl>();
            limbControls[1] = leftHandKnob.gameObject.GetComponent<LimbControl>();
            limbControls[2] = rightFootKnob.gameObject.GetComponent<LimbControl>();
            limbControls[3] = leftFootKnob.gameObject.GetComponent<LimbControl>();
            DisableControls();
        }

        public void SetLimbsToControl
        (
            Transform rightHandLimbToPosition,
            Transform rightHandLimbToControl,
            Transform leftHandLimbToPosition,
            Transform leftHandLimbToControl,
            Transform rightFootLimbToPosition,
            Transform rightFootLimbToControl,
            Transform leftFootLimbToPosition,
            Transform leftFootLimbToControl
        )
        {
            this.rightHandLimbToPosition = rightHandLimbToPosition;
            this.rightHandLimbToControl = rightHandLimbToControl;
            this.leftHandLimbToPosition = leftHandLimbToPosition;
            this.leftHandLimbToControl = leftHandLimbToControl;
            this.rightFootLimbToPosition = rightFootLimbToPosition;
            this.rightFootLimbToControl = rightFootLimbToControl;
            this.leftFootLimbToPosition = leftFootLimbToPosition;
            this.leftFootLimbToControl = leftFootLimbToControl;
        }

        /// <summary>
        /// Uses the same pairing as the eight-argument overload, taken directly from the sprite.
        /// </summary>
        public void SetLimbsToControl(SpriteTransformer spriteToControl)
        {
            rightHandLimbToPosition = spriteToControl.GetRightHandJoint();
            rightHandLimbToControl = spriteToControl.GetRightHandTarget();
            leftHandLimbToPosition = spriteToControl.GetLeftHandJoint();
            leftHandLimbToControl = spriteToControl.GetLeftHandTarget();
            rightFootLimbToPosition = spriteToControl.GetRightFootJoint();
            rightFootLimbToControl = spriteToControl.GetRightFootTarget();
            leftFootLimbToPosition = spriteToControl.GetLeftFootJoint();
            leftFootLimbToControl = spriteToControl.GetLeftFootTarget();
        }

        public void EnableControls()
        {
            rightHandKnob.SetLimbs(rightHandLimbToPosition, rightHandLimbToControl);
            leftHandKnob.SetLimbs(leftHandLimbToPosition, leftHandLimbToControl);
            rightFootKnob.SetLimbs(rightFootLimbToPosition, rightFootLimbToControl);
            leftFootKnob.SetLimbs(leftFootLimbToPosition, leftFootLimbToControl);
            foreach (LimbControl c in limbControls)
            {
                c.gameObject.SetActive(true);
            }
        }

        public void ToggleControls()
        {
            rightHandKnob.SetLimbs(rightHandLimbToPosition, rightHandLimbToControl);
            leftHandKnob.SetLimbs(leftHandLimbToPosition, leftHandLimbToControl);
            rightFootKnob.SetLimbs(rightFootLimbToPosition, rightFootLimbToControl);
            leftFootKnob.SetLimbs(leftFootLimbToPosition, leftFootLimbToControl);
            foreach (LimbControl c in limbControls)
            {
                // Each knob's state is flipped on its own, so knobs that differ before the call
                // still differ after it.
                c.gameObject.SetActive(!c.gameObject.activeSelf);
            }
        }

        public void DisableControls()
        {
            foreach (LimbControl c in limbControls)
            {
                c.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Deactivates every LimbControl, the caller's included; IkKnob activates its own right
        /// after.
        /// </summary>
        public void DeactivateOthers()
        {
            foreach (LimbControl c in limbControls)
            {
                c.Deactivate();
            }
        }
    }
}
