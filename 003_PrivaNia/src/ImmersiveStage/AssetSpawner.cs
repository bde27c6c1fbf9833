/*
 * Builds on-stage instances of characters and stage elements from their data and keeps a registry
 * pairing each data entry with its instance. It also copies the instances' edited position,
 * rotation, scale, flip, visibility and limb targets back into that data. Characters whose body
 * type is not Abstract get a rig dressed with head, face, body masks and skin colour. Abstract
 * characters and stage elements get a single sprite on the object prefab. Each spawn first dresses
 * the instance and sizes its collider, then applies saved transforms or defaults.
 * SaveStageAssetsTransformations is the reverse path for one stage index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    public class AssetSpawner : MonoBehaviour
    {
        [Header("Prefabs")]
        [SerializeField] private GameObject characterPrefab = null;
        [SerializeField] private GameObject objectPrefab = null;


        [Header("Containers & Spawn Points")]
        [SerializeField] private Transform charactersContainer = null;
        [SerializeField] private Transform objectsContainer = null;

        /// <summary>
        /// One spawn point per character slot. ApplyBasicCharacterTransformations indexes it by
        /// CharacterData.slotIndex, and the SpawnCharacter overload without a stage index parents
        /// to the first point that has no children.
        /// </summary>
        [SerializeField] private Transform[] characterSpawnPoints = new Transform[StoryData.CharacterSlotsCount];


        [Header("Settings")]
        [SerializeField, Range(0.25f, 1f)] private float initialCharacterScaleFactor = 0.5f;

        /// <summary>
        /// Cap on spawnedObjects, checked by SpawnObject. Characters are capped separately by
        /// StoryData.CharacterSlotsCount.
        /// </summary>
        [SerializeField, Range(0f, 100f)] private int maxSpawnedObjects = 50;


        /// <summary>
        /// Registry of spawned assets. The save, remove, visibility, expression and lookup methods
        /// find instances only through these lists, so an instance created another way is out of
        /// their reach.
        /// </summary>
        private List<AssetTransformerPair<CharacterData>> spawnedCharacters = new List<AssetTransformerPair<CharacterData>>();
        private List<AssetTransformerPair<StageElement>> spawnedObjects = new List<AssetTransformerPair<StageElement>>();


        /// <summary>
        /// Instantiates the prefab under container and reads SpriteTransformer and BoxCollider2D
        /// from the new root. Dressing runs before the transforms are applied, so the world-space
        /// bounds used for the humanoid collider are measured before the saved rotation and scale
        /// would enlarge or shrink them.
        /// </summary>
        private SpriteTransformer SpawnAsset<T>(GameObject assetPrefab, Transform container, T assetData, int stageIndex = 0) where T : class
        {
            SpriteTransformer spawnedAsset = null;

            GameObject instantiatedAsset = Instantiate(assetPrefab, container);

            spawnedAsset = instantiatedAsset.GetComponent<SpriteTransformer>();

            BoxCollider2D collider = instantiatedAsset.GetComponent<BoxCollider2D>();

            CharacterData characterData = assetData as CharacterData;
            StageElement stageElement = assetData as StageElement;

            // Abstract characters count as characters for the transform step but are dressed like
            // objects, which is why two separate flags are needed.
            bool isCharacter = characterData != null;

            bool isHumanoidCharacter = isCharacter && characterData.bodyType != BodyType.Abstract;

            if (isHumanoidCharacter)
                SetUpHumanoidCharacter(instantiatedAsset, characterData, spawnedAsset, collider, stageIndex);
            else
                SetUpObject(instantiatedAsset, assetData, collider);

            if (isCharacter)
                ApplyBasicCharacterTransformations(characterData, spawnedAsset, stageIndex);
            else
                ApplyBasicObjectTransformations(stageElement, spawnedAsset);

            return spawnedAsset;
        }

        /// <summary>
        /// Returns a world-space axis-aligned box around the four corner vertices reported by the
        /// SpriteTransformer; it is only used to size the humanoid collider.
        /// </summary>
        private Bounds GetCharacterBounds(SpriteTransformer spriteTransformer)
        {
            Bounds bounds = new Bounds();

            Vector3 topLeftPos = spriteTransformer.GetTopLeftVertexWorldPos();
            Vector3 bottomLeftPos = spriteTransformer.GetBottomLeftVertexWorldPos();
            Vector3 topRightPos = spriteTransformer.GetTopRightVertexWorldPos();
            Vector3 bottomRightPos = spriteTransformer.GetBottomRightVertexWorldPos();

            bounds.Encapsulate(topLeftPos);
            bounds.Encapsulate(bottomLeftPos);
            bounds.Encapsulate(topRightPos);
            bounds.Encapsulate(bottomRightPos);

            return bounds;
        }

        private void SetUpHumanoidCharacter(GameObject asset, CharacterData characterData, SpriteTransformer spriteTransformer, BoxCollider2D collider, int stageIndex)
        {
            // The rig prefab comes from the body content and is parented to the new asset, so it
            // moves, flips and is destroyed together with it.
            GameObject bodyRigInstance = Instantiate(characterData.body.content.rigPrefab, asset.transform);

            CharacterBody characterBody = bodyRigInstance.GetComponent<CharacterBody>();

            CharacterHeadContentData headContentData = characterData.head.content;
            CharacterFaceContentData faceContentData = characterData.face.content;
            CharacterBodyContentData bodyContentData = characterData.body.content;
            CharacterExpressionContentData expressionContentData = characterData.expression.content;

            characterBody.SetBodyMasks(bodyContentData.mask);
            characterBody.ChangeHead(headContentData.sprite, headContentData.mask, characterData.skinColor, characterData.hairColor, headContentData.jointOffset);
            // The stage's expression enum value is used directly as an index into
            // facialExpressions, so that array must follow the enum's order: an expression with
            // value 2 picks the third face.
            characterBody.ChangeFace(faceContentData.facialExpressions[(int)characterData.Expressions[stageIndex]]);
            characterBody.ChangeSkinColor(characterData.skinColor);

            // Activated after the rig is dressed and before its bounds are read.
            asset.SetActive(true);

            Bounds bounds = GetCharacterBounds(spriteTransformer);

            // Centred horizontally and raised by half the measured height, so the box's bottom
            // edge sits at the asset's origin; a rig 4 units tall gets an offset of 2.
            collider.offset = new Vector2(0f, bounds.extents.y);
            collider.size = bounds.size;

            // Limb targets are restored after the collider has been sized from the rig as spawned.
            ApplyHumanoidTransformations(characterData, spriteTransformer, stageIndex);
        }

        /// <summary>
        /// Used for stage elements and Abstract characters, both of which show one full sprite
        /// instead of a rig.
        /// </summary>
        private void SetUpObject(GameObject asset, object assetData, BoxCollider2D collider)
        {
            // Passing true includes inactive children, since the asset may still be inactive when
            // this lookup runs.
            SpriteRenderer spriteRenderer = asset.GetComponentInChildren<SpriteRenderer>(true);

            asset.SetActive(true);
            // Abstract characters show their fullBodySprite; any other data is treated as a
            // StageElement and shows its content's fullSprite.
            spriteRenderer.sprite = assetData is CharacterData ? (assetData as CharacterData).fullBodySprite : (assetData as StageElement).contentObject.content.fullSprite;
            // The collider is sized from the new sprite, so clicks land on the art that shows.
            collider.size = spriteRenderer.bounds.size;
        }

        /// <summary>
        /// Stores the instance's current local transform into the per-stage arrays at stageIndex,
        /// so each stage keeps its own pose. Hidden is saved as the inverse of activeSelf, the same
        /// flag SetCharacterVisible and ApplyBasicCharacterTransformations toggle.
        /// </summary>
        private void SaveBasicCharacterTransformations(CharacterData characterData, SpriteTransformer spriteTransformer, int stageIndex)
        {
            characterData.Positions[stageIndex] = spriteTransformer.GetLocalPosition();
            characterData.Rotations[stageIndex] = spriteTransformer.GetLocalRotation();
            characterData.ScaleFactors[stageIndex] = spriteTransformer.GetScaleFactor();
            characterData.Flipped[stageIndex] = spriteTransformer.IsFlipped();
            characterData.IsHidden[stageIndex] = !spriteTransformer.gameObject.activeSelf;
        }

        /// <summary>
        /// Stage elements hold one transform rather than one per stage, so saving from any stage
        /// overwrites the same values.
        /// </summary>
        private void SaveBasicObjectTransformations(StageElement stageElement, SpriteTransformer spriteTransformer)
        {
            stageElement.Position = spriteTransformer.GetLocalPosition();
            stageElement.Rotation = spriteTransformer.GetLocalRotation();
            stageElement.ScaleFactor = spriteTransformer.GetScaleFactor();
            stageElement.Flipped = spriteTransformer.IsFlipped();
        }

        /// <summary>
        /// Saves each limb target's local position and only its z rotation, the one angle
        /// ApplyHumanoidTransformations rebuilds with Quaternion.Euler(0, 0, z).
        /// </summary>
        private void SaveHumanoidTransformations(CharacterData characterData, SpriteTransformer spriteTransformer, int stageIndex)
        {
            Transform leftHand = spriteTransformer.GetLeftHandTarget();
            Transform rightHand = spriteTransformer.GetRightHandTarget();
            Transform leftFoot = spriteTransformer.GetLeftFootTarget();
            Transform rightFoot = spriteTransformer.GetRightFootTarget();

            characterData.LeftHandTargetPositions[stageIndex] = leftHand.localPosition;
            characterData.RightHandTargetPositions[stageIndex] = rightHand.localPosition;
            characterData.LeftFootTargetPositions[stageIndex] = leftFoot.localPosition;
            characterData.RightFootTargetPositions[stageIndex] = rightFoot.localPosition;

            // eulerAngles.z is reported from 0 to 360, so a target turned by -30 degrees is stored
            // as 330, which Euler(0, 0, 330) restores to the same rotation.
            characterData.LeftHandTargetRotations[stageIndex] = leftHand.localRotation.eulerAngles.z;
            characterData.RightHandTargetRotations[stageIndex] = rightHand.localRotation.eulerAngles.z;
            characterData.LeftFootTargetRotations[stageIndex] = leftFoot.localRotation.eulerAngles.z;
            characterData.RightFootTargetRotations[stageIndex] = rightFoot.localRotation.eulerAngles.z;
        }

        /// <summary>
        /// Each missing stage value falls back on its own: position to the slot's spawn point,
        /// rotation to identity, scale to initialCharacterScaleFactor. A character with a saved
        /// position but no saved scale keeps its position and gets scale 0.5 by default.
        /// </summary>
        private void ApplyBasicCharacterTransformations(CharacterData characterData, SpriteTransformer spriteTransformer, int stageIndex)
        {
            Transform characterSpawnPoint = characterSpawnPoints[characterData.slotIndex];

            Vector3 position = characterData.Positions[stageIndex].HasValue ? characterData.Positions[stageIndex].Value : characterSpawnPoint.localPosition;
            Quaternion rotation = characterData.Rotations[stageIndex].HasValue ? Quaternion.Euler(0f, 0f, characterData.Rotations[stageIndex].Value) : Quaternion.identity;
            Vector3 scale = characterData.ScaleFactors[stageIndex].HasValue ? Vector3.one * characterData.ScaleFactors[stageIndex].Value : Vector3.one * initialCharacterScaleFactor;

            spriteTransformer.transform.localPosition = position;
            spriteTransformer.transform.localRotation = rotation;
            spriteTransformer.transform.localScale = scale;

            // Flip is called only for flipped stages; other stages keep the orientation the prefab
            // spawned with.
            if (characterData.Flipped[stageIndex])
            {
                spriteTransformer.Flip();
            }

            // Hiding comes last, so the transform is still written and shows correctly when the
            // object is made visible again.
            if (characterData.IsHidden[stageIndex])
            {
                spriteTransformer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same pattern as the character version without a stage index; a missing position keeps
        /// wherever Instantiate placed the object in its container.
        /// </summary>
        private void ApplyBasicObjectTransformations(StageElement stageElement, SpriteTransformer spriteTransformer)
        {
            Vector3 position = stageElement.Position.HasValue ? stageElement.Position.Value : spriteTransformer.GetLocalPosition();
            Quaternion rotation = stageElement.Rotation.HasValue ? Quaternion.Euler(0f, 0f, stageElement.Rotation.Value) : Quaternion.identity;
            Vector3 scale = stageElement.ScaleFactor.HasValue ? Vector3.one * stageElement.ScaleFactor.Value : Vector3.one * initialCharacterScaleFactor;

            spriteTransformer.transform.localPosition = position;
            spriteTransformer.transform.localRotation = rotation;
            spriteTransformer.transform.localScale = scale;

            if (stageElement.Flipped)
            {
                spriteTransformer.Flip();
            }
        }

        /// <summary>
        /// Each of the eight target values is applied only if present, so hands or feet without
        /// saved data keep the pose built into the rig prefab.
        /// </summary>
        private void ApplyHumanoidTransformations(CharacterData characterData, SpriteTransformer spriteTransformer, int stageIndex)
        {
            Transform leftHand = spriteTransformer.GetLeftHandTarget();
            Transform rightHand = spriteTransformer.GetRightHandTarget();
            Transform leftFoot = spriteTransformer.GetLeftFootTarget();
            Transform rightFoot = spriteTransformer.GetRightFootTarget();

            if (characterData.LeftHandTargetPositions[stageIndex].HasValue) leftHand.localPosition = characterData.LeftHandTargetPositions[stageIndex].Value;
            if (characterData.RightHandTargetPositions[stageIndex].HasValue) rightHand.localPosition = characterData.RightHandTargetPositions[stageIndex].Value;
            if (characterData.LeftFootTargetPositions[stageIndex].HasValue) leftFoot.localPosition = characterData.LeftFootTargetPositions[stageIndex].Value;
            if (characterData.RightFootTargetPositions[stageIndex].HasValue) rightFoot.localPosition = characterData.RightFootTargetPositions[stageIndex].Value;

            if (characterData.LeftHandTargetRotations[stageIndex].HasValue) leftHand.localRotation = Quaternion.Euler(0f, 0f, characterData.LeftHandTargetRotations[stageIndex].Value);
            if (characterData.RightHandTargetRotations[stageIndex].HasValue) rightHand.localRotation = Quaternion.Euler(0f, 0f, characterData.RightHandTargetRotations[stageIndex].Value);
            if (characterData.LeftFootTargetRotations[stageIndex].HasValue) leftFoot.localRotation = Quaternion.Euler(0f, 0f, characterData.LeftFootTargetRotations[stageIndex].Value);
            if (characterData.RightFootTargetRotations[stageIndex].HasValue) rightFoot.localRotation = Quaternion.Euler(0f, 0f, characterData.RightFootTargetRotations[stageIndex].Value);
        }

        /// <summary>
        /// Matches by Equals on the data, unlike the slot-based lookups further down. When nothing
        /// matches, List.Find returns a default pair whose assetData is null, so the second check
        /// leaves list and scene unchanged; otherwise the pair leaves the registry and its
        /// GameObject is destroyed.
        /// </summary>
        private void RemoveStageAsset<T>(T assetData, List<AssetTransformerPair<T>> targetList) where T : class
        {
            AssetTransformerPair<T>? pair = targetList.Find(pair => pair.assetData.Equals(assetData));

            if (pair != null && pair.Value.assetData != null)
            {
                targetList.Remove(pair.Value);
                Destroy(pair.Value.spriteTransformer.gameObject);
            }
        }

        /// <summary>
        /// Spawns under the shared characters container and places the character from its data for
        /// stageIndex, falling back to its slot's spawn point. At the CharacterSlotsCount limit it
        /// only logs a warning.
        /// </summary>
        public void SpawnCharacter(CharacterData characterData, int stageIndex)
        {
            if (spawnedCharacters.Count >= StoryData.CharacterSlotsCount)
            {
                Debug.LogWarning("The spawn limit for the characters has been reached.", gameObject);
                return;
            }

            // Abstract characters use the object prefab, which SpawnAsset then fills with a single
            // sprite.
            GameObject assetPrefab = characterData.bodyType != BodyType.Abstract ? characterPrefab : objectPrefab;

            SpriteTransformer spawnedAsset = SpawnAsset(assetPrefab, charactersContainer, characterData, stageIndex);


            spawnedCharacters.Add(new AssetTransformerPair<CharacterData>() { assetData = characterData, spriteTransformer = spawnedAsset });
        }

        /// <summary>
        /// Overload that parents the new character to the first spawn point with no children and
        /// reads saved values at stage index 0. Returns the instance, or null when the slot limit
        /// is reached.
        /// </summary>
        public GameObject SpawnCharacter(CharacterData characterData)
        {
            if (spawnedCharacters.Count >= StoryData.CharacterSlotsCount)
            {
                Debug.LogWarning("The spawn limit for the characters has been reached.", gameObject);
                return null;
            }

            // Determine the slot to spawn the character in.
            Transform characterSpawnPoint = System.Array.Find(characterSpawnPoints, slot => slot.childCount == 0);

            GameObject assetPrefab = characterData.bodyType != BodyType.Abstract ? characterPrefab : objectPrefab;

            SpriteTransformer spawnedAsset = SpawnAsset(assetPrefab, characterSpawnPoint, characterData);

            AssetTransformerPair<CharacterData> pair = new AssetTransformerPair<CharacterData>()
            {
                assetData = characterData,
                spriteTransformer = spawnedAsset,
            };

            spawnedCharacters.Add(pair);

            return pair.spriteTransformer.gameObject;
        }

        /// <summary>
        /// Spawns a stage element into the objects container and registers it, or logs and returns
        /// once maxSpawnedObjects is reached.
        /// </summary>
        public void SpawnObject(StageElement stageElement)
        {
            if (spawnedObjects.Count >= maxSpawnedObjects)
            {
                Debug.LogWarning("The spawn limit for the objects has been reached.", gameObject);
                return;
            }

            SpriteTransformer spawnedAsset = SpawnAsset(objectPrefab, objectsContainer, stageElement);

            spawnedObjects.Add(new AssetTransformerPair<StageElement>() { assetData = stageElement, spriteTransformer = spawnedAsset });
        }

        /// <summary>
        /// Writes the current scene state of every registered asset back into its data: characters
        /// into the entries for stageIndex, plus limb targets for non-Abstract ones, and stage
        /// elements into their single transform. Edits made in the scene reach the data only
        /// through this call.
        /// </summary>
        public void SaveStageAssetsTransformations(int stageIndex)
        {
            // Handle character transformations
            for (int i = 0; i < spawnedCharacters.Count; i++)
            {
                CharacterData characterData = spawnedCharacters[i].assetData;
                SpriteTransformer spriteTransformer = spawnedCharacters[i].spriteTransformer;

                SaveBasicCharacterTransformations(characterData, spriteTransformer, stageIndex);

                if (characterData.bodyType != BodyType.Abstract) SaveHumanoidTransformations(characterData, spriteTransformer, stageIndex);
            }

            // Handle object transformations
            for (int i = 0; i < spawnedObjects.Count; i++)
            {
                StageElement stageElement = spawnedObjects[i].assetData;
                SpriteTransformer spriteTransformer = spawnedObjects[i].spriteTransformer;

                SaveBasicObjectTransformations(stageElement, spriteTransformer);
            }
        }

        public void RemoveStageCharacter(CharacterData characterData)
        {
            RemoveStageAsset(characterData, spawnedCharacters);
        }

        public void RemoveStageObject(StageElement stageElement)
        {
            RemoveStageAsset(stageElement, spawnedObjects);
        }

        /// <summary>
        /// Finds the character by slotIndex rather than by reference. If no slot matches, Find
        /// yields a default pair whose null spriteTransformer makes the call do nothing.
        /// </summary>
        public void SetCharacterVisible(CharacterData characterData, bool isVisible)
        {
            AssetTransformerPair<CharacterData> pair = spawnedCharacters.Find(pair => pair.assetData.slotIndex == characterData.slotIndex);

            if (pair.spriteTransformer)
                pair.spriteTransformer.gameObject.SetActive(isVisible);
        }

        /// <summary>
        /// Face sprites come from the passed characterData's face content, indexed by the
        /// expression's enum value; the null-conditional call skips instances without a
        /// CharacterBody.
        /// </summary>
        public void SetCharacterExpression(CharacterData characterData, CharacterExpression characterExpression)
        {
            AssetTransformerPair<CharacterData> pair = spawnedCharacters.Find(pair => pair.assetData.slotIndex == characterData.slotIndex);

            if (pair.spriteTransformer)
            {
                CharacterBody characterBody = pair.spriteTransformer.GetComponentInChildren<CharacterBody>(true);

                CharacterFaceContentData faceContentData = characterData.face.content;

                characterBody?.ChangeFace(faceContentData.facialExpressions[(int)characterExpression]);
            }
        }

        /// <summary>
        /// Returns the instance occupying the same slot as characterData, or null when no spawned
        /// character uses that slot.
        /// </summary>
        public SpriteTransformer GetSpriteTransformer(CharacterData characterData)
        {
            SpriteTransformer st = null;

            AssetTransformerPair<CharacterData> pair = spawnedCharacters.Find(pair => pair.assetData.slotIndex == characterData.slotIndex);

            if (pair.spriteTransformer)    st = pair.spriteTransformer;

            return st;
        }

        public float GetInitialCharacterScaleFactor() => initialCharacterScaleFactor;

        /// <summary>
        /// Links a data entry to its spawned instance's SpriteTransformer. Because it is a struct,
        /// a failed List.Find returns a default value with both fields null rather than null
        /// itself.
        /// </summary>
        private struct AssetTransformerPair<T> where T : class
        {
            public T assetData;
            public SpriteTransformer spriteTransformer;
        }
    }
}
