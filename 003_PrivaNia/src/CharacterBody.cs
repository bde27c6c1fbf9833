/*
 * Holds the sprite renderers, joint transforms and color replacers of one character rig, exposes
 * them as properties for other code to wire up, and applies appearance changes across them. Head
 * and skin changes are pushed into the ReplaceSpriteColors components, which tint their own
 * material copies. Each new head also moves the face's JointFollower offset. The two bounds
 * methods turn world-space sprite bounds into a rectangle through the parent Canvas and the main
 * camera, so they need a Canvas above this object.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PrivaNia
{
    public class CharacterBody : MonoBehaviour
    {
        [Header("Renderers")]
        [SerializeField] private SpriteRenderer face = null;
        [SerializeField] private SpriteRenderer head = null;
        [SerializeField] private List<SpriteRenderer> torsoParts = new List<SpriteRenderer>();
        [SerializeField] private List<SpriteRenderer> arms = new List<SpriteRenderer>();
        [SerializeField] private List<SpriteRenderer> legs = new List<SpriteRenderer>();

        [Header("Character Joints")]
        [SerializeField] private Transform headJoint = null;
        [SerializeField] private Transform rightHandJoint = null;
        [SerializeField] private Transform rightHandTarget = null;
        [SerializeField] private Transform leftHandJoint = null;
        [SerializeField] private Transform leftHandTarget = null;
        [SerializeField] private Transform rightFootJoint = null;
        [SerializeField] private Transform rightFootTarget = null;
        [SerializeField] private Transform leftFootJoint = null;
        [SerializeField] private Transform leftFootTarget = null;

        [Header("Other References")]
        [SerializeField] private JointFollower headFollowerForFace = null;
        [SerializeField] private ReplaceSpriteColors headColorReplacer = null;
        [SerializeField] private List<ReplaceSpriteColors> bodyPartsColorReplacers = new List<ReplaceSpriteColors>();

        public SpriteRenderer Head { get { return head; } set { head = value; } }
        public SpriteRenderer Face { get { return face; } set { face = value; } }
        public List<SpriteRenderer> TorsoParts { get { return torsoParts; } }
        public List<SpriteRenderer> Arms { get { return arms; } }
        public List<SpriteRenderer> Legs { get { return legs; } }

        public Transform HeadJoint { get { return headJoint; } set { headJoint = value; } }
        public Transform RightHandJoint { get { return rightHandJoint; } set { rightHandJoint = value; } }
        public Transform RightHandTarget { get { return rightHandTarget; } set { rightHandTarget = value; } }
        public Transform LeftHandJoint { get { return leftHandJoint; } set { leftHandJoint = value; } }
        public Transform LeftHandTarget { get { return leftHandTarget; } set { leftHandTarget = value; } }
        public Transform RightFootJoint { get { return rightFootJoint; } set { rightFootJoint = value; } }
        public Transform RightFootTarget { get { return rightFootTarget; } set { rightFootTarget = value; } }
        public Transform LeftFootJoint { get { return leftFootJoint; } set { leftFootJoint = value; } }
        public Transform LeftFootTarget { get { return leftFootTarget; } set { leftFootTarget = value; } }

        public JointFollower HeadFollowerForFace { get { return headFollowerForFace; } set { headFollowerForFace = value; } }
        public ReplaceSpriteColors HeadColorReplacer { get { return headColorReplacer; } set { headColorReplacer = value; } }
        public List<ReplaceSpriteColors> BodyPartsColorReplacers { get { return bodyPartsColorReplacers; } }

        /// <summary>
        /// The same mask sprite goes to every body-part replacer. List entries that are empty or
        /// destroyed fail Unity's object truthiness check and are skipped.
        /// </summary>
        public void SetBodyMasks(Sprite mask)
        {
            for (int i = 0; i < bodyPartsColorReplacers.Count; i++)
            {
                if (bodyPartsColorReplacers[i])
                    bodyPartsColorReplacers[i].SetMask(mask);
            }
        }

        public void ChangeFace(Sprite faceSprite)
        {
            if (face)
                face.sprite = faceSprite;
        }

        /// <summary>
        /// The face and replacer references are checked for null, but head is used without a check,
        /// so it must be assigned. offsetForFace becomes the face follower's offset, and the
        /// follower applies it to reposition the face on the new head each LateUpdate.
        /// </summary>
        public void ChangeHead(Sprite headSprite, Sprite headMask, Color skinColor, Color hairColor, Vector2 offsetForFace)
        {
            head.sprite = headSprite;

            if (headFollowerForFace)
                headFollowerForFace.Offset = offsetForFace;

            if (headColorReplacer)
            {
                headColorReplacer.SetMask(headMask);
                headColorReplacer.ReplaceColors(skinColor, hairColor);
            }
        }

        /// <summary>
        /// Passing null for hair leaves each material's current hair tint as it is, so only the
        /// skin changes across the head and body.
        /// </summary>
        public void ChangeSkinColor(Color skinColor)
        {
            if (headColorReplacer)
                headColorReplacer.ReplaceColors(skinColor, null);

            for (int i = 0; i < bodyPartsColorReplacers.Count; i++)
            {
                if (bodyPartsColorReplacers[i])
                    bodyPartsColorReplacers[i].ReplaceColors(skinColor, null);
            }
        }

        /// <summary>
        /// Builds one world-space box that encloses every child SpriteRenderer, then converts its
        /// corners to canvas space. GetComponentsInChildren skips inactive objects by default. For
        /// bounds x in [-1, 0.5] and [0, 2], minX = -1 and maxX = 2, giving a box 3 world units
        /// wide before conversion.
        /// </summary>
        public Vector2 GetFullBoundsSize()
        {
            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
            RectTransform canvasRectTransform = GetComponentInParent<Canvas>().transform as RectTransform;

            Rect rect;
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i].bounds.min.x < minX)
                    minX = renderers[i].bounds.min.x;

                if (renderers[i].bounds.min.y < minY)
                    minY = renderers[i].bounds.min.y;

                if (renderers[i].bounds.max.x > maxX)
                    maxX = renderers[i].bounds.max.x;

                if (renderers[i].bounds.max.y > maxY)
                    maxY = renderers[i].bounds.max.y;
            }

            // The corners are listed bottom-left, top-left, top-right, bottom-right, the same
            // order RectTransform.GetWorldCorners uses, with z flattened to 0.
            Vector3[] worldCorners = new Vector3[4] { new Vector3(minX, minY, 0), new Vector3(minX, maxY, 0), new Vector3(maxX, maxY, 0), new Vector3(maxX, minY, 0) };
            rect = CustomRectTransformUtility.GetScreenSpaceCameraRect(worldCorners, canvasRectTransform, Camera.main);

            return rect.size;
        }

        /// <summary>
        /// Uses the same conversion as GetFullBoundsSize but only the head renderer, so the face
        /// and other parts don't widen the result.
        /// </summary>
        public Vector2 GetHeadBoundsSize()
        {
            RectTransform canvasRectTransform = GetComponentInParent<Canvas>().transform as RectTransform;

            Rect rect;
            Vector3[] worldCorners = new Vector3[4] 
            {
                new Vector3(head.bounds.min.x, head.bounds.min.y, 0),
                new Vector3(head.bounds.min.x, head.bounds.max.y, 0),
                new Vector3(head.bounds.max.x, head.bounds.max.y, 0),
                new Vector3(head.bounds.max.x, head.bounds.min.y, 0) 
            };
            rect = CustomRectTransformUtility.GetScreenSpaceCameraRect(worldCorners, canvasRectTransform, Camera.main);

            return rect.size;
        }
    }
}
