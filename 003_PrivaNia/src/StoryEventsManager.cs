/*
 * Singleton that builds the achievement rules at Start and turns each unlock into story-event
 * updates and notifications. Start creates the properties and pairs each one with a stage-entry
 * property to form the help and local achievements. It then registers them all with
 * AchievementManager and subscribes to its unlock event, and OnDestroy unsubscribes. On an unlock,
 * every event in eventsData whose asset name equals the achievement name is marked unlocked and,
 * depending on its type, queues a help, local or global notification. Local unlocks are also
 * recorded in localAchievementsStatusData. GetLocalAchievement maps an index from 0 to 8 onto the
 * nine local achievement names.
 */
using UnityEngine;

using PrivaNia.Achievements;
using PrivaNia.Presentation;
using PrivaNia.Common;


namespace PrivaNia
{
    public class StoryEventsManager : SingletonMonoBehaviour<StoryEventsManager>
    {
        /// <summary>
        /// Assigned in the inspector. ShowAchievementUnlockedMessage reads its array on every
        /// unlock, so it must be set before any achievement unlocks.
        /// </summary>
        [Header("Input Data")]
        [SerializeField] private StoryEventsData eventsData = null;
        /// <summary>
        /// Written on each local unlock, at index stage times StoryData.LocalAchievementsPerStage
        /// plus starNumber.
        /// </summary>
        [Header("Input & Output Data")]
        [SerializeField] private LocalAchievementsStatusData localAchievementsStatusData = null;
        /// <summary>
        /// Created together with the component, so callers can reach it before Start, but
        /// properties and achievements are only added in Start.
        /// </summary>
        public AchievementManager AchievementManager { get; } = new AchievementManager();
        /// <summary>
        /// Order matters. GetLocalAchievement indexes this array directly, and Start uses the same
        /// positions: stage 1 at 0 to 2, stage 2 at 3 to 5 and stage 3 at 6 to 8, for A, B and C.
        /// </summary>
        private readonly string[] localAchievementsNames = new string[] { "Local Achievement E1A", "Local Achievement E1B", "Local Achievement E1C", "Local Achievement E2A", "Local Achievement E2B", "Local Achievement E2C", "Local Achievement E3A", "Local Achievement E3B", "Local Achievement E3C" };

        private void Start()
        {
            // Each Property gets a key, the value 0, and a condition with its operand, such as
            // ActiveIfGreaterThan with 60 for TimeIdle60. One Property object can back several
            // achievements; each of the three stage-entry properties is shared by that stage's
            // help and local achievements.
            Property enterImmersiveStageProperty1 = new Property("EnterImmersiveStageStage1", 0, ActivationCondition.ActiveIfEqualsTo, 1);
            Property enterImmersiveStageProperty2 = new Property("EnterImmersiveStageStage2", 0, ActivationCondition.ActiveIfEqualsTo, 1);
            Property enterImmersiveStageProperty3 = new Property("EnterImmersiveStageStage3", 0, ActivationCondition.ActiveIfEqualsTo, 1);
            Property timeIdleGreaterThan60Property = new Property("TimeIdle60", 0, ActivationCondition.ActiveIfGreaterThan, 60);
            Property timeIdleGreaterThan120Property = new Property("TimeIdle120", 0, ActivationCondition.ActiveIfGreaterThan, 120);
            Property changeCharacterProperty = new Property("ChangeCharacters", 0, ActivationCondition.ActiveIfEqualsTo, 1);
            Property changeElementProperty = new Property("ChangeObjects", 0, ActivationCondition.ActiveIfEqualsTo, 1);
            Property changeScenarioProperty = new Property("ChangeScenario", 0, ActivationCondition.ActiveIfEqualsTo, 1);
            Property words15Property = new Property("15Words", 0, ActivationCondition.ActiveIfGreaterThan, 15);
            Property namedScenarioProperty = new Property("NamedScenario", 0, ActivationCondition.ActiveIfEqualsTo, 1);
            Property namedAnyCharacterProperty = new Property("NamedAnyCharacter", 0, ActivationCondition.ActiveIfEqualsTo, 1);
            Property words30Property = new Property("30Words", 0, ActivationCondition.ActiveIfGreaterThan, 30);
            Property carriageReturnProperty = new Property("CarriageReturn", 0, ActivationCondition.ActiveIfEqualsTo, 1);
            Property travelAllMapProperty = new Property("TravelAllMap", 0, ActivationCondition.ActiveIfEqualsTo, 1);
            // 15Words2 has its own key with the same threshold, so stage 3 uses a separate
            // property instead of reusing words15Property.
            Property words152Property = new Property("15Words2", 0, ActivationCondition.ActiveIfGreaterThan, 15);
            Property namedAnyObjectProperty = new Property("NamedAnyObject", 0, ActivationCondition.ActiveIfEqualsTo, 1);
            Property changeExpressionProperty = new Property("ChangeExpression", 0, ActivationCondition.ActiveIfEqualsTo, 1);
            // Help4 to Help9 pair each stage-entry property with the 60 and 120 idle thresholds.
            // Help10 to Help15 pair stages 2 and 3 with the character, element and scenario change
            // properties.
            Achievement help4Achiev = new Achievement("Help4", enterImmersiveStageProperty1, timeIdleGreaterThan60Property);
            Achievement help5Achiev = new Achievement("Help5", enterImmersiveStageProperty1, timeIdleGreaterThan120Property);
            Achievement help6Achiev = new Achievement("Help6", enterImmersiveStageProperty2, timeIdleGreaterThan60Property);
            Achievement help7Achiev = new Achievement("Help7", enterImmersiveStageProperty2, timeIdleGreaterThan120Property);
            Achievement help8Achiev = new Achievement("Help8", enterImmersiveStageProperty3, timeIdleGreaterThan60Property);
            Achievement help9Achiev = new Achievement("Help9", enterImmersiveStageProperty3, timeIdleGreaterThan120Property);
            Achievement help10Achiev = new Achievement("Help10", enterImmersiveStageProperty2, changeCharacterProperty);
            Achievement help11Achiev = new Achievement("Help11", enterImmersiveStageProperty2, changeElementProperty);
            Achievement help12Achiev = new Achievement("Help12", enterImmersiveStageProperty2, changeScenarioProperty);
            Achievement help13Achiev = new Achievement("Help13", enterImmersiveStageProperty3, changeCharacterProperty);
            Achievement help14Achiev = new Achievement("Help14", enterImmersiveStageProperty3, changeElementProperty);
            Achievement help15Achiev = new Achievement("Help15", enterImmersiveStageProperty3, changeScenarioProperty);
            // The local achievements take their names from localAchievementsNames, so
            // GetLocalAchievement and the unlock callback see the same strings.
            Achievement local1AAchiev = new Achievement(localAchievementsNames[0], enterImmersiveStageProperty1, words15Property);
            Achievement local1BAchiev = new Achievement(localAchievementsNames[1], enterImmersiveStageProperty1, namedScenarioProperty);
            Achievement local1CAchiev = new Achievement(localAchievementsNames[2], enterImmersiveStageProperty1, namedAnyCharacterProperty);
            Achievement local2AAchiev = new Achievement(localAchievementsNames[3], enterImmersiveStageProperty2, words30Property);
            Achievement local2BAchiev = new Achievement(localAchievementsNames[4], enterImmersiveStageProperty2, carriageReturnProperty);
            Achievement local2CAchiev = new Achievement(localAchievementsNames[5], enterImmersiveStageProperty2, travelAllMapProperty);
            Achievement local3AAchiev = new Achievement(localAchievementsNames[6], enterImmersiveStageProperty3, words152Property);
            Achievement local3BAchiev = new Achievement(localAchievementsNames[7], enterImmersiveStageProperty3, namedAnyObjectProperty);
            Achievement local3CAchiev = new Achievement(localAchievementsNames[8], enterImmersiveStageProperty3, changeExpressionProperty);
            // Properties are registered before achievements, and the handler is attached last,
            // once all the rules exist.
            AchievementManager.AddProperties(enterImmersiveStageProperty1, enterImmersiveStageProperty2, enterImmersiveStageProperty3, timeIdleGreaterThan60Property,
                timeIdleGreaterThan120Property, changeCharacterProperty, changeElementProperty, changeScenarioProperty, words15Property, travelAllMapProperty,
                namedScenarioProperty, namedAnyCharacterProperty, words30Property, carriageReturnProperty, words152Property, namedAnyObjectProperty, changeExpressionProperty);
            AchievementManager.AddAchievements(help4Achiev, help5Achiev, help6Achiev, help7Achiev, help8Achiev, help9Achiev, help10Achiev, help11Achiev, help12Achiev,
                help13Achiev, help14Achiev, help15Achiev, local1AAchiev, local1BAchiev, local1CAchiev, local2AAchiev, local2BAchiev, local2CAchiev, local3AAchiev, local3BAchiev,
                local3CAchiev);
            AchievementManager.OnAchievementUnlocked += ShowAchievementUnlockedMessage;
        }

