/*
 * Shows a live character preview by instantiating a body prefab under a container and pushing
 * head, face, expression and skin changes into its CharacterBody. Each change is first stored in
 * the current* fields and then applied, so when LoadNewBody replaces the body it can reapply the
 * saved head, face and skin. ChangeBodyPart is the entry point for item changes. ChangeSkinColor
 * handles skin changes and also picks a background color. The capture rectangles are sized from
 * the loaded body on request.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class CharacterPreviewer : MonoBehaviour
    {
        [SerializeField]
        private RectTransform prefabContainer = null;

        [SerializeField]
        private RectTransform fullCaptureRectTransform = null;
        [SerializeField]
        private RectTransform headCaptureRectTransform = null;

        [SerializeField]
        [Range(1f, 100f)]
        private float previewScaleFactor = 50f;

        public RectTransform FullCaptureRectTransform
        {
            get
            {
                return fullCaptureRectTransform;
            }
        }

        public RectTransform HeadCaptureRectTransform
        {
            get
            {
                return headCaptureRectTransform;
            }
        }

        [Header("Color setup for background")]
        [SerializeField]
        private Image characterBackground = null;
        [SerializeField]
        private CharacterColors skinColors = null;

        [SerializeField]
        private Color contrastingColorPrimary = default;
        [SerializeField]
        private Color contrastingColorSecondary = default;
        [SerializeField]
        private Color defaultBackgroundColor = default;

        /// <summary>
        /// Both arrays are built once in Awake from fixed positions in skinColors.colors and are
        /// read only by ChangeSkinColor.
        /// </summary>
        private Color[] colorsToContrastWithPrimaryColor = null;
        private Color[] colorsToContrastWithSecondaryColor = null;

        /// <summary>
        /// These are the last applied values, kept so a newly loaded body can be given the same
        /// look; they stay at their defaults until first set.
        /// </summary>
        private Color currentSkinColor;
        private Color currentHairColor;

        private CharacterBody currentlyLoadedBody = null;
        private Sprite currentHead = null;
        private Sprite currentHeadMask = null;
        private Sprite[] currentExpressions = null;
        private Vector2 currentHeadOffset = Vector2.zero;
        private CharacterExpression currentExpression = CharacterExpression.Happy;

        private void Awake()
        {
            // The highest index read is 23, so skinColors.colors needs at least 24 entries or
            // Awake throws IndexOutOfRangeException.
            colorsToContrastWithPrimaryColor = new Color[]
            {
                skinColors.colors[0],
                skinColors.colors[1],
                skinColors.colors[2],
                skinColors.colors[3],
                skinColors.colors[4],
                skinColors.colors[14],
                skinColors.colors[18],
                skinColors.colors[20],
                skinColors.colors[21],
                skinColors.colors[22],
                skinColors.colors[23],
            };

            colorsToContrastWithSecondaryColor = new Color[]
            {
                skinColors.colors[5],
                skinColors.colors[6],
                skinColors.colors[7],
                skinColors.colors[8],
                skinColors.colors[9],
                skinColors.colors[10],
                skinColors.colors[11],
                skinColors.colors[12],
                skinColors.colors[13],
                skinColors.colors[15],
                skinColors.colors[16],
                skinColors.colors[17],
                skinColors.colors[19]
            };
        }

        private void UpdateHead()
        {
            // While no body is loaded this does nothing; the head values stay stored and
            // LoadNewBody applies them later.
            currentlyLoadedBody?.ChangeHead(currentHead, currentHeadMask, currentSkinColor, currentHairColor, currentHeadOffset);
        }

        private void UpdateFace()
        {
            // The expression enum value is used as a position in the expression sprite array; with
            // no array yet, or a value outside it, the face stays as it is.
            int expressionIndex = (int)currentExpression;
            if (currentExpressions != null && expressionIndex >= 0 && expressionIndex < currentExpressions.Length)
                currentlyLoadedBody?.ChangeFace(currentExpressions[expressionIndex]);
        }

        private void UpdateSkin()
        {
            currentlyLoadedBody?.ChangeSkinColor(currentSkinColor);
        }

        private void ChangeHead(Sprite headSprite, Sprite headMask, Vector2 offsetForFace, Color? hairColor = null)
        {
            // New head
            currentHead = headSprite;
            currentHeadMask = headMask;
            currentHeadOffset = offsetForFace;

            // With no hair color given, the previous hair color is kept, so a head swap from an
            // item selection keeps the last chosen color.
            if (hairColor != null)
                currentHairColor = hairColor.Value;

            UpdateHead();
        }

        private void ChangeExpressions(Sprite[] faceExpressions)
        {
            currentExpressions = faceExpressions;
            UpdateFace();
        }

        private void LoadNewBody(GameObject bodyPrefab, Sprite mask)
        {
            // We remove the existing character
            if(currentlyLoadedBody) Destroy(currentlyLoadedBody.gameObject);

            // We add the new character
            GameObject instantiatedPrefab = Instantiate(bodyPrefab, prefabContainer);
            // The scale is uniform; for example, the default 50 makes the prefab 50 times its
            // authored size inside the container.
            instantiatedPrefab.transform.localScale = Vector3.one * previewScaleFactor;
            currentlyLoadedBody = instantiatedPrefab.GetComponent<CharacterBody>();

            if (currentlyLoadedBody)
            {
                // Masks are set first, then the head, face and skin are reapplied from the stored
                // values; the head is reapplied only if a head sprite has been chosen.
                currentlyLoadedBody.SetBodyMasks(mask);

                // We update the positions of the elements according to the saved values
                if (currentHead) UpdateHead();
                if (currentExpressions != null) UpdateFace();
                UpdateSkin();
            }
            else
            {
                Debug.LogError("The instantiated body prefab doesn't have a Character Body component.", gameObject);
            }
        }

        private void ChangeCurrentExpression(CharacterExpression characterExpression)
        {
            currentExpression = characterExpression;
            UpdateFace();
        }

        public void ChangeBodyPart(ICharacterContent characterContent, BodyPart bodyPart, Color? color = null)
        {
            // The content object must be the data type that matches bodyPart; other BodyPart
            // values fall through without any change.
            switch (bodyPart)
            {
                case BodyPart.Head:
                    var headContentData = characterContent as CharacterHeadContentData;
                    ChangeHead(headContentData.sprite, headContentData.mask, headContentData.jointOffset, color);
                    break;
                case BodyPart.Face:
                    var faceContentData = characterContent as CharacterFaceContentData;
                    ChangeExpressions(faceContentData.facialExpressions);
                    break;
                case BodyPart.Torso:
                    var bodyContentData = characterContent as CharacterBodyContentData;
                    LoadNewBody(bodyContentData.rigPrefab, bodyContentData.mask);
                    break;
                case BodyPart.Expression:
                    var expressionContentData = characterContent as CharacterExpressionContentData;
                    ChangeCurrentExpression(expressionContentData.expression);
                    break;
            }
        }

        public void ChangeSkinColor(Color skinColor)
        {
            // Colors are matched with exact Color equality, so only the listed palette values
            // match; the primary list is checked first and wins if a color appears in both.
            bool shouldContrastBackgroundWithPrimaryColor = System.Array.Exists(colorsToContrastWithPrimaryColor, color => color.Equals(skinColor));

            bool shouldContrastBackgroundWithSecondaryColor = System.Array.Exists(colorsToContrastWithSecondaryColor, color => color.Equals(skinColor));

            if (shouldContrastBackgroundWithPrimaryColor)
                 characterBackground.color = contrastingColorPrimary;
            else if(shouldContrastBackgroundWithSecondaryColor)
                characterBackground.color = contrastingColorSecondary;
            else
               characterBackground.color = defaultBackgroundColor;

            // The background is set even when no body is loaded, while the skin color is stored
            // for the next body.
            currentSkinColor = skinColor;
            UpdateSkin();
        }

        public void ResizeCaptureRectTransforms()
        {
            // This needs a loaded body; the head rectangle is moved to the head joint's world
            // position before it is sized.
            fullCaptureRectTransform.sizeDelta = currentlyLoadedBody.GetFullBoundsSize();

            headCaptureRectTransform.position = currentlyLoadedBody.HeadJoint.position;
            headCaptureRectTransform.sizeDelta = currentlyLoadedBody.GetHeadBoundsSize();
        }
    }
}
