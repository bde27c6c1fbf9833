/*
 * Calls the online authenticator, story saver, loader and exporter, and the communication manager,
 * against the server with the example data, and checks what their callbacks receive. Answer waits
 * for the replies and runs a frame, so results are asserted only after it, and several calls may
 * share one Answer. A registration or SignIn first gives the later calls a token.
 */
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Communication;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using PrivaNia.Communication.Responses;
using PrivaNia.DataHandling.Online;
using PrivaNia.Example;
using Proyecto26;
using UnityEngine;
using Xunit;

namespace PrivaNia.Tests.Server
{
    public class OnlineTests : ServerTest
    {
        private readonly StorySaverOnline saver = new StorySaverOnline();
        private readonly StoryLoaderOnline loader = new StoryLoaderOnline();

        /// <summary>
        /// Returns the story the success callback received, or null if none was set.
        /// </summary>
        private Story NewStory(int activityId)
        {
            Story story = null;
            saver.SaveStory("Nueva historia", activityId, s => story = s, null);
            Answer();
            return story;
        }

        [Fact]
        public void RegisteringOrLoggingInOnlineSendsTheTokenOnLaterCallsAndAWrongNameCodeReachesTheErrorCodeAndAnUnservedLoginTheError()
        {
            var authenticator = new AuthenticatorOnline();
            UserRegisterResponse registered = null;
            authenticator.Register("José", r => registered = r, null);
            Answer();
            // The name code is the lowered, unaccented name plus four digits.
            Assert.Matches("^jose[0-9]{4}$", registered.register.name_code);

            UserLoginResponse login = null;
            string errorCode = null;
            // An unknown name code reaches the error-code callback, and the success callback stays
            // unset.
            authenticator.Login("nadie0000", r => login = r, e => errorCode = e, null);
            Answer();
            Assert.Null(login);
            Assert.Contains("does not belong to any user", errorCode);

            // Clearing the headers drops the token from registering. The story listed afterwards
            // belongs to the registered user, so the login sent its own token.
            RestClient.DefaultRequestHeaders.Clear();
            authenticator.Login(registered.register.name_code, r => login = r, null, null);
            Answer();
            Assert.Equal("José", login.login.name);
            NewStory(-1);
            List<Story> stories = null;
            loader.GetStories(s => stories = s, null);
            Answer();
            Assert.Equal(registered.register.name_code, Assert.Single(stories).student.name_code);

            System.Exception failure = null;
            // With URLs under a path the server does not serve, the login fails. The last callback
            // receives the HTTP status as the message.
            Host.Set(UrlsManager.Instance, "urlsData", App.Urls(Server.Url + "/v2"));
            authenticator.Login(registered.register.name_code, null, null, e => failure = e);
            Answer();
            Assert.Equal("HTTP/1.1 404 Not Found", failure.Message);
        }

        [Fact]
        public void StoriesTheirPhasesAndPhaseImagesArePostedUpdatedReadAndDeleted()
        {
            SignIn();
            Story story = NewStory(1);
            Assert.Equal("BOSQUE1", story.activity.code);

            bool renamed = false;
            // The rename is not awaited on its own; its reply comes with the phase save's.
            saver.UpdateStory(story.id, "El bosque", () => renamed = true, null);
            var request = new PhaseRequest
            {
                story_id = story.id, stage_id = 2, text = "Había una vez",
                assets = new[] { new PhaseAsset { asset_id = 1, scale = 1.5f } },
                characters = new[] { new PhaseCharacter { story_character_id = 3, left_hand_rotation = 30f } },
            };
            Phase phase = null;
            saver.SavePhase(request, p => phase = p, null);
            Answer();
            request.text = "Había una vez un bosque";
            // The update is queued only after an Answer, because it needs the saved phase's id.
            // The image update likewise needs the image id.
            saver.UpdatePhase(phase.id, request, p => phase = p, null);
            PhaseImage image = null;
            saver.SavePhaseImage(story.id, phase.id, new byte[] { 1, 2, 3 }, "etapa.png", i => image = i, null);
            Answer();
            saver.UpdatePhaseImage(image.id, story.id, phase.id, new byte[] { 4, 5 }, "etapa.png", i => image = i, null);
            Answer();

            List<Story> stories = null;
            Phase read = null;
            loader.GetStories(s => stories = s, null);
            loader.GetPhase(phase.id, p => read = p, null);
            Answer();
            Assert.True(renamed);
            Assert.Equal("El bosque", Assert.Single(stories).name);
            // The image becomes the story's thumbnail, and its file holds the updated bytes rather
            // than the first ones.
            Assert.Equal(image.file_url, stories[0].thumbnail_url);
            Assert.Equal(new byte[] { 4, 5 }, Download(image.file_url));
            // Stage 2 is read back with its name from the data file, together with the asset scale
            // and hand rotation that were sent.
            Assert.Equal(("Había una vez un bosque", "Playa", 1.5f, 30f), (read.text, read.stage.name, read.assets[0].scale, read.characters[0].left_hand_rotation));
            Assert.Equal(image.id, Assert.Single(read.images).id);

            bool deleted = false;
            saver.DeleteStory(story.id, () => deleted = true, null);
            Answer();
            loader.GetStories(s => stories = s, null);
            Answer();
            Assert.True(deleted);
            Assert.Empty(stories);
        }

