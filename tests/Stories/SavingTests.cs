using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using UnityEngine;
using Xunit;

namespace PrivaNia.Tests.Stories
{
    public class SavingTests : StoryTest
    {
        [Fact]
        public void StoriesAreSavedRenamedListedForTheirUserAndDeletedWithAllTheyHold()
        {
            SignIn("Luis");
            // Luis's story is saved under another user and must not appear in Ana's list.
            Answer<Story>((o, e) => Saver.SaveStory("La cueva", -1, o, e));
            // The returned name code names the user's folder under the persistent data path.
            string nameCode = SignIn("Ana");
            var saver = Saver;
            var kept = Answer<Story>((o, e) => saver.SaveStory("El bosque", -1, o, e));
            var deleted = Answer<Story>((o, e) => saver.SaveStory("La playa", -1, o, e));
            Done((o, e) => saver.UpdateStory(kept.id, "El bosque encantado", o, e));
            // The deleted story holds a stage, an image and a character, so deleting it has files
            // to remove.
            var phase = Answer<Phase>((o, e) => saver.SavePhase(new PhaseRequest { story_id = deleted.id }, o, e));
            var image = Answer<PhaseImage>((o, e) => saver.SavePhaseImage(deleted.id, phase.id, Png(2, 2), "playa.png", o, e));
            var character = Answer<StoryCharacter>((o, e) => saver.SaveStoryCharacter(CharacterRequest(deleted.id, "Ana"), deleted.id, o, e));

            Done((o, e) => saver.DeleteStory(deleted.id, o, e));

            var stories = Answer<List<Story>>(Loader.GetStories);
            Assert.Equal(new[] { (kept.id, "El bosque encantado") }, stories.Select(s => (s.id, s.name)));
            // Stories keep their files in "story_" plus the id under the user's folder.
            Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, nameCode, "story_" + deleted.id)));
            Assert.False(File.Exists(image.file_url) || File.Exists(character.thumb_url) || File.Exists(character.icon_url));
        }

        [Fact]
        public void StagesAreSavedUpdatedAndReadBackWithTheirImageAndTheFirstStagesImageIsTheStorysThumbnail()
        {
            SignIn("Ana");
            var saver = Saver;
            var story = Answer<Story>((o, e) => saver.SaveStory("El bosque", -1, o, e));
            var request = new PhaseRequest
            {
                story_id = story.id, stage_id = 101, music_asset_id = 102, order = 0, text = "Había una vez",
                assets = new[] { new PhaseAsset { asset_id = 103, position_x = 2 } },
                characters = new[] { new PhaseCharacter { story_character_id = 7, expression_id = 101 } },
            };
            var first = Answer<Phase>((o, e) => saver.SavePhase(request, o, e));
            request.text = "Érase una vez";
            // The update replaces the text; the reading below must give the new one.
            Answer<Phase>((o, e) => saver.UpdatePhase(first.id, request, o, e));
            var image = Answer<PhaseImage>((o, e) => saver.SavePhaseImage(story.id, first.id, Png(2, 2), story.id + "_0.png", o, e));
            // Updating the image keeps its id but replaces its bytes, so Png(3, 3) is read back.
            Answer<PhaseImage>((o, e) => saver.UpdatePhaseImage(image.id, story.id, first.id, Png(3, 3), story.id + "_0.png", o, e));
            // A stage saved with no text reads back as an empty string, not null.
            var second = Answer<Phase>((o, e) => saver.SavePhase(new PhaseRequest { story_id = story.id, order = 1 }, o, e));
            Answer<PhaseImage>((o, e) => saver.SavePhaseImage(story.id, second.id, Png(2, 2), story.id + "_1.png", o, e));

            var read = Answer<Phase>((o, e) => Loader.GetPhase(first.id, o, e));
            Assert.Equal(("Érase una vez", 101, 102, 103, 2f, 7, 101), (read.text, read.stage.id, read.music_asset_id,
                read.assets[0].asset_id, read.assets[0].position_x, read.characters[0].story_character_id, read.characters[0].expression_id));
            Assert.Equal(image.id, read.images.Single().id);
            Assert.Equal(Png(3, 3), File.ReadAllBytes(read.images[0].file_url));
            var saved = Answer<List<Story>>(Loader.GetStories).Single();
            // The story's thumbnail is the image of the first stage, not of the latest one.
            Assert.Equal(read.images[0].file_url, saved.thumbnail_url);
            Assert.Equal(new[] { (first.id, "Érase una vez"), (second.id, "") }, saved.story_phase.Select(p => (p.id, p.text)));
        }

        [Fact]
        public void StoryCharactersAreSavedUpdatedAndDeletedWithTheirTwoImagesAndUnlockedObjectivesAreRecorded()
        {
            SignIn("Ana");
            var saver = Saver;
            var story = Answer<Story>((o, e) => saver.SaveStory("El bosque", -1, o, e));
            var request = CharacterRequest(story.id, "Ana");
            var character = Answer<StoryCharacter>((o, e) => saver.SaveStoryCharacter(request, story.id, o, e));
            request.name = "Ana María";
            // Only the thumbnail changes. The icon keeps the bytes from the original request.
            request.thumb = Png(3, 3);
            Done((o, e) => saver.UpdateStoryCharacter(character.id, request, story.id, o, e));
            Done((o, e) => saver.SaveStoryObjective(story.id, 104, o, e));

            var saved = Answer<List<Story>>(Loader.GetStories).Single();
            var stored = saved.story_characters.Single();
            // The slot index is read back as the string "1". Head and expression ids come from the
            // request CharacterRequest builds.
            Assert.Equal((character.id, "Ana María", "1", 121, 100), (stored.id, stored.name, stored.slot_index, stored.character_head.id, stored.character_expression.id));
            Assert.Equal(Png(3, 3), File.ReadAllBytes(stored.thumb_url));
            Assert.Equal(Png(1, 1), File.ReadAllBytes(stored.icon_url));
            Assert.Equal((104, story.id), (saved.story_objectives.Single().objective_id, saved.story_objectives[0].story_id));

            Done((o, e) => saver.DeleteStoryCharacter(character.id, story.id, o, e));
            Assert.Empty(Answer<List<Story>>(Loader.GetStories).Single().story_characters);
            // Deleting a character also removes both of its image files.
            Assert.False(File.Exists(stored.thumb_url) || File.Exists(stored.icon_url));
        }

        [Fact]
        public void AnImageThatCannotBeReadGivesNoSprite()
        {
            // The sprite starts out non-null, so a null afterwards proves the callback set it.
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            bool answered = false;

            // Nothing was written at this path, so no image can be read from it.
            ImageDownloadUtility.GetSprite(Path.Combine(Folder, "nada.png"), s => { sprite = s; answered = true; });

            Assert.True(Host.RunUntil(() => answered));
            Assert.Null(sprite);
        }
    }
}
