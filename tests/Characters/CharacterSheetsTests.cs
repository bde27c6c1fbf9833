/*
 * Drives the character sheets screen of the new story "El bosque" through the shared steps of
 * CharacterTest, reaching the sheet's private fields through Host.Get. The first test adds animals
 * to slots 0 and 2, then fills the two sheets in turn. It checks the continue and download
 * buttons, the exported text file, the characters saved in the story and the reset that a
 * confirmed return makes. The second test loads the editor as the first stage would, for slot 1
 * alone, and checks that only that sheet is offered and that the add-character view comes next.
 */
using System.IO;
using System.Linq;
using PrivaNia.Example;
using PrivaNia.Presentation;
using PrivaNia.UI;
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.Characters
{
    public class CharacterSheetsTests : CharacterTest
    {
        /// <summary>
        /// Sheet reads the view's private characterSheet field on each call, and Field reads a
        /// named input of that sheet, so every use sees the sheet's current state.
        /// </summary>
        private static CharacterSheet Sheet(CharacterSheetsView sheets) => (CharacterSheet)Host.Get(sheets, "characterSheet");

        private static TMP_InputField Field(CharacterSheetsView sheets, string field) => (TMP_InputField)Host.Get(Sheet(sheets), field);

        [Fact]
        public void EachSheetNeedsANameContinueSavesThemDownloadExportsThemAndGoingBackResetsThem()
        {
            // Only slots 0 and 2 get characters, so the sheets belong to slot indexes 0 and 2, and
            // the story later saves them as "0" and "2".
            var slots = AddObject(AddObject(AtCharacterSlots(), 0), 2);
            Person.Click(slots, "continueButton");
            Person.Click(Person.WaitFor<VideoScreenView>(), "actionButton");
            var sheets = Person.WaitFor<CharacterSheetsView>();
            var continueButton = (Button)Host.Get(sheets, "continueButton");
            // With an empty sheet, continue is off; after a name and an age it turns on.
            Assert.False(continueButton.interactable);
            Person.Type(Sheet(sheets), "nameField", "Rex");
            Person.Type(Sheet(sheets), "ageField", "3");
            Assert.True(continueButton.interactable);
            Assert.False(((Button)Host.Get(sheets, "downloadButton")).interactable);
            Assert.Equal("Continuar con próximo personaje", ((TMP_Text)Host.Get(sheets, "continueButtonText")).text);

            Person.Click(sheets, "continueButton");
            // Moving on to the next sheet empties its name field and turns continue off again.
            Assert.Equal(("", false), (Field(sheets, "nameField").text, continueButton.interactable));
            Person.Type(Sheet(sheets), "nameField", "Rosa");
            // The save path ends with a separator; the download writes below it into "<story> -
            // Fichas de personajes/<slot> - <name>/Ficha de personaje.txt", here "El bosque …/2 -
            // Rosa/…".
            string folder = Path.Combine(Folder, "Fichas") + Path.DirectorySeparatorChar;
            StandaloneFileBrowser.SavePath = folder;
            Person.Click(sheets, "downloadButton");
            Assert.Contains("- Nombre: Rosa", File.ReadAllText(Path.Combine(folder, "El bosque - Fichas de personajes", "2 - Rosa", "Ficha de personaje.txt")));
            Person.Click(sheets, "continueButton");
            Assert.NotNull(Person.WaitFor<ScenarioCatalogView>());
            // Rosa's age was never typed, so it is saved as an empty string, while Rex keeps "3".
            Assert.Equal(new[] { ("0", "Rex", "3"), ("2", "Rosa", "") }, SavedStory.story_characters.Select(c => (c.slot_index, c.name, c.age)));

            // Returning from the catalog reopens the sheets on the first one, which still holds
            // "Rex".
            Person.Click(Person.WaitFor<ScenarioCatalogView>(), "returnButton");
            sheets = Person.WaitFor<CharacterSheetsView>();
            Assert.Equal("Rex", Field(sheets, "nameField").text);
            Person.Click(sheets, "returnButton");
            Confirm();
            Assert.NotNull(Person.WaitFor<AddCharacterView>());
            // After the confirmed return, both added characters remain but their sheet names are
            // null.
            Assert.Equal(new string[] { null, null }, Characters.addedCharacters.Where(c => c != null).Select(c => c.sheetData.name));
        }

        [Fact]
        public void FromTheStageTheNewCharactersSheetAloneIsFilledSavedAndTheStageComesBack()
        {
            AtCharacterSlots();
            // Before the editor loads, the hand-on marks single-sheet editing and sets the next
            // slot to 1.
            LoadFromStage(ViewKind.CharacterEditor, characters => (characters.isEditingSingleSheet, characters.nextSlotToAddIndex) = (true, 1));
            SaveAnimal(Person.WaitFor<CharacterEditorView>());
            var sheets = Person.WaitFor<CharacterSheetsView>();
            // Of the four selector buttons, only slot 1's is active.
            Assert.Equal(new[] { false, true, false, false }, ((CharacterSheetSelectorButton[])Host.Get(sheets, "characterSelectorButtons")).Select(b => b.gameObject.activeSelf));

            Person.Type(Sheet(sheets), "nameField", "Rex");
            Person.Click(sheets, "continueButton");
            Assert.NotNull(Person.WaitFor<AddCharacterView>());
            Assert.Equal(ViewKind.AddCharacter, History.First());
            // The story holds one character, in slot "1" with the name "Rex".
            Assert.Equal(("1", "Rex"), SavedStory.story_characters.Select(c => (c.slot_index, c.name)).Single());
        }
    }
}