        [Fact]
        public void StoryCharactersGoAsFormsWithTwoImagesAndObjectivesAreKeptWithTheStory()
        {
            SignIn();
            Story story = NewStory(-1);
            var request = new StoryCharacterRequest
            {
                name = "Lobo", age = "7", slot_index = 2, character_contexture_id = 1, character_head_id = 1,
                thumb = new byte[] { 1 }, thumb_file_name = "thumb.png", icon = new byte[] { 2 }, icon_file_name = "icon.png",
            };
            StoryCharacter character = null;
            saver.SaveStoryCharacter(request, story.id, c => character = c, null);
            Answer();
            // slot_index comes back as the string "2". The icon download returns the icon's bytes.
            Assert.Equal(("Lobo", "2", "Cabeza 1"), (character.name, character.slot_index, character.character_head.name));
            Assert.Equal(new byte[] { 2 }, Download(character.icon_url));

            request.name = "Loba";
            // An empty age in the update leaves the earlier age 7 in place, while the name changes
            // and the newly set body appears.
            request.age = "";
            request.character_body_id = 1;
            bool updated = false, objectiveSaved = false;
            saver.UpdateStoryCharacter(character.id, request, story.id, () => updated = true, null);
            saver.SaveStoryObjective(story.id, 4, () => objectiveSaved = true, null);
            Answer();
            GetStoryCharactersResponse characters = null;
            GetStoryResponse read = null;
            Manager.GetStoryCharacters(r => characters = r, null);
            Manager.GetStory(story.id, r => read = r, null);
            Answer();
            Assert.True(updated && objectiveSaved);
            var kept = Assert.Single(characters.story_characters);
            Assert.Equal(("Loba", "7", "Cuerpo 1"), (kept.name, kept.age, kept.character_body.name));
            Assert.Equal(4, Assert.Single(read.story.story_objectives).objective_id);

            bool deleted = false;
            saver.DeleteStoryCharacter(character.id, story.id, () => deleted = true, null);
            Answer();
            Manager.GetStoryCharacters(r => characters = r, null);
            Answer();
            Assert.True(deleted);
            Assert.Empty(characters.story_characters);
        }

        [Fact]
        public void TheActivitiesCharacterPartsStagesAssetsAndAchievementsComeFromTheServer()
        {
            SignIn();
            GetActivitiesResponse activities = null;
            Activity activity = null;
            bool noActivity = false;
            var lists = new List<IGetItemsResponse>();
            GetAssetResponse asset = null;
            Manager.GetActivities(r => activities = r, null);
            loader.GetActivity(2, a => activity = a, null);
            // Activity 9 is not served, so only the third callback runs.
            loader.GetActivity(9, null, () => noActivity = true);
            // All five list calls add to one list, so five responses are expected, each non-empty.
            Manager.GetCharacterBodies(lists.Add, null);
            Manager.GetCharacterFaces(lists.Add, null);
            Manager.GetCharacterHeads(lists.Add, null);
            Manager.GetStages(lists.Add, null);
            Manager.GetAssets(lists.Add, null);
            Manager.GetAsset(2, r => asset = r, null);
            Manager.PostStudentAchievement(2, null, null);
            Answer();
            GetStudentAchievementsResponse achievements = null;
            // The achievement posted in the first batch is read back in a second Answer, as the
            // single achievement with id 2.
            Manager.GetStudentAchievements(r => achievements = r, null);
            Answer();

            Assert.NotEmpty(activities.activities);
            Assert.Equal(2, activity.id);
            Assert.True(noActivity);
            Assert.Equal(5, lists.Count);
            Assert.All(lists, r => Assert.NotEmpty(r.ResponseItems));
            Assert.Equal(2, asset.asset.id);
            Assert.Equal(2, Assert.Single(achievements.achievements).id);
        }

        [Fact]
        public void TheExportsOpenTheServersAddressesForTheStoryAndItsCharacterSheets()
        {
            SignIn();
            int id = NewStory(-1).id;
            var exporter = new ContentExporterOnline();
            exporter.ExportStoryContent(id);
            exporter.ExportStoryText(id);
            exporter.ExportCharacterSheets(id);

            // Each export opens one server address in call order: the story's zip, its text as
            // PDF, and the character sheets PDF under story_characters.
            Assert.Equal(new[] { $"{Server.Url}/api/stories/{id}/zip", $"{Server.Url}/api/stories/{id}/pdf", $"{Server.Url}/api/story_characters/{id}/pdf" }, Application.OpenedUrls);
        }
    }
}
