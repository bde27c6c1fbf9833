/*
 * Serializable description of one story character: appearance parts loaded through
 * AddressableContent, colours, an attached object, sheet text and, for each story stage, pose and
 * limb-target values. Each per-stage array is sized StoryData.StagesCount and indexed by stage,
 * and its nullable entries stay null until a value is stored; ResetTransformationsForStage returns
 * one stage to that state. Clone copies the object shallowly but rebuilds the sheet. The two
 * encode methods turn the thumbnail or full-body sprite into PNG bytes, with a file name built
 * from the story id and slotIndex.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PrivaNia
{
    [Serializable]
    public class CharacterData : ICloneable, IMenuItemData
    {
        /// <summary>
        /// ResetTransformationsForStage does not clear Expressions, so a stage keeps its expression
        /// when its transform is reset.
        /// </summary>
        public CharacterExpression[] Expressions { get; set; } = new CharacterExpression[StoryData.StagesCount];
        public Vector3?[] Positions { get; set; } = new Vector3?[StoryData.StagesCount];
        public float?[] ScaleFactors { get; set; } = new float?[StoryData.StagesCount];
        public float?[] Rotations { get; set; } = new float?[StoryData.StagesCount];
        public bool[] Flipped { get; set; } = new bool[StoryData.StagesCount];
        public bool[] IsHidden { get; set; } = new bool[StoryData.StagesCount];
        public Vector3?[] LeftHandTargetPositions { get; set; } = new Vector3?[StoryData.StagesCount];
        public Vector3?[] RightHandTargetPositions { get; set; } = new Vector3?[StoryData.StagesCount];
        public Vector3?[] LeftFootTargetPositions { get; set; } = new Vector3?[StoryData.StagesCount];
        public Vector3?[] RightFootTargetPositions { get; set; } = new Vector3?[StoryData.StagesCount];
        public float?[] LeftHandTargetRotations { get; set; } = new float?[StoryData.StagesCount];
        public float?[] RightHandTargetRotations { get; set; } = new float?[StoryData.StagesCount];
        public float?[] LeftFootTargetRotations { get; set; } = new float?[StoryData.StagesCount];
        public float?[] RightFootTargetRotations { get; set; } = new float?[StoryData.StagesCount];

        public Sprite fullBodySprite;
        public Sprite thumbnailSprite;
        public CharacterSheetData sheetData = new CharacterSheetData();

        public BodyType bodyType;
        public AddressableContent<CharacterHeadContentData, CharacterHeadItemData> head;
        public AddressableContent<CharacterFaceContentData, CharacterFaceItemData> face;
        public AddressableContent<CharacterBodyContentData, CharacterBodyItemData> body;
        public AddressableContent<CharacterExpressionContentData, CharacterExpressionItemData> expression;

        public Color skinColor;
        public Color hairColor;

        public int objectId = -1;
        public AssetReference objectItemReference;
        public AssetReference objectReference;

        /// <summary>
        /// slotIndex becomes the last part of exported image file names.
        /// </summary>
        public int slotIndex;
        public int stageIndexOfAddition;
        public bool wasAddedThroughStoryChanges;

        /// <summary>
        /// Encodes the sprite's whole texture as PNG, not just the sprite's rect. A missing or
        /// destroyed sprite fails Unity's bool check and gives null data and a null file name.
        /// Example: imageTypeName "thumbnail", storyId 7 and slotIndex 2 give
        /// "character_thumbnail_7_2.png".
        /// </summary>
        private byte[] GetEncodedImage(Sprite sprite, string imageTypeName, int storyId, out string fileName)
        {
            byte[] data;
            if (sprite)
            {
                data = sprite.texture.EncodeToPNG();
                fileName = string.Format("{0}_{1}_{2}.png", "character_" + imageTypeName, storyId.ToString(), slotIndex.ToString());
            }
            else
            {
                data = null;
                fileName = null;
            }
            return data;
        }

        public Sprite GetItemSprite() => fullBodySprite;

        public string GetItemText() => sheetData.name;

        public bool IsNew() => false;

        /// <summary>
        /// MemberwiseClone copies references, so the clone shares every per-stage array, sprite,
        /// AddressableContent and AssetReference with the original. Only sheetData gets a fresh
        /// CharacterSheetData with the five strings copied, so editing the clone's sheet leaves the
        /// original's sheet untouched.
        /// </summary>
        public object Clone()
        {
            CharacterData clone = base.MemberwiseClone() as CharacterData;
            clone.sheetData = new CharacterSheetData()
            {
                name = sheetData.name,
                age = sheetData.age,
                likesDescription = sheetData.likesDescription,
                dislikesDescription = sheetData.dislikesDescription,
                otherFeaturesDescription = sheetData.otherFeaturesDescription,
            };
            return clone;
        }

        /// <summary>
        /// stageIndex must lie between 0 and StoryData.StagesCount - 1, or the first write throws
        /// IndexOutOfRangeException. Nullable values are set to null, and Flipped and IsHidden are
        /// set to false.
        /// </summary>
        public void ResetTransformationsForStage(int stageIndex)
        {
            Positions[stageIndex] = null;
            ScaleFactors[stageIndex] = null;
            Rotations[stageIndex] = null;
            Flipped[stageIndex] = default;
            IsHidden[stageIndex] = default;
            LeftHandTargetPositions[stageIndex] = null;
            RightHandTargetPositions[stageIndex] = null;
            LeftFootTargetPositions[stageIndex] = null;
            RightFootTargetPositions[stageIndex] = null;
            LeftHandTargetRotations[stageIndex] = null;
            RightHandTargetRotations[stageIndex] = null;
            LeftFootTargetRotations[stageIndex] = null;
            RightFootTargetRotations[stageIndex] = null;
        }

        /// <summary>
        /// Null-safe wrapper over Clone: a null character gives null instead of throwing.
        /// </summary>
        public static CharacterData GetClone(CharacterData characterData) => characterData != null ? (CharacterData)characterData.Clone() : null;

        public byte[] GetEncodedThumbnailImage(int storyId, out string fileName) => GetEncodedImage(thumbnailSprite, "thumbnail", storyId, out fileName);
        public byte[] GetEncodedFullBodyImage(int storyId, out string fileName) => GetEncodedImage(fullBodySprite, "full_body", storyId, out fileName);
    }
}
