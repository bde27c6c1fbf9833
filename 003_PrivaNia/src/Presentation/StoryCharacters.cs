/*
 * Holds a story's character state: fixed-size slot arrays of added characters and their ids,
 * per-stage phase character id arrays, and editing flags and indexes. GetFirstEmptySlotIndex finds
 * the first free slot. ReleaseAssetReferences queues the addressable references of every filled
 * slot, chosen by body type, then releases them all in one call.
 */
using System;
using UnityEngine;
using PrivaNia.Common;

namespace PrivaNia.Presentation
{
	public class StoryCharacters
	{
        public CharacterData[] addedCharacters;

        public float nextCharacterPositionX = 0f;
        public bool isEditingSingleSheet;
        public bool isAddingThroughChanges;
        public bool shouldPreserveSheetsOnReturn;

        public int[] storyCharactersIds;
        public CharacterData[] partiallyDefinedCharacters = null;

		public int[][] phaseCharactersIdsPerStage;											// Characters that can only be seen in a given phase
		/// <summary>
		/// Both indexes start at -1, outside any slot range, until they are assigned.
		/// </summary>
		public int nextSlotToAddIndex = -1;
		public int lastSheetInViewIndex = -1;
		public StoryCharacters()
		{
            storyCharactersIds = new int[StoryData.CharacterSlotsCount];
            addedCharacters = new CharacterData[StoryData.CharacterSlotsCount];
            // Only the outer array is built; each stage's id array stays null until assigned.
            phaseCharactersIdsPerStage = new int[StoryData.StagesCount][];
		}

		public int GetFirstEmptySlotIndex()
		{
			// Returns the first null slot, or -1 when every slot is filled. For example, slots [A,
			// null, B] give 1.
			return Array.FindIndex(addedCharacters, character => character == null);
		}

		public void ReleaseAssetReferences()
		{
			AddressableAssetsManager assetsManager = Singleton<AddressableAssetsManager>.Instance;
			for (int slot = 0; slot < addedCharacters.Length; slot++)
			{
				if (addedCharacters[slot] == null) continue;

				// Non-abstract characters release their head, face, body and expression parts, two
				// references each. Abstract ones release only their object references, so part
				// fields on an abstract character are left untouched.
				if(addedCharacters[slot].bodyType != BodyType.Abstract)
                {
					// Each part and each reference is checked for null, so a character missing
					// some parts still releases what it has.
					if (addedCharacters[slot].head != null)
					{
						if (addedCharacters[slot].head.ItemReference != null) assetsManager.AddReferenceToRemove(addedCharacters[slot].head.ItemReference);
						if (addedCharacters[slot].head.ContentReference != null) assetsManager.AddReferenceToRemove(addedCharacters[slot].head.ContentReference);
					}

					if (addedCharacters[slot].face != null)
					{
						if (addedCharacters[slot].face.ItemReference != null) assetsManager.AddReferenceToRemove(addedCharacters[slot].face.ItemReference);
						if (addedCharacters[slot].face.ContentReference != null) assetsManager.AddReferenceToRemove(addedCharacters[slot].face.ContentReference);
					}

					if (addedCharacters[slot].body != null)
					{
						if (addedCharacters[slot].body.ItemReference != null) assetsManager.AddReferenceToRemove(addedCharacters[slot].body.ItemReference);
						if (addedCharacters[slot].body.ContentReference != null) assetsManager.AddReferenceToRemove(addedCharacters[slot].body.ContentReference);
					}

					if (addedCharacters[slot].expression != null)
					{
						if (addedCharacters[slot].expression.ItemReference != null) assetsManager.AddReferenceToRemove(addedCharacters[slot].expression.ItemReference);
						if (addedCharacters[slot].expression.ContentReference != null) assetsManager.AddReferenceToRemove(addedCharacters[slot].expression.ContentReference);
					}
				}
                else
                {
					if (addedCharacters[slot].objectItemReference != null) assetsManager.AddReferenceToRemove(addedCharacters[slot].objectItemReference);
					if (addedCharacters[slot].objectReference != null) assetsManager.AddReferenceToRemove(addedCharacters[slot].objectReference);
				}
			}

			assetsManager.ReleaseRemovedAssets();
		}
    }
}
