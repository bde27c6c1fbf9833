/*
 * Checks the character slots view of a new story through the shared steps of CharacterTest.
 * Continue works only while a slot holds a character. Edit opens the object editor for that slot,
 * and a confirmed remove deletes the character from the saved story and shows the slot empty
 * again. A confirmed return goes back to the story namer and nulls every added character. A last
 * check sets the character list to null, reloads the view and still adds a character to slot 3.
 */
using System.Linq;
using PrivaNia.Example;
using PrivaNia.Presentation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.Characters
{
    public class CharacterSlotsTests : CharacterTest
    {
        [Fact]
        public void ASlotOpensTheEditorForItRemovingDeletesItsCharacterAndGoingBackClearsThemAll()
        {
            var slots = AtCharacterSlots();
            var continueButton = (Button)Host.Get(slots, "continueButton");
            // No slot holds a character yet, so continue is off.
            Assert.False(continueButton.interactable);

            slots = AddObject(slots, 1);
            continueButton = (Button)Host.Get(slots, "continueButton");
            Assert.True(continueButton.interactable);
            Assert.Equal("1", SavedStory.story_characters.Single().slot_index);
            // The slot's thumbnail shows the very sprite object of the character added there.
            Assert.Same(Characters.addedCharacters[1].thumbnailSprite, ((Image)Host.Get(Slot(slots, 1), "thumbnailImage")).sprite);

            // The edit button sets the next slot to that slot's index. The object editor shows
            // because the character was saved as an animal through it.
            var editor = Open(slots, 1, "editCharacterButton");
            Assert.Equal(1, Characters.nextSlotToAddIndex);
            Assert.True(Shows(editor, CharacterEditorScreen.ObjectEditor));
            // Leaving the editor asks for confirmation before the slots come back.
            Person.Click(Return(editor));
            Confirm();
            slots = Person.WaitFor<AddCharacterView>();

            Person.Click(Slot(slots, 1), "removeCharacterButton");
            Confirm();
            continueButton = (Button)Host.Get(slots, "continueButton");
            // Continue is polled rather than read at once; the assert needs it to turn off within
            // the wait.
            Assert.True(Person.WaitUntil(() => !continueButton.interactable));
            Assert.Empty(SavedStory.story_characters);
            Assert.True(((GameObject)Host.Get(Slot(slots, 1), "emptyPreview")).activeSelf);

            slots = AddObject(slots, 2);
            Person.Click(slots, "returnButton");
            // The return asks with this exact prompt before leaving.
            Assert.Equal("¿Quieres dejar los personajes y volver?", ((TMP_Text)Host.Get(Person.WaitFor<ConfirmationScreenView>(), "descriptionField")).text);
            Confirm();
            Assert.NotNull(Person.WaitFor<StoryNamerView>());
            Assert.All(Characters.addedCharacters, Assert.Null);

            // With the list nulled, loading the view must rebuild it: slot 3 gets its character,
            // and slot 0 stays empty.
            Characters.addedCharacters = null;
            Load(ViewKind.AddCharacter);
            slots = AddObject(Person.WaitFor<AddCharacterView>(), 3);
            Assert.True(((GameObject)Host.Get(Slot(slots, 0), "emptyPreview")).activeSelf);
            Assert.NotNull(Characters.addedCharacters[3]);
        }
    }
}
