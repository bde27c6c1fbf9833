/*
 * Lets a user move, resize, flip and rotate a sprite-based stage object, measuring it by the
 * world-space box around all of its child SpriteRenderers. Awake caches the renderers, the first
 * sprite's pixels per unit, the starting width-to-height scale ratio and the sorting order, and
 * later geometry depends on that cache. The four bound helpers feed the corner getters, which feed
 * GetCenterWorldPos. That centre is the anchor for Flip, Rotate and the camera clamp in Move. A
 * static counter shared by every instance hands out ever-higher sorting orders.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace PrivaNia.ImmersiveStage
{
    [RequireComponent(typeof(SortingGroup))]
    public class SpriteTransformer : MonoBehaviour
    {
        /// <summary>
        /// Shared by all instances: each PutOnTop raises it by one, so the latest call gets the
        /// highest order, and nothing here lowers it.
        /// </summary>
        public static int topSortingOrder = 0;

        [SerializeField]
        private StageObjectType objectType = StageObjectType.Character;
        [SerializeField]
        private float minScaleX = 0.1f;
        [SerializeField]
        private float minScaleY = 0.1f;
        /// <summary>
        /// Upper limits for Resize; a value of 0 turns off the upper limit for that axis.
        /// </summary>
        [SerializeField]
        private float maxScaleX = 2.0f;
        [SerializeField]
        private float maxScaleY = 2.0f;

        private SpriteRenderer[] spriteRenderers = null;
   
        private CharacterBody characterBody = null;
        private SortingGroup sortingGroup = null;

        private float ppu;
        /// <summary>
        /// World-scale width over height at Awake; Resize forces every new scale back to this
        /// ratio.
        /// </summary>
        private float aspectRatio;
        private int originalSortingOrder;
        
        /// <summary>
        /// Resize works with positive sizes, so it uses this flag to put the minus sign back on x.
        /// </summary>
        private bool flipped;

        private void Awake()
        {

            spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
            characterBody = GetComponentInChildren<CharacterBody>(true);
            sortingGroup = GetComponent<SortingGroup>();

            // Only the first renderer's sprite is read, so every sprite is treated as having its
            // pixels per unit; with no renderers this throws.
            ppu = spriteRenderers[0].sprite.pixelsPerUnit;
            aspectRatio = transform.lossyScale.x / transform.lossyScale.y;
            originalSortingOrder = sortingGroup.sortingOrder;
            flipped = false;
        }

        private void Start()
        {
            // The first child is shifted by minus the collider offset and the offset is then
            // zeroed, so the collider sits on the pivot and the art stays lined up with it; a
            // BoxCollider2D and at least one child are needed.
            var collider = GetComponent<BoxCollider2D>();

            var child = transform.GetChild(0);

            child.localPosition = new Vector3(child.localPosition.x - collider.offset.x, child.localPosition.y - collider.offset.y, child.localPosition.z);

            collider.offset = Vector2.zero;

        }

        public void PutOnTop()
        {
            topSortingOrder += 1;
            sortingGroup.sortingOrder = topSortingOrder;
        }

        public void ResetSortingOrder()
        {
            // Restores the order read in Awake and leaves topSortingOrder as it is.
            sortingGroup.sortingOrder = originalSortingOrder;
        }


        /// <summary>
        /// frameWidth and frameHeight are the current box size in world units, and pix * lsx / ppu
        /// equals frameWidth again, so each formula reduces to lossy scale times the cursor's
        /// distance from the opposite box edge, divided by the frame size. Example: frame width 2,
        /// lossy x 1, centre x 0, TopRight cursor at x 2 gives left edge -1, distance 3, sx = 1.5.
        /// The object still scales about its pivot.
        /// </summary>
        public void Resize(Vector3 cursorWorldPos, SpriteControlPosition controlPosition, float frameWidth, float frameHeight)
        {                
            float x = cursorWorldPos.x;
            float cx = GetCenterWorldPos().x;
            float lsx = transform.lossyScale.x;
            float pix = (frameWidth * ppu) / lsx;
        
            float y = cursorWorldPos.y;
            float cy = GetCenterWorldPos().y;
            float lsy = transform.lossyScale.y;
            float piy = (frameHeight * ppu) / lsy;

            float sx;
            float sy;
            
            // Right handles measure x from the left edge and left handles measure from the right
            // edge; bottom handles negate y so that height is measured down from the top edge.
            if (controlPosition == SpriteControlPosition.TopRight)
            {
                sx = (ppu * (x - (cx - (pix * lsx) / 2 / ppu)) / pix);
                sy = (ppu * (y - (cy - (piy * lsy) / 2 / ppu)) / piy);
            }
            else if (controlPosition == SpriteControlPosition.BottomRight)
            {
                sx = (ppu * (x - (cx - (pix * lsx) / 2 / ppu)) / pix);
                sy = (ppu * (-y - (-cy - (piy * lsy) / 2 / ppu)) / piy);
            }
            else if (controlPosition == SpriteControlPosition.BottomLeft)
            {
                sx = (ppu * (-x - (-cx - (pix * lsx) / 2 / ppu)) / pix);
                sy = (ppu * (-y - (-cy - (piy * lsy) / 2 / ppu)) / piy);
            }
            else
            {
                // TopLeft and any other value land here: right edge minus x, and y minus the
                // bottom edge.
                sx = (ppu * (-x - (-cx - (pix * lsx) / 2 / ppu)) / pix);
                sy = (ppu * (y - (cy - (piy * lsy) / 2 / ppu)) / piy);
            }

            if (sx < minScaleX)
            {
                sx = minScaleX;
            }
        
            if (sy < minScaleY)
            {
                sy = minScaleY;
            }

            if (sx > maxScaleX && maxScaleX != 0)
            {
                sx = maxScaleX;
            }
        
            if (sy > maxScaleY && maxScaleY != 0)
            {
                sy = maxScaleY;
            }

            // Keeps the Awake ratio by growing the axis that falls short of it. With ratio 1, sx
            // 1.5 and sy 1.2, the ratio 1.25 is not below 1, so sy becomes 1.5.
            if ((sx / sy) < aspectRatio)
            {
                sx = aspectRatio * sy;
            }
            else
            {
                sy = sx / aspectRatio;
            }
            
            if (flipped) sx = -sx;
            
            transform.localScale = new Vector3(sx, sy, transform.localScale.z);
        }

        /// <summary>
        /// Negating the x scale mirrors the object about its pivot, so the box centre is read
        /// before and after and the difference is added back, which mirrors it about the centre
        /// instead.
        /// </summary>
        public void Flip()
        {
            flipped = !flipped;
            
            var currentCenter = GetCenterWorldPos();
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
            var offset = currentCenter - GetCenterWorldPos();
            transform.position += offset;
        }

        public void Rotate(float rotationValue)
        {
            transform.RotateAround(GetCenterWorldPos(), Vector3.forward, rotationValue);
        }

        public void ResetRotation()
        {
            // Only the rotation is cleared; the position shift left by earlier turns about the
            // centre remains.
            transform.rotation = Quaternion.identity;
        }

        public void Move(Vector3 worldPosition)
        {
            // z is kept. The bounding-box centre is then clamped inside the camera view.
            // pivotToCenter is the pivot-to-centre offset, so the pivot lands where the centre
            // meets the edge. Half width is orthographicSize * screen aspect, e.g. 5 * 1920 / 1080
            // ≈ 8.89.
            transform.position = new Vector3(worldPosition.x, worldPosition.y, transform.position.z);

            // Read after the new position is set; the clamps below only translate, so
            // pivotToCenter stays valid for all four checks.
            var center = GetCenterWorldPos();
            var pivotToCenter = center - transform.position;

            var orthoGraphicWidth = Camera.main.orthographicSize * Screen.width / Screen.height;
            var orthoGraphicHeight = Camera.main.orthographicSize;

            if (center.x < Camera.main.transform.position.x - orthoGraphicWidth)
            {
                transform.position = new Vector3(Camera.main.transform.position.x - orthoGraphicWidth - pivotToCenter.x, transform.position.y, transform.position.z);
            }

            if (center.x > Camera.main.transform.position.x + orthoGraphicWidth)
            {
                transform.position = new Vector3(Camera.main.transform.position.x + orthoGraphicWidth - pivotToCenter.x, transform.position.y, transform.position.z);
            }

            if (center.y < Camera.main.transform.position.y - orthoGraphicHeight)
            {
                transform.position = new Vector3(transform.position.x, Camera.main.transform.position.y - orthoGraphicHeight - pivotToCenter.y, transform.position.z);
            }

            if (center.y > Camera.main.transform.position.y + orthoGraphicHeight)
            {
                transform.position = new Vector3(transform.position.x, Camera.main.transform.position.y + orthoGraphicHeight - pivotToCenter.y, transform.position.z);
            }
        }
        
        /// <summary>
        /// pivot is a world point, startRotPos is a screen point and offset is the z angle at drag
        /// start. offset plus the signed cursor sweep is the target angle, and the current z is
        /// subtracted because RotateAround turns relatively. Example: offset 30, current 45 and
        /// sweep 20 turn by 5 and end at 50.
        /// </summary>
        public void ApplyRotation(Vector3 pivot, Vector3 startRotPos, float offset)
        {
            Debug.DrawLine(Camera.main.ScreenToWorldPoint(Input.mousePosition), transform.position, Color.red);
            Debug.DrawLine(Camera.main.ScreenToWorldPoint(startRotPos), transform.position, Color.green);

            var angle = Vector2.SignedAngle(Camera.main.ScreenToWorldPoint(startRotPos) - pivot, Camera.main.ScreenToWorldPoint(Input.mousePosition) - pivot);
            var finalAngle = offset + angle - transform.eulerAngles.z;                
            transform.RotateAround(pivot, Vector3.forward, finalAngle);
        }
        
        /// <summary>
        /// Corners of the axis-aligned world box around all renderers, not of the sprite, so on a
        /// rotated object they lie outside the art; z comes from the transform.
        /// </summary>
        public Vector3 GetTopRightVertexWorldPos()
        {
            return new Vector3(GetRightBound(), GetTopBound(), transform.position.z);
        }

        public Vector3 GetTopLeftVertexWorldPos()
        {
            return new Vector3(GetLeftBound(), GetTopBound(), transform.position.z);
        }

        public Vector3 GetBottomRightVertexWorldPos()
        {
            return new Vector3(GetRightBound(), GetBottomBound(), transform.position.z);
        }

        public Vector3 GetBottomLeftVertexWorldPos()
        {
            return new Vector3(GetLeftBound(), GetBottomBound(), transform.position.z);
        }

        public Vector3 GetCenterWorldPos()
        {
            return FindMiddlePoint(GetBottomLeftVertexWorldPos(), GetTopRightVertexWorldPos());
        }

        public Vector3 GetBoundingBoxExtents()
        {
            var ex = (GetRightBound() - GetLeftBound()) / 2;
            var ey = (GetTopBound() - GetBottomBound()) / 2;
            return new Vector3(ex, ey, 0);
        }

        // CharacterBody methods
        public Transform GetRightHandJoint()
        {
            // Each body getter reads the CharacterBody found in Awake and throws
            // NullReferenceException if no child had one.
            return characterBody.RightHandJoint;
        }

        public Transform GetRightHandTarget()
        {
            return characterBody.RightHandTarget;
        }

        public Transform GetLeftHandJoint()
        {
            return characterBody.LeftHandJoint;
        }

        public Transform GetLeftHandTarget()
        {
            return characterBody.LeftHandTarget;
        }

        public Transform GetRightFootJoint()
        {
            return characterBody.RightFootJoint;
        }

        public Transform GetRightFootTarget()
        {
            return characterBody.RightFootTarget;
        }

        public Transform GetLeftFootJoint()
        {
            return characterBody.LeftFootJoint;
        }

        public Transform GetLeftFootTarget()
        {
            return characterBody.LeftFootTarget;
        }

        public StageObjectType GetObjectType()
        {
            return objectType;
        }

        private Vector3 FindMiddlePoint(Vector3 from, Vector3 to)
        {
            return ((to - from) / 2) + from;
        }

        /// <summary>
        /// Each bound helper starts from renderer 0 and scans every cached renderer, including ones
        /// that were inactive at Awake, keeping the outermost edge.
        /// </summary>
        private float GetRightBound()
        {
            var rx = spriteRenderers[0].bounds.max.x;
			for (var i = 1; i < spriteRenderers.Length; i++)
			{
				if (spriteRenderers[i].bounds.max.x > rx) rx = spriteRenderers[i].bounds.max.x;
			}
            return rx;
        }

        private float GetTopBound()
        {
            var topY = spriteRenderers[0].bounds.max.y;
			for (var i = 1; i < spriteRenderers.Length; i++)
			{
				if (spriteRenderers[i].bounds.max.y > topY) topY = spriteRenderers[i].bounds.max.y;
			}
			return topY;
        }

        private float GetLeftBound()
        {
			var leftX = spriteRenderers[0].bounds.min.x;
			for (var i = 1; i < spriteRenderers.Length; i++)
			{
				if (spriteRenderers[i].bounds.min.x < leftX) leftX = spriteRenderers[i].bounds.min.x;
			}
			return leftX;
        }

        private float GetBottomBound()
        {
			var bottomY = spriteRenderers[0].bounds.min.y;
			for (var i = 1; i < spriteRenderers.Length; i++)
			{
				if (spriteRenderers[i].bounds.min.y < bottomY) bottomY = spriteRenderers[i].bounds.min.y;
			}
			return bottomY;
        }

        /// <summary>
        /// direction is a copy, so the caller's vector is unchanged; a near-zero direction
        /// normalizes to zero and origin is returned.
        /// </summary>
        private Vector3 DisplaceVector(Vector3 origin, Vector3 direction, float distance)
        {
            direction.Normalize();
            return (direction * distance) + origin;
        }
        
        public Vector3 GetLocalPosition()
        {
            return transform.localPosition;
        }

        public float GetLocalRotation()
        {
            // Euler z runs from 0 to 360, so a small clockwise turn reads near 360 rather than as
            // a negative number.
            return transform.localRotation.eulerAngles.z;
        }

        public float GetScaleFactor()
        {
            // y is used because Flip never negates it.
            return transform.localScale.y;
        }

        public bool IsFlipped()
        {
            return flipped;
        }
    }
}