        /// <summary>
        /// Removes the subscription made in Start so the manager stops calling into a destroyed
        /// component.
        /// </summary>
        private void OnDestroy()
        {
            AchievementManager.OnAchievementUnlocked -= ShowAchievementUnlockedMessage;
        }

        /// <summary>
        /// Scans all events with no early exit, so every event whose asset name (Object.name, not a
        /// title) equals achievementName is processed. Each matching event is marked unlocked, and
        /// a plain StoryEventData gets nothing more.
        /// </summary>
        private void ShowAchievementUnlockedMessage(string achievementName)
        {
            Debug.Log(achievementName + " achievement unlocked");
            for (int i = 0; i < eventsData.EventsData.Length; ++i)
            {
                if (eventsData.EventsData[i].name == achievementName)
                {
                    eventsData.EventsData[i].unlocked = true;
                    if (eventsData.EventsData[i] is HelpData)
                    {
                        HelpData data = (HelpData)eventsData.EventsData[i];
                        NotificationManager.instance.AddHelpNotification(data.title, data.text, data.audio);
                    }
                    else if (eventsData.EventsData[i] is LocalAchievementData)
                    {
                        LocalAchievementData data = (LocalAchievementData)eventsData.EventsData[i];
                        NotificationManager.instance.AddLocalAchievementNotification(data.text);
                        // Example: stage 1 and starNumber 2 give the index
                        // StoryData.LocalAchievementsPerStage + 2. Both fields are limited to 0 to
                        // 2 in the inspector.
                        localAchievementsStatusData.data.Unlock(data.stage * StoryData.LocalAchievementsPerStage + data.starNumber);
                    }
                    else if (eventsData.EventsData[i] is GlobalAchievementData)
                    {
                        GlobalAchievementData data = (GlobalAchievementData)eventsData.EventsData[i];
                        NotificationManager.instance.AddGlobalAchievementNotification(data.title, data.text);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for an index outside 0 to 8 without touching the manager; otherwise it
        /// looks up the name at that position.
        /// </summary>
        public Achievement GetLocalAchievement(int index)
        {
            Achievement achievement = null;
            if (index >= 0 && index < localAchievementsNames.Length)
                achievement = AchievementManager.GetAchievement(localAchievementsNames[index]);

            return achievement;
        }
    }
}
