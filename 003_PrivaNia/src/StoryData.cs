/*
 * Holds one story: its name, thumbnail, database ids, characters, and per-stage scenarios,
 * elements, music, screenshots, camera positions, texts and ids. It serves as a menu item through
 * GetItemSprite, GetItemText and IsNew. ReleasePreviewedAssets gathers the item and content
 * references of the added characters, scenarios, elements and music, skipping null slots, and
 * passes them to the shared AddressableAssetsManager. That manager queues only references it holds
 * as active, and releases an asset once its last active entry is removed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using PrivaNia.Common;
using PrivaNia.Communication.Model;

namespace PrivaNia
{
    [System.Serializable]
    public class StoryData : IMenuItemData
    {
        /// <summary>
        /// Sets the length of addedCharacters and storyCharactersIds.
        /// </summary>
        public const int CharacterSlotsCount = 4;
        /// <summary>
        /// Sets the length of each per-stage array here and of StagesInfoData.stageTitles; index 0
        /// is the transparent stage.
        /// </summary>
        public const int StagesCount = 3;
        /// <summary>
        /// With 3 stages, this gives localAchievementsUnlocked 3 × 3 = 9 flags.
        /// </summary>
        public const int LocalAchievementsPerStage = 3;

        public string name;
        public Sprite thumbnailSprite;

        // These fields are set when the story is retrieved from the database and are needed when
        // a specific story is retrieved from a database. DO NOT modify these unless you really need to.
        // DO NOT use them for anything other than the story retrieving purposes.
        public int id;
        public bool completed = false;

        /* ---------------------------------------
         * This is for the journey database
         * ---------------------------------------
        */
        public int activityId = -1;
        /// <summary>
        /// Starts at -1, below every stage index from 0 to 2.
        /// </summary>
        public int lastCompletedStageIndex = -1;
        /// <summary>
        /// Starts null rather than as an empty list.
        /// </summary>
        public List<StoryCharacter> storyCharacters = null;
        // -------------------------------------
        /* The order follows below
         * 
         * 0 - Transparent Stage
         * 1 - First Stage
         * 2 - Second Stage
        */
        public CharacterData[] addedCharacters = new CharacterData[CharacterSlotsCount];
        public StageScenario[] stagesScenarios = new StageScenario[StagesCount];
        /// <summary>
        /// Only the outer array is created here. Each stage's list stays null until it is set, and
        /// GetElementReferencesToRemove skips null lists.
        /// </summary>
        public List<StageElement>[] elementsPerStage = new List<StageElement>[StagesCount];
        public StageMusic[] stagesMusic = new StageMusic[StagesCount];
        public Sprite[] stageScreenshots = new Sprite[StagesCount];
        /// <summary>
        /// A null entry is a stage with no stored camera position.
        /// </summary>
        public Vector3?[] cameraPositions = new Vector3?[StagesCount];
        public string[] textsPerStage = new string[StagesCount];
        public bool[] localAchievementsUnlocked = new bool[LocalAchievementsPerStage * StagesCount];
        public int[] stageIds = new int[StagesCount]; // from backend database (0 is transparent stage)
        // from frontend (id given by artists) (image id corresponds to the id of the scenario which has this image)
        public int[] stageImageIds = new int[StagesCount];
        public int[] storyCharactersIds = new int[CharacterSlotsCount];
        /// <summary>
        /// Only the outer array is created here; each stage's inner id array stays null until it is
        /// assigned.
        /// </summary>
        public int[][] phaseCharactersIdsPerStage = new int[StagesCount][];
        // -------------------------------------
        public Sprite GetItemSprite()
        {
            return thumbnailSprite;
        }

        public string GetItemText()
        {
            return name;
        }

        public bool IsNew()
        {
            // Always returns false for stories.
            return false;
        }

        /// <summary>
        /// For Abstract bodies, takes the object item and object references. For other bodies,
        /// takes the item and content references of head, face, body and expression. Null slots,
        /// parts and references are skipped.
        /// </summary>
        private List<AssetReference> GetCharacterReferencesToRemove()
        {
            List<AssetReference> characterReferencesToRemove = new List<AssetReference>();
            for (int i = 0; i < addedCharacters.Length; i++)
            {
                if (addedCharacters[i] == null) continue;
                if (addedCharacters[i].bodyType == BodyType.Abstract)
                {
                    if (addedCharacters[i].objectItemReference != null) characterReferencesToRemove.Add(addedCharacters[i].objectItemReference);
                    if (addedCharacters[i].objectReference != null) characterReferencesToRemove.Add(addedCharacters[i].objectReference);
                }
                else
                {
                    if (addedCharacters[i].head != null)
                    {
                        if (addedCharacters[i].head.ItemReference != null) characterReferencesToRemove.Add(addedCharacters[i].head.ItemReference);
                        if (addedCharacters[i].head.ContentReference != null) characterReferencesToRemove.Add(addedCharacters[i].head.ContentReference);
                    }
                    if (addedCharacters[i].face != null)
                    {
                        if (addedCharacters[i].face.ItemReference != null) characterReferencesToRemove.Add(addedCharacters[i].face.ItemReference);
                        if (addedCharacters[i].face.ContentReference != null) characterReferencesToRemove.Add(addedCharacters[i].face.ContentReference);
                    }
                    if (addedCharacters[i].body != null)
                    {
                        if (addedCharacters[i].body.ItemReference != null) characterReferencesToRemove.Add(addedCharacters[i].body.ItemReference);
                        if (addedCharacters[i].body.ContentReference != null) characterReferencesToRemove.Add(addedCharacters[i].body.ContentReference);
                    }
                    if (addedCharacters[i].expression != null)
                    {
                        if (addedCharacters[i].expression.ItemReference != null) characterReferencesToRemove.Add(addedCharacters[i].expression.ItemReference);
                        if (addedCharacters[i].expression.ContentReference != null) characterReferencesToRemove.Add(addedCharacters[i].expression.ContentReference);
                    }
                }
            }

            return characterReferencesToRemove;
        }
        private List<AssetReference> GetScenarioReferencesToRemove()
        {
            List<AssetReference> scenarioReferencesToRemove = new List<AssetReference>();

            for (int i = 0; i < stagesScenarios.Length; i++)
            {
                if (stagesScenarios[i] == null) continue;
                if (stagesScenarios[i].ItemReference != null) scenarioReferencesToRemove.Add(stagesScenarios[i].ItemReference);
                if (stagesScenarios[i].ContentReference != null) scenarioReferencesToRemove.Add(stagesScenarios[i].ContentReference);
            }

            return scenarioReferencesToRemove;
        }
        private List<AssetReference> GetElementReferencesToRemove()
        {
            List<AssetReference> elementReferencesToRemove = new List<AssetReference>();

            for (int i = 0; i < elementsPerStage.Length; i++)
            {
                if (elementsPerStage[i] == null) continue;

                for (int j = 0; j < elementsPerStage[i].Count; j++)
                {
                    // Elements that share an asset add the same reference more than once, and the
                    // manager removes one active entry for each copy.
                    if (elementsPerStage[i][j].ItemReference != null) elementReferencesToRemove.Add(elementsPerStage[i][j].ItemReference);
                    if (elementsPerStage[i][j].ContentReference != null) elementReferencesToRemove.Add(elementsPerStage[i][j].ContentReference);
                }
            }

            return elementReferencesToRemove;
        }

        private List<AssetReference> GetMusicReferencesToRemove()
        {
            List<AssetReference> musicReferencesToRemove = new List<AssetReference>();

            for (int i = 0; i < stagesMusic.Length; i++)
            {
                if (stagesMusic[i] == null) continue;
                if (stagesMusic[i].ItemReference != null) musicReferencesToRemove.Add(stagesMusic[i].ItemReference);
                if (stagesMusic[i].ContentReference != null) musicReferencesToRemove.Add(stagesMusic[i].ContentReference);
            }

            return musicReferencesToRemove;
        }

        /// <summary>
        /// Duplicates across stages stay in the list. Example: a scenario used by stages 1 and 2,
        /// and registered as active twice, is queued twice. It loses both entries and is released.
        /// </summary>
        public void ReleasePreviewedAssets()
        {
            List<AssetReference> referencesToRemove = new List<AssetReference>();
            referencesToRemove.AddRange(GetCharacterReferencesToRemove());
            referencesToRemove.AddRange(GetScenarioReferencesToRemove());
            referencesToRemove.AddRange(GetElementReferencesToRemove());
            referencesToRemove.AddRange(GetMusicReferencesToRemove());

            // Runs the release right away instead of waiting for a later batch.
            AddressableAssetsManager assetRefManager = Singleton<AddressableAssetsManager>.Instance;
            assetRefManager.AddReferencesToRemove(referencesToRemove);
            assetRefManager.ReleaseRemovedAssets();
        }
    }
}
