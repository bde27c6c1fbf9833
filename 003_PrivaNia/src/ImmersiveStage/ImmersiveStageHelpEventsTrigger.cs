/*
 * Sets achievement properties on the StoryEventsManager's AchievementManager from what the user
 * does in the immersive stage editor. The constructor resets the properties, marks entry into the
 * stage being edited and compares it with the previous stage through static fields that outlive
 * each instance. After that it listens to the view's story text and minimap slider events, which
 * drive word counts, name mentions and map travel. Update measures idle time, which both events
 * reset. Dispose must be called to remove the view listeners.
 */
using PrivaNia.Common;
using PrivaNia.Presentation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrivaNia.ImmersiveStage
{
    public class ImmersiveStageHelpEventsTrigger : IDisposable
    {
        /// <summary>
        /// Count of non-null characters at the last stage entry, shared by all instances; -1 means
        /// no stage has been entered yet, so the first comparison cannot report a change.
        /// </summary>
        private static int savedCharactersCount = -1;
        /// <summary>
        /// Sum of the characters' expression values stored on entering the third stage; -1 means
        /// there is no stored sum, and entering the first or second stage clears it.
        /// </summary>
        private static int expressionsTotalValue = -1;

        private readonly ImmersiveStageView view;
        private StageScenario loadedScenario;
        /// <summary>
        /// The character slots array as given, which may hold null entries; it is only read.
        /// </summary>
        private CharacterData[] storyCharacters;
        /// <summary>
        /// Elements of every stage put together, so naming any of them counts; it stays null when
        /// there is no story edition.
        /// </summary>
        private List<StageElement> stageElements;

        /// <summary>
        /// Seconds since the last text input or slider change, advanced by Update.
        /// </summary>
        private float idleTimer = 0f;

        /// <summary>
        /// Lowest and highest minimap slider values seen by this instance; both start at the
        /// middle.
        /// </summary>
        float minSliderValue = 0.5f;
        float maxSliderValue = 0.5f;

        public ImmersiveStageHelpEventsTrigger(ImmersiveStageView view,
                                               StoryEdition storyEdition,
                                               StoryCharacters characters,
                                               StageScenarios scenarios,
                                               StageElements elements)
        {
            this.view = view;
            // Set Framework propierties 
            StoryEventsManager.Instance.AchievementManager.ResetProperties();
            // Empty slots are skipped, so only characters actually added are counted.
            int charactersCount = characters.addedCharacters.Count(x => x != null);
            storyCharacters = characters.addedCharacters;

            if (storyEdition != null)
            {
                loadedScenario = scenarios.scenariosPerStage[storyEdition.stageBeingEditedIndex];
                stageElements = new List<StageElement>();
                // Null or empty lists are skipped; the rest are appended in stage order.
                for (int i = 0; i < StoryData.StagesCount; i++)
                {
                    if (elements != null && elements.elementsPerStage != null && elements.elementsPerStage[i] != null && elements.elementsPerStage[i].Count > 0)
                    {
                        stageElements.AddRange(elements.elementsPerStage[i]);
                    }
                }

                // Logic for stage patterns
                switch (storyEdition.stageBeingEditedIndex)
                {
                    case 0: // FIRST STAGE
                        StoryEventsManager.Instance.AchievementManager.GetProperty("EnterImmersiveStageStage1").Value = 1;
                        savedCharactersCount = charactersCount;


                        expressionsTotalValue = -1;
                        break;
                    case 1: // SECOND STAGE
                        StoryEventsManager.Instance.AchievementManager.GetProperty("EnterImmersiveStageStage2").Value = 1;
                        // A count that differs from the previous stage's entry marks a character
                        // change; the new count then becomes the value stored for the next
                        // comparison.
                        if (savedCharactersCount != -1 && charactersCount != savedCharactersCount)
                            StoryEventsManager.Instance.AchievementManager.GetProperty("ChangeCharacters").Value = 1;
                        savedCharactersCount = charactersCount;
                        // Any element placed on this stage counts as an object change.
                        if (elements.elementsPerStage[1] != null && elements.elementsPerStage[1].Count > 0)
                            StoryEventsManager.Instance.AchievementManager.GetProperty("ChangeObjects").Value = 1;
                        // The scenario counts as changed when its ObjectId differs from the
                        // previous stage's.
                        if (scenarios.scenariosPerStage[1].ObjectId != scenarios.scenariosPerStage[0].ObjectId)
                            StoryEventsManager.Instance.AchievementManager.GetProperty("ChangeScenario").Value = 1;
                        expressionsTotalValue = -1;
                        break;
                    case 2: // THIRD STAGE
                        StoryEventsManager.Instance.AchievementManager.GetProperty("EnterImmersiveStageStage3").Value = 1;
                        if (savedCharactersCount != -1 && charactersCount != savedCharactersCount)
                            StoryEventsManager.Instance.AchievementManager.GetProperty("ChangeCharacters").Value = 1;
                        savedCharactersCount = charactersCount;
                        if (elements.elementsPerStage[2] != null && elements.elementsPerStage[2].Count > 0)
                            StoryEventsManager.Instance.AchievementManager.GetProperty("ChangeObjects").Value = 1;
                        if (scenarios.scenariosPerStage[2].ObjectId != scenarios.scenariosPerStage[1].ObjectId)
                            StoryEventsManager.Instance.AchievementManager.GetProperty("ChangeScenario").Value = 1;
                        // The first time the third stage is entered after the first or second, the
                        // expression sum is only stored. On later entries, a different sum marks
                        // an expression change. Example: stored sum 3 and characters now summing
                        // to 5, so ChangeExpression is set. The stored sum is not updated in that
                        // case.
                        if (expressionsTotalValue == -1)
                        {
                            expressionsTotalValue = 0;
                            foreach (CharacterData character in storyCharacters)
                            {
                                if (character == null || character.expression == null) 
                                {
                                    continue;
                                }
                                expressionsTotalValue += (int)character.expression.content.expression;
                            }
                        }
                        else
                        {
                            int totalExpressions = 0;
                            foreach (CharacterData character in storyCharacters)
                            {
                                if (character == null || character.expression == null)
                                {
                                    continue;
                                }
                                totalExpressions += (int)character.expression.content.expression;
                            }
                            if (totalExpressions != expressionsTotalValue)
                            {
                                StoryEventsManager.Instance.AchievementManager.GetProperty("ChangeExpression").Value = 1;

                            }
                        }
                        break;
                }
            }
            // Listeners are added whether or not a story edition was given.
            AddViewListeners();
        }

        public void Dispose()
        {
            RemoveViewListeners();
        }

        private void AddViewListeners()
        {
            view.OnStoryTextInput += OnStoryTextInput;
            view.OnMinimapSliderChangeEvent += OnMapSliderValueChange;
        }

        private void RemoveViewListeners()
        {
            view.OnStoryTextInput -= OnStoryTextInput;
            view.OnMinimapSliderChangeEvent -= OnMapSliderValueChange;
        }

        /// <summary>
        /// After 60 seconds without input, TimeIdle60 is set to 61 and the timer restarts. Once
        /// TimeIdle60 reports active, another 60 idle seconds set TimeIdle120 to 121. Because the
        /// active check comes before TimeIdle60 is set, both cannot be set in the same call.
        /// </summary>
        public void Update(float deltaTime, bool storyViewActive)
        {
            idleTimer += deltaTime;
            if (idleTimer >= 60f && StoryEventsManager.Instance.AchievementManager.GetProperty("TimeIdle60").IsActive())
            {
                StoryEventsManager.Instance.AchievementManager.GetProperty("TimeIdle120").Value = 121;
            }
            if (idleTimer >= 60f && !StoryEventsManager.Instance.AchievementManager.GetProperty("TimeIdle60").IsActive())
            {
                StoryEventsManager.Instance.AchievementManager.GetProperty("TimeIdle60").Value = 61;
                idleTimer = 0;
            }
        }

        private void OnStoryTextInput(string text)
        {
            idleTimer = 0f;
            // Each call sets all three word properties to the word count of the whole text.
            StoryEventsManager.Instance.AchievementManager.GetProperty("15Words").Value = CountStoryWords(text);
            StoryEventsManager.Instance.AchievementManager.GetProperty("30Words").Value = CountStoryWords(text);
            StoryEventsManager.Instance.AchievementManager.GetProperty("15Words2").Value = CountStoryWords(text);
            bool namedScenario;
            // Names with a space are matched as substrings; single words must match a whole word.
            // Without a story edition no scenario is loaded, so there is none to name.
            if (loadedScenario == null)
            {
                namedScenario = false;
            }
            else if (loadedScenario.ObjectName.Contains(" "))
            {
                namedScenario = ContainsPhrase(text, loadedScenario.ObjectName);
            }
            else
            {
                namedScenario = ContainsWord(text, loadedScenario.ObjectName);
            }
            if (namedScenario)
            {
                StoryEventsManager.Instance.AchievementManager.GetProperty("NamedScenario").Value = 1;
            }
            // Each character name uses the same space rule as the scenario name, and any one match
            // sets the shared property.
            foreach (CharacterData character in storyCharacters)
            {
                if (character == null || character.sheetData == null)
                {
                    continue;
                }
                bool namedCharacter;
                if (character.sheetData.name.Contains(" "))
                {
                    namedCharacter = ContainsPhrase(text, character.sheetData.name);
                }
                else
                {
                    namedCharacter = ContainsWord(text, character.sheetData.name);
                }
                if (namedCharacter)
                {
                    StoryEventsManager.Instance.AchievementManager.GetProperty("NamedAnyCharacter").Value = 1;
                }
            }
            if (ContainsCarriageReturn(text))
            {
                StoryEventsManager.Instance.AchievementManager.GetProperty("CarriageReturn").Value = 1;
            }
            // Check Objects
            if (stageElements != null)
            {
                // Element names follow the same rule: a name with a space is matched as a
                // substring, a single word must match a whole word.
                foreach (StageElement element in stageElements)
                {
                    bool namedObject;
                    if (element.ObjectName.Contains(" "))
                    {
                        namedObject = ContainsPhrase(text, element.ObjectName);
                    }
                    else
                    {
                        namedObject = ContainsWord(text, element.ObjectName);
                    }
                    if (namedObject)
                    {
                        StoryEventsManager.Instance.AchievementManager.GetProperty("NamedAnyObject").Value = 1;
                    }
                }
            }

        }

        private void OnMapSliderValueChange(float value)
        {
            // Moving the minimap counts as activity for the idle timer.
            idleTimer = 0f;
            // Minimap achievements 
            if (UserTraveledAllScenery(value))
            {
                StoryEventsManager.Instance.AchievementManager.GetProperty("TravelAllMap").Value = 1;
            }
        }

        /// <summary>
        /// Counts runs of non-whitespace characters, so punctuation stays part of a word. Example:
        /// "  Once upon  a time. " gives 4; null, empty or whitespace-only text gives 0.
        /// </summary>
        private int CountStoryWords(string text)
        {
            if (String.IsNullOrEmpty(text) || String.IsNullOrWhiteSpace(text))
            {
                return 0;
            }
            int wordCount = 0;
            int index = 0;

            // skip whitespace until first word
            while (index < text.Length && Char.IsWhiteSpace(text[index]))
                index++;

            while (index < text.Length)
            {
                // check if current char is part of a word
                while (index < text.Length && !Char.IsWhiteSpace(text[index]))
                    index++;

                // This point is only reached after at least one non-whitespace character, since
                // the other loops skip leading and trailing whitespace.
                wordCount++;

                // skip whitespace until next word
                while (index < text.Length && Char.IsWhiteSpace(text[index]))
                    index++;
            }

            return wordCount;
        }

        /// <summary>
        /// Case-insensitive whole-word test: the text is split at spaces, line breaks and the
        /// listed punctuation, and one piece must equal the target exactly. Example: "¡Hola, Luna!"
        /// with target "luna" splits into "hola" and "luna" and matches, while "Lunar" would not.
        /// </summary>
        private bool ContainsWord(string text, string targetWord)
        {
            text = text.ToLower();
            targetWord = targetWord.ToLower();

            // Splitting characters
            char[] delimiters = {' ', '\n', '\r', ',', '.', ';', '-', '\"',
                        '\'', '!', '?', ')', '/', '\\', '¿', '¡', '('};
            string[] words = text.Split(delimiters,
                                StringSplitOptions.RemoveEmptyEntries);
            foreach (string word in words)
            {
                if (word == targetWord)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Plain case-insensitive substring test, so a match may begin or end inside a word.
        /// </summary>
        private bool ContainsPhrase(string text, string targetPhrase)
        {
            text = text.ToLower();
            targetPhrase = targetPhrase.ToLower();
            return text.Contains(targetPhrase);
        }
        /// <summary>
        /// Any line feed counts, whether alone or after a carriage return.
        /// </summary>
        private bool ContainsCarriageReturn(string text)
        {
            text = text.ToLower();
            if (text.Contains("\r\n") || text.Contains("\n"))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Widens the recorded range with each value and returns true once both ends of the slider
        /// have been reached to within 0.01. Example: values 0.3, 0.005 and 0.995 leave min 0.005
        /// and max 0.995, so it returns true from then on.
        /// </summary>
        private bool UserTraveledAllScenery(float sliderValue)
        {
            // User wanders from the min and max map positions on the slider
            if (sliderValue < minSliderValue)
                minSliderValue = sliderValue;
            if (sliderValue > maxSliderValue)
                maxSliderValue = sliderValue;
            if (minSliderValue < 0.01f && maxSliderValue > 0.99f)
                return true;
            else
                return false;
        }
    }
}
