/*
 * Checks the story starter's activity search against the server with the example data. A known
 * code fills the activity details screen, and using it opens the story namer with the activity
 * linked. A search sent to an unserved address ends on the connection error.
 */
using System;
using System.IO;
using PrivaNia.Communication;
using PrivaNia.Example;
using PrivaNia.Presentation;
using PrivaNia.UI;
using Proyecto26;
using TMPro;
using UnityEngine;
using Xunit;

namespace PrivaNia.Tests.Server
{
    public class StoryStarterTests : AppTest
    {
        [Fact]
        public void AKnownActivityCodeShowsTheActivitysDetailsAndStartsTheStoryLinkedToIt()
        {
            using var server = new Stubs.AppServer(0, Path.Combine(AppContext.BaseDirectory, "data.json"));
            var starter = AtStoryStarter(server);
            var details = (ActivityDetailsView)Host.Get(starter, "activityDetailsView");

            Person.Type(starter, "activityCodeInputField", "PLAYA22");
            Person.Click(starter, "viewActivityButton");
            var title = (TMP_Text)Host.Get(details, "titleField");
            // Each check pumps pending answers until the details title shows the activity's name.
            Assert.True(Person.WaitUntil(() => RestClient.WaitForResponses() && title.text == "Un día en la playa"));
            // The details screen is found by indexing the starter's screens with the
            // ActivityDetails value.
            Assert.True(((GameObject[])Host.Get(starter, "screens"))[(int)StoryStarterScreen.ActivityDetails].activeSelf);
            Assert.Equal("Luis Pérez", ((TMP_Text)Host.Get(details, "teacherNameField")).text);

            Person.Click(starter, "useActivityButton");
            Assert.NotNull(Person.WaitFor<StoryNamerView>());
            // The edited story keeps the activity's id 2 as its link, and the shared activity data
            // keeps its code.
            Assert.Equal(2, App.Shared<StoryEditionData>().data.linkedActivityId);
            Assert.Equal("PLAYA22", App.Shared<ActivityData>().data.code);
        }

        [Fact]
        public void AnActivitySearchTheServerDoesNotServeShowsTheConnectionError()
        {
            using var server = new Stubs.AppServer(0, Path.Combine(AppContext.BaseDirectory, "data.json"));
            var starter = AtStoryStarter(server);
            // Redirecting the URLs under /v2 after the starter has loaded makes the search fail at
            // the server.
            Host.Set(UrlsManager.Instance, "urlsData", App.Urls(server.Url + "/v2"));

            Person.Type(starter, "activityCodeInputField", "PLAYA22");
            Person.Click(starter, "viewActivityButton");
            Assert.True(Person.WaitUntil(() => RestClient.WaitForResponses() && UnityEngine.Object.FindObjectOfType<ErrorScreenView>() != null));
            Assert.Equal("Sin conexión", ((TMP_Text)Host.Get(Person.WaitFor<ErrorScreenView>(), "titleField")).text);
        }
    }
}
