using System;
using PrivaNia.Communication.Requests;
using PrivaNia.DataHandling;
using UnityEngine;
using Xunit;

namespace PrivaNia.Tests.Stories
{
    /// <summary>
    /// The offline stories of a user signed in as the login screen signs her in, through the
    /// savers, loaders and exporters that the program's factories hand out.
    /// </summary>
    public abstract class StoryTest : AppTest
    {
        protected static IStorySaver Saver => DataSavingUtility.CreateStorySaverForPlatform();
        protected static IStoryLoader Loader => DataSavingUtility.CreateStoryLoaderForPlatform();
        protected static DatabaseTranslationManager Translation => DatabaseTranslationManager.Instance;

        /// <summary>Registers a user and logs her in through the offline authenticator.</summary>
        protected static string SignIn(string name)
        {
            var authenticator = AuthenticatorCreator.GetAuthenticator();
            string nameCode = null;
            authenticator.Register(name, response => nameCode = response.register.name_code, _ => Fail());
            authenticator.Login(nameCode, _ => { }, _ => Fail(), _ => Fail());
            return nameCode;
        }

        /// <summary>What a call gives its output; it must answer at once and without error.</summary>
        protected static T Answer<T>(Action<Action<T>, Action> call)
        {
            T result = default;
            bool answered = false;
            call(value => { result = value; answered = true; }, Fail);
            Assert.True(answered);
            return result;
        }

        protected static void Done(Action<Action, Action> call) => Answer<bool>((output, error) => call(() => output(true), error));

        protected static void Fail() => Assert.Fail("The call answered with an error.");

        protected static byte[] Png(int width, int height) => new Texture2D(width, height).EncodeToPNG();

        /// <summary>A character in slot 1 with its two pictures, as the character editor saves one.</summary>
        protected static StoryCharacterRequest CharacterRequest(int storyId, string name) => new StoryCharacterRequest
        {
            story_id = storyId, name = name, slot_index = 1, character_contexture_id = 101,
            character_head_id = 121, character_face_id = 121, character_body_id = 121, character_expression_id = 100,
            thumb = Png(2, 2), icon = Png(1, 1),
            thumb_file_name = $"character_full_body_{storyId}_1.png", icon_file_name = $"character_thumbnail_{storyId}_1.png",
        };
    }
}
