/*
 * Checks the stage's character popup and story-text panel. Showing, hiding and changing the
 * expression of a character act on its figure and its saved expression, and removing a character
 * or cleaning the stage goes through a confirmation screen. Typed text turns the finish button on
 * or off, updates the achievement properties and the found words, and is saved when the story is
 * finished.
 */
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Communication.Model;
using PrivaNia.Example;
using PrivaNia.ImmersiveStage;
using PrivaNia.Presentation;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.Stage
{
    public class StageContentTests : StageTest
    {
        /// <summary>
        /// Waits for the confirmation screen that removing or cleaning opens, and accepts it.
        /// </summary>
        private static void Accept() => Person.Click(Person.WaitFor<ConfirmationScreenView>(), "acceptButton");

        [Fact]
        public void ThePopUpShowsHidesAndChangesTheExpressionOfEachCharacterAndRemovingOneOrCleaningTheStageAsksFirst()
        {
            SaveStory();
            var saver = Saver;
            // A second character is saved for the story through the saver and placed in slot 1 of
            // the stage's character data, so that the stage opens with two figures.
            var luis = Answer<StoryCharacter>((o, e) => saver.SaveStoryCharacter(CharacterRequest(Story.id, "Luis"), Story.id, o, e));
            Characters.addedCharacters[1] = Humanoid("Luis", CharacterExpression.Happy);
            Characters.addedCharacters[1].slotIndex = 1;
            Characters.storyCharactersIds[1] = luis.id;
            var stage = Open<ImmersiveStageView>(ViewKind.ImmersiveStage, "FirstImmersiveStage");
            var popUp = Get<AddCharacterPopUp>(stage, "addCharacterPopUp");
            var slots = Get<AddCharacterPopUpSlot[]>(popUp, "characterSlots");
            var figures = Get<AssetSpawner>(stage, "assetSpawner").GetComponentsInChildren<CharacterBody>().Select(body => body.transform.parent.gameObject).ToArray();

            Person.Click(stage, "addCharactersButton");
            Assert.True(Get<GameObject>(popUp, "popUpPanel").activeSelf);
            Person.Click(Get<ToggleButton>(slots[0], "visibilityToggle"), "button");
            Assert.False(figures[0].activeSelf);
            Person.Click(Get<ToggleButton>(slots[0], "visibilityToggle"), "button");
            Assert.True(figures[0].activeSelf);
            Person.Click(slots[0], "changeExpressionButton");
            Person.Click(Get<Button[]>(popUp, "expressionButtons")[(int)CharacterExpression.Happy]);
            // The chosen expression changes both the face sprite on the figure and the expression
            // saved for the stage.
            Assert.Equal(Content.ContentOf<CharacterFaceContentData>(Ana.face.item).facialExpressions[(int)CharacterExpression.Happy], figures[0].GetComponentInChildren<CharacterBody>().Face.sprite);
            Assert.Equal(CharacterExpression.Happy, Ana.Expressions[0]);
            Person.Click(popUp, "dismissButton");
            Assert.False(Get<GameObject>(popUp, "popUpPanel").activeSelf);

            Person.Click(slots[1], "removeCharacterButton");
            Accept();
            // Unity's overloaded bool treats the destroyed figure as false, so the wait ends once
            // the removal is done. The stories loaded afterwards no longer list that character.
            Person.WaitUntil(() => !figures[1]);
            Assert.False(slots[1].HasCharacter);
            Assert.Equal(new[] { "Ana" }, Answer<List<Story>>(Loader.GetStories).Single().story_characters.Select(character => character.name));

            Person.Click(stage, "cleanStageButton");
            Accept();
            Person.WaitUntil(() => Get<Transform>(Get<AssetSpawner>(stage, "assetSpawner"), "objectsContainer").childCount == 0);
            // Cleaning the stage empties the objects container and hides the remaining character
            // instead of destroying it.
            Assert.False(figures[0].activeSelf);
        }

        [Fact]
        public void TheStorysTextIsKeptAnEmptyOneTurnsTheFinishOffFoundWordsGoToTheStoryAndTheHelpEventsAreSet()
        {
            var stage = OpenStage();
            var field = Get<TMP_InputField[]>(Get<MyStoryPopupView>(stage, "myStoryPopupView"), "storyInputFields")[0];
            var finish = Get<Button>(stage, "finishButton");
            var achievements = StoryEventsManager.Instance.AchievementManager;
            // Opening the stage has already counted one entry into the first stage.
            Assert.Equal(1, achievements.GetProperty("EnterImmersiveStageStage1").Value);

            field.text = "";
            // An empty text turns the finish button off.
            Assert.False(finish.interactable);
            field.text = "Ana vio un perro en el bosque";
            Assert.True(finish.interactable);
            // The sentence has seven words, so the word-count property reads 7. It names a
            // character, an object and a scenario once each.
            Assert.Equal((7, 1, 1, 1), (achievements.GetProperty("15Words").Value, achievements.GetProperty("NamedAnyCharacter").Value,
                achievements.GetProperty("NamedAnyObject").Value, achievements.GetProperty("NamedScenario").Value));

            // After 5.5 s a word popup has shown the stage's word. The word is then stored in the
            // found-words data and added as a chip to the story's word list.
            Host.RunSeconds(5.5f);
            Assert.Equal("árbol", Get<TMP_Text>(Get<WordPopup>(Get<WordPopupController>(stage, "wordPopupController"), "wordPopup"), "textMesh").text);
            Assert.True(App.Shared<FoundWordsData>().CheckWordExists("árbol"));
            Assert.Contains("árbol", Get<Transform>(Get<MyStoryPopupView>(stage, "myStoryPopupView"), "wordListContainer").GetComponentsInChildren<TMP_Text>(true).Select(chip => chip.text));

            // A trigger without a story edition, which has no scenario to look for, takes the text too.
            using (new ImmersiveStageHelpEventsTrigger(stage, null, Characters, Scenarios, Elements))
                field.text = "Ana vio un perro en el bosque.";

            Person.Click(finish);
            // Finishing stores the last text entered for the first stage.
            Assert.Equal("Ana vio un perro en el bosque.", App.Shared<StoryTextData>().data.textsPerStage[0]);
        }
    }
}
