/*
 * Shows a group of editing icons next to the selected character sprite and resizes and moves the
 * group on screen every frame from the sprite's projected corners. EnableControls switches to a
 * new sprite. It hides the previous sprite's UI controls, puts the new sprite on top and hands its
 * hand and foot joints and targets to the limbs toggle. DisableControls drops the sprite and hides
 * this object, and EnterEditMode passes the current sprite on to the stored SpriteUIControls.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    public class CharacterEditionControls : MonoBehaviour
    {
        [SerializeField] private LimbsControlToggle limbsControlToggle = null;
        [SerializeField] private RectTransform iconGroupRectTransform = null;
        /// <summary>
        /// Screen-space limits for the icon group width; maxWidth is applied last, so it wins if it
        /// is below minWidth.
        /// </summary>
        [SerializeField] private float minWidth = 0f;
        [SerializeField] private float maxWidth = 0f;

        private SpriteTransformer spriteToControl = null;
        private SpriteUIControls spriteUIControls = null;
        /// <summary>
        /// Width-to-height ratio of the icon group as laid out at start, which SetSize uses to keep
        /// the group's proportions.
        /// </summary>
        private float originalAspectRatio = 0f;

        void Start()
        {
            DisableControls();
            originalAspectRatio = iconGroupRectTransform.rect.width / iconGroupRectTransform.rect.height;
        }

        void Update()
        {
            // SetSize runs before FindOptimalPosition because the placement offsets use this
            // frame's sizeDelta.
            SetSize();
            FindOptimalPosition();
        }

        public void EnableControls(SpriteTransformer spriteToControl, SpriteUIControls uiControls)
        {
            // Hides the UI controls of the sprite selected before, so only one sprite's controls
            // show at a time.
            if (this.spriteToControl != null)
            {
                spriteUIControls.gameObject.SetActive(false);
            }
            this.spriteToControl = spriteToControl;
            this.spriteToControl.PutOnTop();
            // Each joint is paired with its target in the order right hand, left hand, right foot,
            // left foot, the same order used by both SetLimbsToControl overloads of
            // LimbsControlToggle.
            limbsControlToggle.SetLimbsToControl(
            spriteToControl.GetRightHandJoint(),
            spriteToControl.GetRightHandTarget(),
            spriteToControl.GetLeftHandJoint(),
            spriteToControl.GetLeftHandTarget(),
            spriteToControl.GetRightFootJoint(),
            spriteToControl.GetRightFootTarget(),
            spriteToControl.GetLeftFootJoint(),
            spriteToControl.GetLeftFootTarget());
            gameObject.SetActive(true);
            spriteUIControls = uiControls;
        }

        public void DisableControls()
        {
            if (spriteToControl != null)
            {
                spriteToControl = null;
            }
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Needs EnableControls to have run first, since both spriteToControl and spriteUIControls
        /// are set there.
        /// </summary>
        public void EnterEditMode()
        {
            spriteUIControls.EnableControls(spriteToControl);
        }

        /// <summary>
        /// Works in screen pixels: each sprite corner is projected with the main camera and checked
        /// against Screen.width and Screen.height. The group is then placed half of its sizeDelta
        /// beyond the chosen sprite edge.
        /// </summary>
        private void FindOptimalPosition()
        {
            // There is no room above and no room below, so the group goes beside the sprite, level
            // with its center. Example: screen height 1080, group height 120, top edge at y 1000
            // and bottom edge at y 50 give 1120 > 1080 and -70 < 0, so this branch runs.
            if (Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos())
                .y + iconGroupRectTransform.sizeDelta.y > Screen.height
                &&
                Camera.main.WorldToScreenPoint(spriteToControl.GetBottomLeftVertexWorldPos())
                .y - iconGroupRectTransform.sizeDelta.y < 0f)
            {
                // If the group would go past the right screen edge, it goes left of the sprite's
                // left edge; otherwise it goes right of the sprite's right edge.
                if (Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos()).x
                    + iconGroupRectTransform.sizeDelta.x > Screen.width)
                {
                    iconGroupRectTransform.position = new Vector3(Camera.main.WorldToScreenPoint(spriteToControl.GetTopLeftVertexWorldPos()).x
                        - iconGroupRectTransform.sizeDelta.x / 2f,
                        Camera.main.WorldToScreenPoint(spriteToControl.GetCenterWorldPos()).y,
                        iconGroupRectTransform.position.z);
                }
                else
                {
                    iconGroupRectTransform.position = new Vector3(Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos()).x
                        + iconGroupRectTransform.sizeDelta.x / 2f,
                        Camera.main.WorldToScreenPoint(spriteToControl.GetCenterWorldPos()).y,
                        iconGroupRectTransform.position.z);
                }
            }
            else if (Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos())
                .y + iconGroupRectTransform.sizeDelta.y > Screen.height)
            {
                // Only the top is blocked, so the group goes below the bottom edge, centered
                // horizontally on the sprite.
                iconGroupRectTransform.position = new Vector3(Camera.main.WorldToScreenPoint(spriteToControl.GetCenterWorldPos()).x,
                    Camera.main.WorldToScreenPoint(spriteToControl.GetBottomLeftVertexWorldPos()).y
                    - iconGroupRectTransform.sizeDelta.y / 2f,
                    iconGroupRectTransform.position.z);
            }
            else
            {
                // Default case: the group goes above the top edge, centered horizontally on the
                // sprite.
                iconGroupRectTransform.position = new Vector3(Camera.main.WorldToScreenPoint(spriteToControl.GetCenterWorldPos()).x,
                    Camera.main.WorldToScreenPoint(spriteToControl.GetTopLeftVertexWorldPos()).y
                    + iconGroupRectTransform.sizeDelta.y / 2f,
                    iconGroupRectTransform.position.z);
            }
        }

        /// <summary>
        /// The width follows the on-screen length of the sprite's top edge, clamped to minWidth and
        /// maxWidth, and the height keeps the starting aspect ratio. Example: ratio 2, projected
        /// width 500 and maxWidth 300 give a 300 by 150 group.
        /// </summary>
        private void SetSize()
        {
            float width = Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos()).x -
            Camera.main.WorldToScreenPoint(spriteToControl.GetTopLeftVertexWorldPos()).x;

            if (width < minWidth) width = minWidth;
            if (width > maxWidth) width = maxWidth;

            float height = width / originalAspectRatio;

            iconGroupRectTransform.sizeDelta = new Vector2(width, height);
        }
    }
}
