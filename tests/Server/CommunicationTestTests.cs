/*
 * Exercises the communication test harness against the server. Press fills one parameters field,
 * calls a button's method and waits for the answer, and the output field is then read as JSON or
 * as error text. The calls run in order because later ones use the story the post created.
 */
using System;
using System.Linq;
using PrivaNia.Communication.Responses;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.Server
{
    public class CommunicationTestTests : ServerTest
    {
        [Fact]
        public void EachButtonSendsItsFieldsParametersAndWritesTheReplyOrTheErrorAndAMissingParameterIsNotSent()
        {
            var harness = Make<Tests.CommunicationTest>("Communication Test", c => Host.Wire(c));
            string Output() => ((Text)Host.Get(harness, "outputTextField")).text;
            // A null field leaves every field as it is, for buttons that take no parameters.
            void Press(Action button, string field = null, string parameters = null)
            {
                if (field != null) ((InputField)Host.Get(harness, field)).text = parameters;
                button();
                Answer();
            }

            Press(harness.Login, "loginParametersField", "nadie0000");
            Assert.Contains("does not belong to any user", Output());
            Press(harness.Register, "registerParametersField", "Ana");
            Assert.Equal("Ana", JsonUtility.FromJson<UserRegisterResponse>(Output()).register.name);
            // The parameters give a story name and an activity id. Activity 2 comes back with the
            // code PLAYA22.
            Press(harness.PostStory, "postStoryParametersField", "Cuento, 2");
            var story = JsonUtility.FromJson<PostStoryResponse>(Output()).story;
            Assert.Equal(("Cuento", "PLAYA22"), (story.name, story.activity.code));

            ((InputField)Host.Get(harness, "deleteStoryParametersField")).text = "";
            // An empty id throws a FormatException, so no answer is awaited.
            Assert.Throws<FormatException>(harness.DeleteStory);
            Press(harness.GetStories);
            Assert.Equal(story.id, JsonUtility.FromJson<GetStoriesResponse>(Output()).stories.Single().id);
            Press(harness.DeleteStory, "deleteStoryParametersField", story.id.ToString());
            Assert.Equal("DELETE operation performed successfuly.", Output());
            Press(harness.GetActivity, "getActivityParametersField", "7");
            // Activity 7 is not served, so the output is the HTTP status line.
            Assert.Equal("HTTP/1.1 404 Not Found", Output());

            foreach (Action button in new Action[] { harness.GetActivities, harness.GetStoryCharacters, harness.GetCharacterBodies, harness.GetCharacterFaces, harness.GetCharacterHeads, harness.GetStages })
            {
                Press(button);
                Assert.Contains("\"success\": true", Output());
            }
        }
    }
}
