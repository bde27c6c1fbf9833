/*
 * Opens the story changes view on the second stage and checks its three nodes: a place, a
 * character and an element. It covers their names, what each edit button prepares, removal once
 * confirmed, and what continuing copies from the first stage when nothing is changed. The second
 * test checks that the element node still names the stage's first element when it is not marked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Example;
using PrivaNia.Presentation;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using Xunit;

namespace PrivaNia.Tests.StoryEndViews
{
    public class StoryChangesTests : StoryEndTest
    {
        [Fact]
        public void TheChangesShowTheStagesNodesOpenTheirCatalogsRemoveNodesOnceConfirmedAndContinueWithThePreviousScenarioAndMusic()
        {
            // One finished stage, so stage index 1 is the one whose changes are shown.
            SaveStages(1);
            Scenarios.scenariosPerStage[1] = new StageScenario { contentObject = Loaded<ScenarioContentData, ScenarioItemData>(App.Shared<ScenarioItemsDataList>(), 1) };
            var cat = new StageElement { contentObject = Loaded<ElementContentData, ElementItemData>(App.Shared<ElementItemsDataList>(), 1) };
            Elements.elementsPerStage[1] = new List<StageElement> { cat };
            // The cat is both the stage's only element and the one marked as added through the
            // changes.
            Elements.elementAddedThroughChanges = cat;
            var sol = AddSol();
            (sol.wasAddedThroughStoryChanges, sol.stageIndexOfAddition) = (true, 1);

            var changes = Open<StoryChangesView>(ViewKind.StoryChanges, "SecondStage");
            StoryChangesNode Node(string node) => Get<StoryChangesNode>(changes, node);
            string[] nodes = { "goSomewhere", "findSomeone", "findSomething" };
            Assert.Equal(new[] { "Ciudad de noche", "Sol", "Gato" }, nodes.Select(node => Get<TMP_Text>(Node(node), "nameText").text));
            Assert.Equal(("El bosque", "Continuar mi historia"), (Get<TMP_Text>(changes, "storyTitleText").text, Get<TMP_Text>(changes, "continueButtonText").text));
            // Only the second header is shown, matching the stage being edited.
            Assert.Equal(new[] { false, true, false }, Get<GameObject[]>(changes, "headerSprites").Select(header => header.activeSelf));

            Person.Click(Node("goSomewhere"), "editButton");
            Assert.Equal(ViewKind.ScenarioCatalog, History.First());
            // From here the view's end messages go to the list, so the scenario catalog opened
            // above is the last view the navigator receives.
            var messages = Heard(changes);
            Person.Click(Node("findSomeone"), "editButton");
            // The character node prepares slot 1 for a character added through the changes.
            Assert.Equal((1, true), (Characters.nextSlotToAddIndex, Characters.isAddingThroughChanges));
            Person.Click(Node("findSomething"), "editButton");
            Assert.True(Elements.shouldReplaceFirstElement);
            Assert.Equal(new Enum[] { StoryChangesEndMessage.FoundSomeone, StoryChangesEndMessage.FoundSomething }, messages);
            Assert.NotNull(Person.WaitFor<ScenarioCatalogView>());

            changes = Open<StoryChangesView>(ViewKind.StoryChanges, "SecondStage");
            // The first remove only asks; the name stays until the confirmation is accepted in the
            // loop below.
            Person.Click(Node("findSomeone"), "removeButton");
            Person.WaitFor<ConfirmationScreenView>();
            Assert.Equal("Sol", Get<TMP_Text>(Node("findSomeone"), "nameText").text);
            foreach (var node in new[] { "findSomeone", "goSomewhere", "findSomething" })
            {
                // findSomeone's remove was already clicked above, so it only needs the
                // confirmation.
                if (node != "findSomeone") Person.Click(Node(node), "removeButton");
                Confirm();
                Assert.True(Person.WaitUntil(() => Get<GameObject>(Node(node), "emptyState").activeSelf));
            }
            // Removing the character also deletes Sol from the saved story, leaving Ana.
            Assert.Equal(new[] { "Ana" }, SavedStory.story_characters.Select(character => character.name));
            // With every node empty, the button text changes to continuing without changes.
            Assert.Equal("Continuar sin cambios", Get<TMP_Text>(changes, "continueButtonText").text);

            Person.Click(changes, "continueButton");
            Assert.Equal((ViewKind.ImmersiveStage, "SecondImmersiveStage"), (History.First(), State));
            // With no scenario or music chosen, stage 1 reuses stage 0's own objects.
            Assert.Same(Scenarios.scenariosPerStage[0], Scenarios.scenariosPerStage[1]);
            Assert.Same(Music.musicPerStage[0], Music.musicPerStage[1]);
            Assert.Null(Characters.addedCharacters[1]);
            Assert.Empty(Elements.elementsPerStage[1]);
        }

        [Fact]
        public void TheChangesShowTheStagesFirstElementWhenTheStageLeftNoneMarkedAsAddedThroughThem()
        {
            SaveStages(1);
            // As the stage leaves its elements when the author goes to another view from it.
            Elements.elementsPerStage[1] = new List<StageElement> { new StageElement { contentObject = Loaded<ElementContentData, ElementItemData>(App.Shared<ElementItemsDataList>(), 1) } };

            // The element is not marked as added through the changes, yet the node still names it.
            var changes = Open<StoryChangesView>(ViewKind.StoryChanges, "SecondStage");
            Assert.Equal("Gato", Get<TMP_Text>(Get<StoryChangesNode>(changes, "findSomething"), "nameText").text);
        }
    }
}
