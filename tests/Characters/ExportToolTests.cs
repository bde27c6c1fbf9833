/*
 * Tests the export tool with an adult in slot 0 and an animal in slot 2 that is named "Rex" as its
 * sheet would name it. After loading, the first character is selected. Picking the sad expression
 * puts that face sprite on its figure, and picking slot 2's icon selects the animal, shows only
 * its figure and hides the expression panel. Taking a photo shows the preview and discarding hides
 * it. Taking and saving writes "Rex.png" to the chosen folder and opens it.
 */
using System.IO;
using System.Linq;
using PrivaNia.CharacterExportTool;
using PrivaNia.Example;
using PrivaNia.Presentation;
using SFB;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.Characters
{
    public class ExportToolTests : CharacterTest
    {
        [Fact]
        public void ACharacterOfTheStoryIsPickedWithAnExpressionPhotographedAndItsPhotoSavedOrDiscarded()
        {
            AddObject(AddAdult(AtCharacterSlots(), 0), 2);
            Characters.addedCharacters[2].sheetData.name = "Rex"; // as its sheet names it
            Load(ViewKind.ExportTool);
            var tool = Person.WaitFor<ExportToolView>();
            var loader = (ExportToolCharacterLoader)Host.Get(tool, "characterLoader");
            // The spawned figures line up with the slots, so figures[0] is the adult and
            // figures[2] is the animal.
            var (adult, figures) = (Characters.addedCharacters[0], (GameObject[])Host.Get(loader, "spawnedCharacters"));
            Assert.Same(adult, loader.GetSelectedCharacterData());

            Person.Click(((Button[])Host.Get(loader, "expressionButtons"))[(int)CharacterExpression.Sad]);
            Assert.Same(adult.face.content.facialExpressions[(int)CharacterExpression.Sad], figures[0].GetComponentInChildren<CharacterBody>().Face.sprite);
            // The icon buttons are indexed by slot too; index 2 selects the animal.
            Person.Click((Button)Host.Get(((Component[])Host.Get(loader, "characterIconButton"))[2], "characterFaceButton"));
            Assert.Same(Characters.addedCharacters[2], loader.GetSelectedCharacterData());
            Assert.Equal((false, true), (figures[0].activeSelf, figures[2].activeSelf));
            // With the animal selected, the expression panel is hidden.
            Assert.False(((GameObject)Host.Get(loader, "expressionButtonsPanel")).activeSelf);

            // Finds a photo button by its object name, among inactive ones too; Single requires
            // exactly one such button.
            Button PhotoButton(string name) => tool.GetComponentsInChildren<Button>(true).Single(button => button.name == name);
            var preview = (GameObject)Host.Get(tool.GetComponentInChildren<TakePhoto>(), "previewPanel");
            Person.Click(PhotoButton("Tomar foto"));
            Assert.True(preview.activeSelf);
            Person.Click(PhotoButton("Descartar"));
            Assert.False(preview.activeSelf);
            // CreateDirectory returns the folder's info, and its full path becomes the save path.
            string folder = Directory.CreateDirectory(Path.Combine(Folder, "Fotos")).FullName;
            StandaloneFileBrowser.SavePath = folder;
            Person.Click(PhotoButton("Tomar foto"));
            Person.Click(PhotoButton("Guardar"));
            Assert.Empty(Host.Errors);
            // The file takes the selected character's sheet name, "Rex", and is opened once saved.
            Assert.Equal(Path.Combine(folder, "Rex.png"), Application.OpenedUrls.Single());
            // The saved bytes equal the PNG of a blank 320×480 texture, the size of the photo in
            // this host.
            Assert.Equal(new Texture2D(320, 480).EncodeToPNG(), File.ReadAllBytes(Path.Combine(folder, "Rex.png")));

            Person.Click(tool, "returnButton");
            Assert.NotNull(Person.WaitFor<AddCharacterView>());
        }
    }
}
