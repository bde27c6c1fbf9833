/*
 * Translates between the app's story model and the server's database records, in both directions.
 * For uploads it builds a character request and a stage (phase) request, turning app ids into
 * database ids through the DatabaseIdProxy fields. For downloads, CreateBaseStoryData builds a
 * StoryData shell, then LoadCharactersForStory fills the character slots, then LoadStoryStageData
 * fills one stage. Each of these reports through callbacks once its asynchronous fetches and
 * downloads finish, and stage loading needs the characters already loaded. Content comes from the
 * AddressableContentFetcher instances built in Start, and every loaded asset is registered as an
 * active reference before ReleaseUnusedFetchedAssets, also run on destroy, disposes what is
 * unused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrivaNia.Common;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using PrivaNia.Presentation.ScriptableObjects;

namespace PrivaNia.DataHandling
{
    /// <summary>
    /// Singleton component whose serialized fields must all be assigned in the inspector. Start
    /// reads the humanoid dictionaries for every body type except Abstract and hands each list,
    /// with its proxy, to a fetcher.
    /// </summary>
    public class DatabaseTranslationManager : SingletonMonoBehaviour<DatabaseTranslationManager>
    {
        #region Database Proxies

        /// <summary>
        /// Each proxy converts between an app-side id and a database id, both ways, through
        /// GetDatabaseIdFromAppId and GetAppIdFromDatabaseId. The body-type proxy does this for
        /// BodyType values cast to int.
        /// </summary>
        [Header("Database Proxies")]
        [SerializeField] private DatabaseIdProxy bodyTypesDatabaseProxy = null;
        
        // Return the character's data.
        [SerializeField] private DatabaseIdProxy headsDatabaseProxy = null;
        /// <summary>
        /// The head, face and body proxies are each shared by the fetchers of every body type; only
        /// the content list passed beside them changes per body type.
        /// </summary>
        [SerializeField] private DatabaseIdProxy facesDatabaseProxy = null;
        [SerializeField] private DatabaseIdProxy bodiesDatabaseProxy = null;
        [SerializeField] private DatabaseIdProxy expressionsDatabaseProxy = null;

        // Return the stage sets to a story.
        [SerializeField] private DatabaseIdProxy scenariosDatabaseProxy = null;
        
        // Return the things in the stage.
        [SerializeField] private DatabaseIdProxy elementsDatabaseProxy = null;
        /// <summary>
        /// Maps the music of a stage to and from the music_asset_id the server stores for a phase.
        /// </summary>
        [SerializeField] private DatabaseIdProxy musicDatabaseProxy = null;

        /// <summary>
        /// Maps a local achievement index to a story objective id in the database and back;
        /// CreateBaseStoryData and GetStoryObjectiveId use it.
        /// </summary>
        [SerializeField] private DatabaseIdProxy localAchievementsDatabaseProxy = null;
        
        #endregion
        
        #region Fetching Scriptable Objects

        /// <summary>
        /// The three humanoid dictionaries are indexed by BodyType and need an entry for every type
        /// except Abstract, since Start reads each of those keys.
        /// </summary>
        [Header("Content Items")]
        [SerializeField] private HumanoidFacesDictionary humanoidFacesDictionary = null;
        [SerializeField] private HumanoidHeadsDictionary humanoidHeadsDictionary = null;
        [SerializeField] private HumanoidBodiesDictionary humanoidBodiesDictionary = null;
        /// <summary>
        /// Expressions are one list for all body types, matching the single expressionFetcher.
        /// </summary>
        [SerializeField] private CharacterExpressionItemDataList expressionsList = null;
        
        [SerializeField] private ScenarioItemsDataList scenarioItemsList = null;

        [SerializeField] private ElementItemsDataList elementItemsList = null;

        [SerializeField] private MusicItemsDataList musicItemsList = null;
        #endregion

        #region Loading Fetchers

        /// <summary>
        /// One fetcher per body type except Abstract, filled in Start. Indexing these with
        /// Abstract, or with a type missing here, throws KeyNotFoundException, so only non-Abstract
        /// characters take the humanoid paths.
        /// </summary>
        private Dictionary<BodyType, AddressableContentFetcher<CharacterHeadItemData, CharacterHeadContentData>> headFetchers;
        private Dictionary<BodyType, AddressableContentFetcher<CharacterFaceItemData, CharacterFaceContentData>> faceFetchers;
        private Dictionary<BodyType, AddressableContentFetcher<CharacterBodyItemData, CharacterBodyContentData>> bodyFetchers;
        /// <summary>
        /// Expression, scenario, element and music content is not split by body type, so one
        /// fetcher each serves every character and stage.
        /// </summary>
        private AddressableContentFetcher<CharacterExpressionItemData, CharacterExpressionContentData> expressionFetcher;
        private AddressableContentFetcher<ScenarioItemData, ScenarioContentData> scenarioFetcher;
        private AddressableContentFetcher<ElementItemData, ElementContentData> elementFetcher;
        private AddressableContentFetcher<MusicItemData, MusicContentData> musicFetcher;
        
        #endregion

        /// <summary>
        /// Builds every fetcher. All public loading methods and ReleaseUnusedFetchedAssets
        /// dereference these fields, so they rely on Start having run first.
        /// </summary>
        private void Start() {
            headFetchers = new Dictionary<BodyType, AddressableContentFetcher<CharacterHeadItemData, CharacterHeadContentData>>();
            faceFetchers = new Dictionary<BodyType, AddressableContentFetcher<CharacterFaceItemData, CharacterFaceContentData>>();
            bodyFetchers = new Dictionary<BodyType, AddressableContentFetcher<CharacterBodyItemData, CharacterBodyContentData>>();

            // Walks every BodyType value from zero up to COUNT, so the enum is read as numbered
            // without gaps. Abstract is skipped because abstract characters load as a stage
            // element, not as head, face and body.
            for (int i = 0; i < (int)BodyType.COUNT; i++) {
                BodyType bodyType = (BodyType)i;

                if (bodyType == BodyType.Abstract)
                    continue;
                
                headFetchers.Add(bodyType, new AddressableContentFetcher<CharacterHeadItemData, CharacterHeadContentData>(humanoidHeadsDictionary[bodyType], 
                    headsDatabaseProxy));
                faceFetchers.Add(bodyType, new AddressableContentFetcher<CharacterFaceItemData, CharacterFaceContentData>(humanoidFacesDictionary[bodyType], 
                    facesDatabaseProxy));
                bodyFetchers.Add(bodyType, new AddressableContentFetcher<CharacterBodyItemData, CharacterBodyContentData>(humanoidBodiesDictionary[bodyType], 
                    bodiesDatabaseProxy));
            }

            expressionFetcher = new AddressableContentFetcher<CharacterExpressionItemData, CharacterExpressionContentData>(expressionsList, 
                expressionsDatabaseProxy);
            scenarioFetcher = new AddressableContentFetcher<ScenarioItemData, ScenarioContentData>(scenarioItemsList, 
                scenariosDatabaseProxy);
            elementFetcher = new AddressableContentFetcher<ElementItemData, ElementContentData>(elementItemsList, 
                elementsDatabaseProxy);
            musicFetcher = new AddressableContentFetcher<MusicItemData, MusicContentData>(musicItemsList, 
                musicDatabaseProxy);
        }

        /// <summary>
        /// Disposal happens here as well as on request, so content still cached when the component
        /// goes away is released.
        /// </summary>
        private void OnDestroy() {
            // Release all assets that were not referenced in the story to unload the memory they are taking.
            ReleaseUnusedFetchedAssets();
        }

        #region Helper Methods

        /// <summary>
        /// Converts the stage's elements into server PhaseAssets, one per element in the same
        /// order. Missing values fall back to neutral defaults. For example, an element with no
        /// Position or Rotation, ScaleFactor 2 and Flipped set gives position 0,0,0, rotation 0,
        /// scale 2 and horizontal_flip 1. vertical_flip is always 0.
        /// </summary>
        private PhaseAsset[] GetPhaseAssetsForStage(List<StageElement> stageElements) {
            PhaseAsset[] phaseAssets = new PhaseAsset[stageElements.Count];
            
            for (int i = 0; i < phaseAssets.Length; i++) {
                bool hasPosition = stageElements[i].Position.HasValue;
                bool hasRotation = stageElements[i].Rotation.HasValue;
                bool hasScaleFactor = stageElements[i].ScaleFactor.HasValue;
                
                // The element's ObjectId is an app id; the elements proxy turns it into the
                // database asset id.
                phaseAssets[i] = new PhaseAsset {
                    asset_id = elementsDatabaseProxy.GetDatabaseIdFromAppId(stageElements[i].ObjectId),
                    rotation = hasRotation ? stageElements[i].Rotation.Value : 0,
                    scale = hasScaleFactor ? stageElements[i].ScaleFactor.Value : 1,
                    horizontal_flip = stageElements[i].Flipped ? 1 : 0,
                    vertical_flip = 0,
                    position_x = hasPosition ? stageElements[i].Position.Value.x : 0,
                    position_y = hasPosition ? stageElements[i].Position.Value.y : 0,
                    position_z = hasPosition ? stageElements[i].Position.Value.z : 0
                };
            }

            return phaseAssets;
        }

        /// <summary>
        /// Create character phase data to be posted to the server.
        /// </summary>
        /// <param name="characters">Array of all CharacterData currently in the story (1 index for each character, even if that character is not being used anymore).<br/></param>
        /// <param name="storyCharacterIds">Array of the characters' story character IDs in the database, one index per slot in the story. Index 0 holds the id for the character in slot 0, index 1 holds the id for the character in slot 2 and so on.<br/></param>
        /// <param name="phaseCharacterIds">Array of the characters' phase character IDs in the database, one index per slot in the story. Index 0 holds the id for the character in slot 0, index 1 holds the id for the character in slot 1 and so on.<br/></param>
        ///  <param name="stageIndex">What stage we are processing phase characters for.<br/></param>
        /// <returns>Array of PhaseCharacters where index 0 holds the data for the character in slot 0, index 1 holds the data for the character in slot 1 and so on.</returns>
        private PhaseCharacter[] GetPhaseCharactersForStage(CharacterData[] characters, int[] storyCharacterIds, int[] phaseCharacterIds, int stageIndex) {
            // Null slots are skipped, so the result has one entry per non-null character, in slot
            // order, and is shorter than characters whenever a slot is empty. Every per-stage
            // array of a character must have an entry at stageIndex, and storyCharacterIds and
            // phaseCharacterIds are read with the same index i as characters.
            List<PhaseCharacter> convertedPhaseCharacters = new List<PhaseCharacter>();

            for (int i = 0; i < characters.Length; i++) {
                if (characters[i] == null) 
                    continue;
                PhaseCharacter phaseCharacter = new PhaseCharacter();

                bool hasPosition = characters[i].Positions[stageIndex].HasValue;
                bool hasRotation = characters[i].Rotations[stageIndex].HasValue;
                bool hasScaleFactor = characters[i].ScaleFactors[stageIndex].HasValue;
                bool hasLeftHandTargetPosition = characters[i].LeftHandTargetPositions[stageIndex].HasValue;
                bool hasLeftHandTargetRotation = characters[i].LeftHandTargetRotations[stageIndex].HasValue;
                bool hasRightHandTargetPosition = characters[i].RightHandTargetPositions[stageIndex].HasValue;
                bool hasRightHandTargetRotation = characters[i].RightHandTargetRotations[stageIndex].HasValue;
                bool hasLeftFootTargetPosition = characters[i].LeftFootTargetPositions[stageIndex].HasValue;
                bool hasLeftFootTargetRotation = characters[i].LeftFootTargetRotations[stageIndex].HasValue;
                bool hasRightFootTargetPosition = characters[i].RightFootTargetPositions[stageIndex].HasValue;
                bool hasRightFootTargetRotation = characters[i].RightFootTargetRotations[stageIndex].HasValue;
                
                // A phase character id of 0 is treated as not stored yet, so id keeps its default
                // and only the story character link identifies the entry.
                if (phaseCharacterIds[i] != 0) 
                    phaseCharacter.id = phaseCharacterIds[i];
                phaseCharacter.story_character_id = storyCharacterIds[i];
                phaseCharacter.rotation = hasRotation ? characters[i].Rotations[stageIndex].Value : 0f;
                phaseCharacter.scale = hasScaleFactor ? characters[i].ScaleFactors[stageIndex].Value : 1f;
                // Flags are sent as 1 or 0; the loading side treats only 1 as true.
                phaseCharacter.horizontal_flip = characters[i].Flipped[stageIndex] ? 1 : 0;
                phaseCharacter.is_hidden = characters[i].IsHidden[stageIndex] ? 1 : 0;
                // Only x and y are sent for characters; LoadCharacterTransformationsForStage
                // rebuilds z as 0.
                phaseCharacter.position_x = hasPosition ? characters[i].Positions[stageIndex].Value.x : 0f;
                phaseCharacter.position_y = hasPosition ? characters[i].Positions[stageIndex].Value.y : 0f;
                
                // Abstract characters have no expression, so expression_id keeps its default for
                // them.
                if (characters[i].bodyType != BodyType.Abstract) {
                    phaseCharacter.expression_id = expressionsDatabaseProxy.GetDatabaseIdFromAppId((int)characters[i].Expressions[stageIndex]);
                }

                // Limb targets are written only when set for this stage, otherwise the fields keep
                // their defaults. On load, LoadCharacterTransformationsForStage stores those
                // defaults as set values, so after a round trip every limb target has a value.
                if (hasLeftHandTargetPosition) {
                    phaseCharacter.left_hand_position_x = characters[i].LeftHandTargetPositions[stageIndex].Value.x;
                    phaseCharacter.left_hand_position_y = characters[i].LeftHandTargetPositions[stageIndex].Value.y;
                }
                if (hasRightHandTargetPosition) {
                    phaseCharacter.right_hand_position_x = characters[i].RightHandTargetPositions[stageIndex].Value.x;
                    phaseCharacter.right_hand_position_y = characters[i].RightHandTargetPositions[stageIndex].Value.y;
                }
                if (hasLeftFootTargetPosition) {
                    phaseCharacter.left_foot_position_x = characters[i].LeftFootTargetPositions[stageIndex].Value.x;
                    phaseCharacter.left_foot_position_y = characters[i].LeftFootTargetPositions[stageIndex].Value.y;
                }
                if (hasRightFootTargetPosition) {
                    phaseCharacter.right_foot_position_x = characters[i].RightFootTargetPositions[stageIndex].Value.x;
                    phaseCharacter.right_foot_position_y = characters[i].RightFootTargetPositions[stageIndex].Value.y;
                }
                if (hasLeftHandTargetRotation)
                    phaseCharacter.left_hand_rotation = characters[i].LeftHandTargetRotations[stageIndex].Value;
                if (hasRightHandTargetRotation) 
                    phaseCharacter.right_hand_rotation = characters[i].RightHandTargetRotations[stageIndex].Value;
                if (hasLeftFootTargetRotation)
                    phaseCharacter.left_foot_rotation = characters[i].LeftFootTargetRotations[stageIndex].Value;
                if (hasRightFootTargetRotation)
                    phaseCharacter.right_foot_rotation = characters[i].RightFootTargetRotations[stageIndex].Value;
                
                convertedPhaseCharacters.Add(phaseCharacter);
            }

            return convertedPhaseCharacters.ToArray();
        }

        /// <summary>
        /// Only the first image of the phase is used. With a null or empty images array, the
        /// callback gets a null sprite and image id -1 at once, with no download.
        /// </summary>
        private void GetStageThumbnail(Phase phase, Action<Sprite, int> callback) {
            if (phase.images == null || phase.images.Length == 0) {
                callback?.Invoke(null, -1);
                return;
            }

            ImageDownloadUtility.GetSprite(phase.images[0].file_url, sprite => {
                callback?.Invoke(sprite, phase.images[0].id);
            });
        }

        /// <summary>
        /// Reverse of one entry of GetPhaseAssetsForStage. Every transform value is taken from the
        /// phase asset, so a loaded element always has Position, Rotation and ScaleFactor. Only
        /// horizontal_flip equal to 1 counts as flipped.
        /// </summary>
        private StageElement GetStageElement(AddressableContent<ElementContentData, ElementItemData> asset, PhaseAsset phaseAsset) {
            StageElement newStageElement = new StageElement();

            newStageElement.contentObject = asset;
            newStageElement.Position = new Vector3(phaseAsset.position_x, phaseAsset.position_y, phaseAsset.position_z);
            newStageElement.Rotation = phaseAsset.rotation;
            newStageElement.ScaleFactor = phaseAsset.scale;
            newStageElement.Flipped = phaseAsset.horizontal_flip == 1;

            return newStageElement;
        }

        /// <summary>
        /// Builds a CharacterData from a stored story character with three loads in parallel: the
        /// body parts or the abstract object, the icon sprite and the full-body sprite. Each
        /// callback sets its own flag and checks the other two, so whichever finishes last calls
        /// onLoaded with the character and its database id.
        /// </summary>
        private void GetCharacterData(StoryCharacter storyCharacter, Action<CharacterData, int> onLoaded, Action onError) {
            CharacterData characterData = new CharacterData();
            int databaseId = storyCharacter.id;

            characterData.sheetData = new CharacterSheetData {
                name = storyCharacter.name,
                age = storyCharacter.age,
                likesDescription = storyCharacter.likes,
                dislikesDescription = storyCharacter.dislikes,
                otherFeaturesDescription = storyCharacter.other
            };

            bool thumbnailFetched = false;
            bool fullBodyFetched = false;
            bool bodyPartsFetched = false;
            bool objectFetched = false;

            // slot_index is converted to int. LoadCharactersForStory stores the character at this
            // index, so it must fall within the character slot count.
            characterData.slotIndex = Convert.ToInt32(storyCharacter.slot_index);
            // The server's contexture id goes through the body-type proxy, and the resulting
            // BodyType picks the humanoid or the abstract path below.
            characterData.bodyType = (BodyType)bodyTypesDatabaseProxy.GetAppIdFromDatabaseId(storyCharacter.character_contexture_id);
            
            if(characterData.bodyType != BodyType.Abstract) {
                LoadHumanoidParts(storyCharacter, characterData, () => {
                    bodyPartsFetched = true;
                    if(thumbnailFetched && fullBodyFetched)
                        (onLoaded)?.Invoke(characterData, databaseId);
                }, () => {
                    (onError)?.Invoke();
                });
            }
            else {
                LoadAbstractCharacter(storyCharacter, characterData, () => {
                    objectFetched = true;

                    if (thumbnailFetched && fullBodyFetched) 
                        (onLoaded)?.Invoke(characterData, databaseId);
                }, () => {
                    (onError)?.Invoke();
                });
            }

            // icon_url fills thumbnailSprite and thumb_url fills fullBodySprite;
            // GetStoryCharacterRequest sends them back under the matching icon and thumb fields.
            ImageDownloadUtility.GetSprite(storyCharacter.icon_url, sprite => {
                thumbnailFetched = true;
                characterData.thumbnailSprite = sprite;
                if(fullBodyFetched && (bodyPartsFetched || objectFetched))
                    (onLoaded)?.Invoke(characterData, databaseId);
            });
            ImageDownloadUtility.GetSprite(storyCharacter.thumb_url, sprite => {
                fullBodyFetched = true;
                characterData.fullBodySprite = sprite;
                if(thumbnailFetched && (bodyPartsFetched || objectFetched))
                    (onLoaded)?.Invoke(characterData, databaseId);
            });
        }

        /// <summary>
        /// Loads head, face, body and expression in parallel. Each success stores its part on
        /// characterData and registers both its item and content references as active, and the last
        /// of the four to finish calls onLoaded. Each failing fetch calls onError, so it can run
        /// more than once for one character.
        /// </summary>
        private void LoadHumanoidParts(StoryCharacter storyCharacter, CharacterData characterData, Action onLoaded, Action onError) {
            bool headFetched = false;
            bool faceFetched = false;
            bool bodyFetched = false;
            bool expressionFetched = false;
            
            // Colors arrive as HTML color strings, the same form GetStoryCharacterRequest writes
            // back with a leading #.
            ColorUtility.TryParseHtmlString(storyCharacter.skin_color, out characterData.skinColor);
            ColorUtility.TryParseHtmlString(storyCharacter.hair_color, out characterData.hairColor);
            // Head, face and body fetchers are picked by the body type GetCharacterData has just
            // set, which is never Abstract on this path.
            headFetchers[characterData.bodyType].FetchContent(storyCharacter.character_head.id, 
                (head) => {
                    characterData.head = head;
                    headFetched = true;
                    
                    // Get a reference to the assets so that the system doesn't remove them when the story is still playing.
                    AddressableAssetsManager.Instance.AddActiveReference(head.ItemReference);
                    AddressableAssetsManager.Instance.AddActiveReference(head.ContentReference);
                    
                    if (faceFetched && bodyFetched && expressionFetched) 
                        (onLoaded)?.Invoke();
                }, () => {
                    (onError)?.Invoke();
                });
            faceFetchers[characterData.bodyType].FetchContent(storyCharacter.character_face.id,
                (face) => {
                    characterData.face = face;
                    faceFetched = true;
                    
                    // Get a reference to the assets so that the system doesn't remove them when the story is still playing.
                    AddressableAssetsManager.Instance.AddActiveReference(face.ItemReference);
                    AddressableAssetsManager.Instance.AddActiveReference(face.ContentReference);
                    
                    if (headFetched && bodyFetched && expressionFetched) 
                        (onLoaded)?.Invoke();
                }, () => {
                    (onError)?.Invoke();
                });
            bodyFetchers[characterData.bodyType].FetchContent(storyCharacter.character_body.id,
                (body) => {
                    characterData.body = body;
                    bodyFetched = true;
                    
                    // Get a reference to the assets so that the system doesn't remove them when the story is still playing.
                    AddressableAssetsManager.Instance.AddActiveReference(body.ItemReference);
                    AddressableAssetsManager.Instance.AddActiveReference(body.ContentReference);
                    
                    if (headFetched && faceFetched && expressionFetched) 
                        (onLoaded)?.Invoke();
                }, () => {
                    (onError)?.Invoke();
                });
            // The expression comes from the shared fetcher, whatever the body type.
            expressionFetcher.FetchContent(storyCharacter.character_expression.id,
                (expression) => {
                    characterData.expression = expression;
                    expressionFetched = true;
                    
                    // Get a reference to the assets so that the system doesn't remove them when the story is still playing.
                    AddressableAssetsManager.Instance.AddActiveReference(expression.ItemReference);
                    AddressableAssetsManager.Instance.AddActiveReference(expression.ContentReference);
                    
                    if (headFetched && faceFetched && bodyFetched) 
                        (onLoaded)?.Invoke();
                }, () => {
                    (onError)?.Invoke();
                });
        }

        /// <summary>
        /// An abstract character is a single stage element. The character keeps the element's item
        /// and content references, and its app item id in objectId, which GetStoryCharacterRequest
        /// maps back to a database asset id.
        /// </summary>
        private void LoadAbstractCharacter(StoryCharacter storyCharacter, CharacterData characterData,
            Action onLoaded, Action onError) {
            elementFetcher.FetchContent(storyCharacter.asset.id, (element) => {
                characterData.objectItemReference = element.ItemReference;
                characterData.objectReference = element.ContentReference;
                characterData.objectId= element.item.id;
                AddressableAssetsManager.Instance.AddActiveReference(element.ItemReference);
                AddressableAssetsManager.Instance.AddActiveReference(element.ContentReference);

                (onLoaded)?.Invoke();
            }, () => {
                (onError)?.Invoke();
            });
        }

        /// <summary>
        /// Copies one stored phase character into index stageIndex of each per-stage array of the
        /// character. Every value is assigned, including limbs the server left at default, so after
        /// loading each entry for this stage has a value.
        /// </summary>
        private void LoadCharacterTransformationsForStage(CharacterData characterData, PhaseCharacter phaseCharacter, int stageIndex) {
            if (characterData.bodyType != BodyType.Abstract) {
                // A database expression id the proxy cannot map comes back as -1, and the
                // character's own loaded expression is used instead. This requires
                // characterData.expression to be loaded for non-Abstract characters.
                int convertedExpressionId = expressionsDatabaseProxy.GetAppIdFromDatabaseId(phaseCharacter.expression_id);
                characterData.Expressions[stageIndex] = convertedExpressionId != -1 ? (CharacterExpression) convertedExpressionId : characterData.expression.content.expression;
            }
            // Characters are stored on the z = 0 plane, since only x and y are kept on the server.
            characterData.Positions[stageIndex] = new Vector3(phaseCharacter.position_x, phaseCharacter.position_y, 0f);
            characterData.Rotations[stageIndex] = phaseCharacter.rotation;
            characterData.ScaleFactors[stageIndex] = phaseCharacter.scale;
            characterData.Flipped[stageIndex] = phaseCharacter.horizontal_flip == 1;
            characterData.IsHidden[stageIndex] = phaseCharacter.is_hidden == 1;
            characterData.LeftHandTargetPositions[stageIndex] = new Vector3(phaseCharacter.left_hand_position_x, phaseCharacter.left_hand_position_y, 0f);
            characterData.RightHandTargetPositions[stageIndex] = new Vector3(phaseCharacter.right_hand_position_x, phaseCharacter.right_hand_position_y, 0f);
            characterData.LeftFootTargetPositions[stageIndex] = new Vector3(phaseCharacter.left_foot_position_x, phaseCharacter.left_foot_position_y, 0f);
            characterData.RightFootTargetPositions[stageIndex] = new Vector3(phaseCharacter.right_foot_position_x, phaseCharacter.right_foot_position_y, 0f);
            characterData.LeftHandTargetRotations[stageIndex] = phaseCharacter.left_hand_rotation;
            characterData.RightHandTargetRotations[stageIndex] = phaseCharacter.right_hand_rotation;
            characterData.LeftFootTargetRotations[stageIndex] = phaseCharacter.left_foot_rotation;
            characterData.RightFootTargetRotations[stageIndex] = phaseCharacter.right_foot_rotation;
        }

        #region Late Assets Loading

        /// <summary>
        /// Fetches a scenario on demand. On failure, only an error is logged and onFetched is not
        /// called; GetElement and GetMusic below behave the same way.
        /// </summary>
        public void GetScenario(int databaseId, Action<AddressableContent<ScenarioContentData, ScenarioItemData>> onFetched) {
            scenarioFetcher.FetchContent(databaseId, onFetched, () => Debug.LogError("Could not fetch the scenario with the ID given."));
        }
        
        public void GetElement(int databaseId, Action<AddressableContent<ElementContentData, ElementItemData>> onFetched) {
            elementFetcher.FetchContent(databaseId, onFetched, () => Debug.LogError("Could not fetch the element with the ID given."));
        }
        
        public void GetMusic(int databaseId, Action<AddressableContent<MusicContentData, MusicItemData>> onFetched) {
            musicFetcher.FetchContent(databaseId, onFetched, () => Debug.LogError("Could not fetch the music with the ID given."));
        }
        
        #endregion

        /// <summary>
        /// Asks each fetcher to dispose the assets it holds that are not in use. The loaders above
        /// register active references for the assets a story uses. The loop matches the one in
        /// Start, so every key read here exists once Start has run.
        /// </summary>
        public void ReleaseUnusedFetchedAssets() {
            for (int i = 0; i < (int)BodyType.COUNT; i++) {
                BodyType bodyType = (BodyType)i;

                if(bodyType == BodyType.Abstract)
                    continue;
                
                headFetchers[bodyType].DisposeUnusedAssets();
                faceFetchers[bodyType].DisposeUnusedAssets();
                bodyFetchers[bodyType].DisposeUnusedAssets();
            }
            
            expressionFetcher.DisposeUnusedAssets();
            
            scenarioFetcher.DisposeUnusedAssets();
            elementFetcher.DisposeUnusedAssets();
            
            musicFetcher.DisposeUnusedAssets();
        }

        #endregion

        /// <summary>
        /// Builds the upload request for one character. Empty sheet strings are sent as null.
        /// Colors are sent as # plus six hex digits, so white becomes "#FFFFFF".
        /// </summary>
        public StoryCharacterRequest GetStoryCharacterRequest(CharacterData characterData, int storyId) {
            StoryCharacterRequest request = new StoryCharacterRequest();
            
            // Each call returns the encoded bytes and, through the out parameter, the file name to
            // upload them under; both depend on storyId.
            byte[] thumbnailImageData = characterData.GetEncodedThumbnailImage(storyId, out string thumbnailFileName);
            byte[] fullBodyImageData = characterData.GetEncodedFullBodyImage(storyId, out string fullBodyFileName);

            // A character whose objectId is not -1 takes the else branch and is sent only as an
            // element asset_id. For every other character, the head, face, body and expression
            // must be loaded, because their item ids are mapped to database ids below.
            bool isAbstractCharacter = (characterData.objectId != -1);

            request.story_id = storyId;
            request.name = !string.IsNullOrEmpty(characterData.sheetData.name) ? characterData.sheetData.name : null;
            request.age = !string.IsNullOrEmpty(characterData.sheetData.age) ? characterData.sheetData.age : null;
            request.likes = !string.IsNullOrEmpty(characterData.sheetData.likesDescription) ? characterData.sheetData.likesDescription : null;
            request.dislikes = !string.IsNullOrEmpty(characterData.sheetData.dislikesDescription) ? characterData.sheetData.dislikesDescription : null;
            request.other = !string.IsNullOrEmpty(characterData.sheetData.otherFeaturesDescription) ? characterData.sheetData.otherFeaturesDescription : null;
            request.character_contexture_id = bodyTypesDatabaseProxy.GetDatabaseIdFromAppId((int)characterData.bodyType);
            request.slot_index = characterData.slotIndex;
            
            if (!isAbstractCharacter) {
                request.skin_color = "#" + ColorUtility.ToHtmlStringRGB(characterData.skinColor);
                request.hair_color = "#" + ColorUtility.ToHtmlStringRGB(characterData.hairColor);
                
                request.character_head_id = headsDatabaseProxy.GetDatabaseIdFromAppId(characterData.head.item.id);
                request.character_face_id = facesDatabaseProxy.GetDatabaseIdFromAppId(characterData.face.item.id);
                request.character_body_id = bodiesDatabaseProxy.GetDatabaseIdFromAppId(characterData.body.item.id);
                request.character_expression_id = expressionsDatabaseProxy.GetDatabaseIdFromAppId(characterData.expression.item.id);
            }
            else {
                request.asset_id = elementsDatabaseProxy.GetDatabaseIdFromAppId(characterData.objectId);
            }

            // The full-body image goes in thumb and the small thumbnail in icon, matching how
            // GetCharacterData reads thumb_url and icon_url.
            request.thumb = fullBodyImageData;
            request.icon = thumbnailImageData;
            request.thumb_file_name = fullBodyFileName;
            request.icon_file_name = thumbnailFileName;
            
            return request;
        }

        /// <summary>
        /// Assembles one stage for upload. Ids come through the proxies, order is the stage index,
        /// and is_day comes from the scenario's type. phase_status_id, is_finished, annotations and
        /// key_words are fixed values. scenario and music must be non-null, and every character's
        /// per-stage arrays must cover stageIndex.
        /// </summary>
        public PhaseRequest GetPhaseRequest(CharacterData[] addedCharacters, StageScenario scenario, List<StageElement> stageElements, StageMusic music, int[] storyCharactersIds, int[] phaseCharactersIds, int storyId, int stageIndex, string storyText, float stagePosX) {
            return new PhaseRequest {
                story_id = storyId,
                stage_id = scenariosDatabaseProxy.GetDatabaseIdFromAppId(scenario.ObjectId),
                music_asset_id = musicDatabaseProxy.GetDatabaseIdFromAppId(music.ObjectId),
                phase_status_id = 3,
                order = stageIndex,
                text = storyText,
                annotations = "placeholder",
                key_words = "placeholder",
                is_day = (scenario.contentObject.item.scenarioType == ScenarioType.Day) ? 1 : 0,
                stage_position_x = stagePosX,
                is_finished = 1,
                assets = GetPhaseAssetsForStage(stageElements),
                characters = GetPhaseCharactersForStage(addedCharacters, storyCharactersIds, phaseCharactersIds, stageIndex)
            };
        }

        /// <summary>
        /// Maps a local achievement index to its database objective id through the achievements
        /// proxy.
        /// </summary>
        public int GetStoryObjectiveId(int localAchievementIndex) {
            return localAchievementsDatabaseProxy.GetDatabaseIdFromAppId(localAchievementIndex);
        }

        /// <summary>
        /// Builds the StoryData shell from a server story without loading any content: stage ids,
        /// progress, character ids per slot and unlocked achievements, then the story thumbnail if
        /// there is one. With three phases, lastCompletedStageIndex is 2, phaseIds holds the three
        /// phase ids followed by -1 for each remaining stage, and completed is true only when
        /// StagesCount is 3.
        /// </summary>
        public void CreateBaseStoryData(Story story, Action<StoryData> onCreated, Action onError) {
            List<Phase> phases = story.story_phase;
            List<StoryCharacter> storyCharacters = story.story_characters;
            List<StoryObjective> storyObjectives = story.story_objectives;
            
            int[] phaseIds = new int[StoryData.StagesCount];
            // With a null phase list, no stage counts as completed and every stage id is -1.
            int lastCompletedStageIndex = (phases != null) ? phases.Count - 1 : -1;
            bool completed = (phases != null && phases.Count == StoryData.StagesCount);
            bool hasCharacters = (storyCharacters != null);
            bool hasObjectives = (storyObjectives != null);
            bool hasThumbnail = !string.IsNullOrEmpty(story.thumbnail_url);
            bool thumbnailFetched = !hasThumbnail;

            for (int i = 0; i < StoryData.StagesCount; i++) 
                phaseIds[i] = (phases != null && i < phases.Count) ? phases[i].id : -1;
            
            // An activity id of 0 is stored as -1; story.activity itself must be non-null.
            StoryData storyData = new StoryData {
                id = story.id,
                name = story.name,
                stageIds = phaseIds,
                lastCompletedStageIndex = lastCompletedStageIndex,
                activityId = story.activity.id != 0 ? story.activity.id : -1,
                completed = completed
            };

            // Character ids are stored by slot index, not by list order. LoadStoryStageData later
            // searches storyCharactersIds to find the slot of each phase character.
            if (hasCharacters) {
                storyData.storyCharacters = storyCharacters;

                for (int i = 0; i < storyCharacters.Count; i++) {
                    int slotIndex = Convert.ToInt32(storyCharacters[i].slot_index);
                    storyData.storyCharactersIds[slotIndex] = storyCharacters[i].id;
                }
            }

            // Objectives with no app mapping (-1) are ignored; each of the others marks its
            // achievement index as unlocked.
            if (hasObjectives) {
                for (int i = 0; i < storyObjectives.Count; i++) {
                    int AppAchievementId = localAchievementsDatabaseProxy.GetAppIdFromDatabaseId(storyObjectives[i].objective_id);

                    if(AppAchievementId != -1)
                        storyData.localAchievementsUnlocked[AppAchievementId] = true;
                }
            }

            // onCreated runs once: after the download with the sprite set, or at once when the
            // story has no thumbnail URL.
            if (hasThumbnail) {
                ImageDownloadUtility.GetSprite(story.thumbnail_url, sprite => {
                    thumbnailFetched = true;
                    storyData.thumbnailSprite = sprite;

                    (onCreated)?.Invoke(storyData);
                });
            }
            else {
                (onCreated)?.Invoke(storyData);
            }
        }

        /// <summary>
        /// Loads every story character into an array of CharacterSlotsCount entries indexed by
        /// slot. A shared counter tracks completions, and when it reaches the list's count the
        /// array is stored in addedCharacters and onLoaded runs. With a null list, only a warning
        /// is logged and neither callback runs. With an empty list, onLoaded runs at once and
        /// addedCharacters is left as it was.
        /// </summary>
        public void LoadCharactersForStory(StoryData storyData, Action onLoaded, Action onError) {
            if (storyData.storyCharacters == null) {
                Debug.LogWarning("The story data provided doesn't yet have the story characters to be loaded.",
                    gameObject);
                return;
            }
            
            List<StoryCharacter> storyCharacters = storyData.storyCharacters;
            
            if (storyCharacters.Count > 0) {
                CharacterData[] addedCharacters = new CharacterData[StoryData.CharacterSlotsCount];
                int charactersFetchedCount = 0;

                for (int i = 0; i < storyCharacters.Count; i++) {
                    GetCharacterData(storyCharacters[i], (characterData, databaseId) => {
                        int slotIndex = characterData.slotIndex;
                        // Two characters with the same slot index overwrite each other here while
                        // both still count toward completion.
                        addedCharacters[slotIndex] = characterData;

                        charactersFetchedCount++;

                        if (charactersFetchedCount == storyCharacters.Count) {
                            storyData.addedCharacters = addedCharacters;
                            (onLoaded)?.Invoke();
                        }
                    }, () => {
                        (onError)?.Invoke();
                    });
                }
            }
            else {
                (onLoaded)?.Invoke();
            }
        }

        /// <summary>
        /// Fills one stage of StoryData from a server phase, with phase.order as the stage index.
        /// Characters are applied at once and need LoadCharactersForStory to have filled
        /// addedCharacters. Elements, thumbnail, scenario and music load in parallel. Each sets its
        /// flag in stageLoadProgress and checks IsStageReady, so the callback that completes the
        /// set calls onLoaded.
        /// </summary>
        public void LoadStoryStageData(StoryData storyData, Phase phase, Action onLoaded, Action onError) {
            int stageIndex = phase.order;
            // Despite its name, charactersFetched is true when the phase lists at least one
            // character; nothing is fetched for them.
            bool charactersFetched = phase.characters != null && phase.characters.Length != 0;
            bool hasAssets = phase.assets != null && phase.assets.Length != 0;
            bool hasMusic = phase.music_asset_id != 0;
            int elementsFetchedCount = 0;
            // A stage without music has nothing to wait for, so its music counts as loaded.
            StageLoadProgress stageLoadProgress = new StageLoadProgress { musicLoaded = !hasMusic };
            storyData.textsPerStage[stageIndex] = phase.text;

            if (charactersFetched) {
                for (int i = 0; i < phase.characters.Length; i++) {
                    PhaseCharacter phaseCharacter = phase.characters[i];
                    // Each phase character is matched to its slot through its story character id;
                    // one with no matching slot is skipped.
                    int slotIndex = Array.FindIndex(storyData.storyCharactersIds, id => id == phaseCharacter.story_character_id);

                    if (slotIndex == -1) 
                        continue;
                    
                    CharacterData characterData = storyData.addedCharacters[slotIndex];
                    // Kept per stage and slot so GetPhaseCharactersForStage can send it back as id
                    // when it is nonzero.
                    storyData.phaseCharactersIdsPerStage[stageIndex][slotIndex] = phaseCharacter.id;
                    LoadCharacterTransformationsForStage(characterData, phaseCharacter, stageIndex);
                }
            }

            if(hasAssets) { 
                for (int i = 0; i < phase.assets.Length; i++) {
                    // The loop variable is copied so that each callback reads its own asset rather
                    // than the shared final value of i.
                    int index = i;
                    elementFetcher.FetchContent(phase.assets[index].asset_id, (element) => {
                        elementsFetchedCount++;
                        // The stage's element list is created on the first fetched element.
                        if (storyData.elementsPerStage[stageIndex] == null)
                            storyData.elementsPerStage[stageIndex] = new List<StageElement>();

                        AddressableAssetsManager.Instance.AddActiveReference(element.ItemReference);
                        AddressableAssetsManager.Instance.AddActiveReference(element.ContentReference);

                        // Elements are appended in the order their fetches finish, which can
                        // differ from the order in phase.assets.
                        storyData.elementsPerStage[stageIndex].Add(GetStageElement(element, phase.assets[index]));

                        // elementsLoaded becomes true only after every asset has succeeded; a
                        // failed fetch never counts, so in that case onError runs instead.
                        if (elementsFetchedCount == phase.assets.Length) {
                            stageLoadProgress.elementsLoaded = true;
                        }

                        if (stageLoadProgress.IsStageReady())
                            (onLoaded)?.Invoke();
                    }, () => {
                        (onError)?.Invoke();
                    });
                }
            }
            else {
                // A stage with no assets has no elements to wait for.
                stageLoadProgress.elementsLoaded = true;
            }

            // For a phase without images this completes at once with a null screenshot and image
            // id -1.
            GetStageThumbnail(phase, (thumbnail, stageImageId) => {
                stageLoadProgress.thumbnailLoaded = true;
                storyData.stageScreenshots[stageIndex] = thumbnail;
                storyData.stageImageIds[stageIndex] = stageImageId;

                if (stageLoadProgress.IsStageReady())
                    (onLoaded)?.Invoke();
            });
            scenarioFetcher.FetchContent(phase.stage.id, (scenario) => {
                stageLoadProgress.scenarioLoaded = true;
                storyData.stagesScenarios[stageIndex] = new StageScenario {
                    contentObject = scenario
                };
                // The camera's x comes from the stored stage position, with y fixed at 0 and z at
                // -10.
                storyData.cameraPositions[stageIndex] = new Vector3(phase.stage_position_x, 0, -10);
                
                // Get a reference to the assets so that the system doesn't remove them when the story is still playing.
                AddressableAssetsManager.Instance.AddActiveReference(scenario.ItemReference);
                AddressableAssetsManager.Instance.AddActiveReference(scenario.ContentReference);
                
                if(stageLoadProgress.IsStageReady())
                    (onLoaded)?.Invoke();
            }, () => {
                (onError)?.Invoke();
            });
            // The music fetch is skipped when music_asset_id is 0, since musicLoaded already
            // started as true.
            if (hasMusic) {
                musicFetcher.FetchContent(phase.music_asset_id, (music) => {
                    stageLoadProgress.musicLoaded = true;
                    storyData.stagesMusic[stageIndex] = new StageMusic {
                        contentObject = music
                    };
                
                    // Get a reference to the assets so that the system doesn't remove them when the story is still playing.
                    AddressableAssetsManager.Instance.AddActiveReference(music.ItemReference);
                    AddressableAssetsManager.Instance.AddActiveReference(music.ContentReference);
                
                    if(stageLoadProgress.IsStageReady())
                        (onLoaded)?.Invoke();
                }, () => {
                    (onError)?.Invoke();
                });
            }
        }
    }
}
