/*
 * Tests of the content exporter that the program's factory hands out, with the save dialog's
 * answer set through StandaloneFileBrowser.SavePath. The first test saves a story with three
 * stages, each with a scenario, music, an element, a text and a picture, plus one character. It
 * then runs all four exports and compares the whole tree of written files, their text and bytes,
 * and the paths opened afterwards. The second sets the dialog's path to "cancel" and checks that
 * nothing is written or opened and no error is logged.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using PrivaNia.DataHandling;
using PrivaNia.Example;
using PrivaNia.Presentation;
using SFB;
using UnityEngine;
using Xunit;

namespace PrivaNia.Tests.Stories
{
    public class ExportTests : StoryTest
    {
        [Fact]
        public void AStorysContentTextAndCharacterSheetsAndAPictureAreExportedWhereTheDialogSaysAndOpened()
        {
            StartApp();
            Person.WaitFor<LoginView>();
            SignIn("Ana");
            var saver = Saver;
            var story = Answer<Story>((o, e) => saver.SaveStory("El bosque", -1, o, e));
            // parts and texts line up by index: stage i's folder is parts[i] and its saved text is
            // texts[i].
            string[] parts = { "1 - Aquí comienza", "2 - Algo sucede", "3 - Aquí termina" }, texts = { "Había una vez", "Todo cambió", "Fin" };
            string folder = Path.Combine(Folder, "Exportado"), content = Path.Combine(folder, "El bosque - Elementos de la historia");
            // Paths are relative to folder. Each stage adds six more, so 3 + 3 × 6 = 21 files are
            // expected in all.
            var expected = new List<string> { "Ana.png", "El bosque - Fichas de personajes/1 - Ana/Ana.png", "El bosque - Fichas de personajes/1 - Ana/Ficha de personaje.txt" };
            for (int i = 0; i < 3; i++)
            {
                // Stage i uses scenario i % 2, so stages 0 and 2 share the first scenario; music
                // and element are each the i-th.
                var (scenario, music, element) = (Content.Items<ScenarioItemData>()[i % 2], Content.Items<MusicItemData>()[i], Content.Items<ElementItemData>()[i]);
                var request = new PhaseRequest
                {
                    story_id = story.id, order = i, text = texts[i], stage_id = Content.DatabaseId(scenario.id), music_asset_id = Content.DatabaseId(music.id),
                    assets = new[] { new PhaseAsset { asset_id = Content.DatabaseId(element.id) } },
                };
                var phase = Answer<Phase>((o, e) => saver.SavePhase(request, o, e));
                // Stage i's picture is a PNG i + 1 pixels wide and 1 high, so stage 1's is the 2
                // by 1 image compared byte for byte below.
                Answer<PhaseImage>((o, e) => saver.SavePhaseImage(story.id, phase.id, Png(i + 1, 1), $"{story.id}_{i}.png", o, e));
                expected.AddRange(new[] { $"Escenario/{scenario.name}.png", $"Ambiente sonoro/{music.name}.wav", $"Objetos/{element.name}/{element.name}.png", $"Objetos/{element.name}/{element.name}.wav" }
                    .Select(file => $"El bosque - Elementos de la historia/{parts[i]}/{file}")
                    .Concat(new[] { "Texto.txt", "Captura.png" }.Select(file => $"El bosque - Historia/{parts[i]}/{file}")));
            }
            Answer<StoryCharacter>((o, e) => saver.SaveStoryCharacter(CharacterRequest(story.id, "Ana"), story.id, o, e));
            StandaloneFileBrowser.SavePath = folder + Path.DirectorySeparatorChar;

            var exporter = ContentExporterCreator.GetContentExporter();
            exporter.ExportStoryContent(story.id);
            exporter.ExportStoryText(story.id);
            exporter.ExportCharacterSheets(story.id);
            Assert.True(exporter.ExportCharacterImage(Png(2, 2), "Ana"));

            // The wait lasts until at least the expected number of files exists; the five extra
            // frames give any further write time to land, so a stray file would fail the exact
            // comparison.
            Assert.True(Host.RunUntil(() => Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Length >= expected.Count));
            Host.RunFrames(5);
            // Both lists are sorted, so the order in which the exports write does not matter.
            Assert.Equal(expected.OrderBy(f => f), Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(folder, f)).OrderBy(f => f));
            Assert.Equal(texts, parts.Select(part => File.ReadAllText(Path.Combine(folder, "El bosque - Historia", part, "Texto.txt"))));
            Assert.Equal(Png(2, 1), File.ReadAllBytes(Path.Combine(folder, "El bosque - Historia", parts[1], "Captura.png")));
            Assert.Contains("- Nombre: Ana", File.ReadAllText(Path.Combine(folder, "El bosque - Fichas de personajes", "1 - Ana", "Ficha de personaje.txt")));
            // Each export opens what it wrote: the three top folders and the character picture.
            Assert.Equal(new[] { "El bosque - Elementos de la historia", "El bosque - Fichas de personajes", "El bosque - Historia", "Ana.png" }.Select(f => Path.Combine(folder, f)).OrderBy(f => f),
                Application.OpenedUrls.OrderBy(f => f));
        }

        [Fact]
        public void ACancelledSaveDialogExportsNothing()
        {
            SignIn("Ana");
            var story = Answer<Story>((o, e) => Saver.SaveStory("El bosque", -1, o, e));
            StandaloneFileBrowser.SavePath = "cancel";

            var exporter = ContentExporterCreator.GetContentExporter();
            exporter.ExportStoryContent(story.id);
            exporter.ExportStoryText(story.id);
            exporter.ExportCharacterSheets(story.id);
            // With the dialog cancelled, the character picture export reports false.
            Assert.False(exporter.ExportCharacterImage(Png(2, 2), "Ana"));
            Host.RunFrames(3);

            Assert.Empty(Application.OpenedUrls);
            // Only the Persistent folder may be left in the test folder, so none of the four
            // exports wrote anything.
            Assert.Equal(new[] { "Persistent" }, Directory.GetFileSystemEntries(Folder).Select(Path.GetFileName));
            Assert.Empty(Host.Errors);
        }
    }
}
