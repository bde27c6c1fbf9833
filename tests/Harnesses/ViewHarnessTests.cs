/*
 * Builds view harnesses, some with hand-made child views, and checks what each view shows. The
 * tests cover an achievement's lock state, a colour selector, the error screen loaded as its own
 * scene, the popup's word list, the notification system, and the story container XS view. Child
 * views are created in the set-up and handed to the harness through reflected fields. Host.Frame
 * or the harness's public methods then drive them, and the results are read back through Get.
 */
using System.Linq;
using PrivaNia.Example;
using PrivaNia.Presentation;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.Harnesses
{
    public class ViewHarnessTests : HarnessTest
    {
        [Fact]
        public void AchievementTestFillsItsViewAndShowsItLockedOrUnlocked()
        {
            var test = Harness<AchievementTest>();
            var view = Get<AchievementView>(test, "achievementView");
            // Distinct header colours tell the states apart: locked shows gray and hides the icon,
            // unlocked shows green and shows the icon.
            Get<AchievementStateColorData>(view, "lockedColorData").headerColor = Color.gray;
            Get<AchievementStateColorData>(view, "unlockedColorData").headerColor = Color.green;

            test.FillWithData();
            Assert.Equal("Ejemplo", Get<TMP_Text>(view, "titleField").text);
            test.ToggleLockUnlock(true);
            Assert.Equal(Color.gray, Get<Image>(view, "header").color);
            Assert.False(Get<GameObject>(view, "icon").activeSelf);
            test.ToggleLockUnlock(false);
            Assert.Equal(Color.green, Get<Image>(view, "header").color);
            Assert.True(Get<GameObject>(view, "icon").activeSelf);
        }

        [Fact]
        public void ColorSelectorTestLoadsItsColoursIntoTheSelectorAndTintsItsImageWithThePick()
        {
            var toggles = new Toggle[3];
            var test = Harness<ColorSelectorTest>(t =>
            {
                var selector = new GameObject("Color Selector").AddComponent<ColorSelector>();
                for (int i = 0; i < toggles.Length; i++)
                {
                    toggles[i] = new GameObject("Color " + i).AddComponent<Toggle>();
                    toggles[i].targetGraphic = toggles[i].gameObject.AddComponent<Image>();
                }
                // There are three toggles but only two colours, so only the first two toggles
                // become active, each tinted with its colour.
                Host.Set(selector, "colorToggles", toggles);
                Host.Set(t, "colorSelector", selector);
                Host.Set(t, "externalColors", new[] { Color.red, Color.blue });
            });
            Host.Frame();

            Person.Click(test, "loadExternalColorsButton");
            Assert.Equal(new[] { true, true, false }, toggles.Select(t => t.gameObject.activeSelf));
            Assert.Equal(Color.blue, toggles[1].targetGraphic.color);
            // Clicking a toggle directly, with no event system, tints the harness's image with
            // that toggle's colour.
            toggles[1].OnPointerClick(new PointerEventData(null));
            Assert.Equal(Color.blue, Get<Image>(test, "testImage").color);
        }

        [Fact]
        public void ErrorDataTestShowsTheErrorTypedInItsFieldsOverItsSceneAndTheErrorsButtonTakesItAway()
        {
            var errorData = ScriptableObject.CreateInstance<ErrorData>();
            // Loading the "Error" scene builds an error screen that shares errorData with the
            // harness, which copies its typed fields into that data.
            SceneManager.RegisterScene("Error", () => Host.Wire(Host.Set(new GameObject("Error").AddComponent<ErrorScreenView>(), "errorData", errorData)));
            var test = Harness<ErrorDataTest>(t => Host.Set(t, "errorData", errorData));
            Get<InputField>(test, "testErrorTitleField").text = "Sin conexión";
            Get<InputField>(test, "testErrorDescriptionField").text = "Revisa tu internet.";
            Get<InputField>(test, "testErrorButtonTextField").text = "Cerrar";

            test.LoadTestError();
            var error = Person.WaitFor<ErrorScreenView>();
            Assert.Equal("Sin conexión", Get<TMP_Text>(error, "titleField").text);
            Assert.Equal("Revisa tu internet.", Get<TMP_Text>(error, "descriptionField").text);
            Assert.Equal("Cerrar", Get<TMP_Text>(error, "positiveActionButtonText").text);

            // The positive action unloads the scene, but the harness object itself survives; its
            // Unity equality stays non-null.
            Person.Click(error, "positiveActionButton");
            Assert.True(Person.WaitUntil(() => !SceneManager.GetSceneByName("Error").IsValid()));
            Assert.True(test != null);
        }

        [Fact]
        public void MyStoryPopupViewTestAddsTheWordTypedToThePopupsListAndClearsTheField()
        {
            MyStoryPopupView view = null;
            var test = Harness<MyStoryPopupViewTest>(t =>
            {
                view = new GameObject("My Story").AddComponent<MyStoryPopupView>();
                Host.Set(view, "wordChipPrefab", Host.Prefab("Word", chip => new GameObject("Text").AddComponent<TextMeshProUGUI>().transform.SetParent(chip.transform)));
                Host.Set(t, "myStoryPopupView", Host.Wire(view));
            });
            Host.Frame();
            var field = Get<InputField>(test, "inputField");

            field.text = "dragón";
            // The second click comes after the field was cleared and adds no chip, so exactly one
            // chip holds "dragón".
            Person.Click(test, "addWordButton");
            Person.Click(test, "addWordButton");
            var words = Get<Transform>(view, "wordListContainer");
            Assert.Equal("dragón", words.GetComponentsInChildren<TMP_Text>().Single().text);
            Assert.Equal("", field.text);
        }

        [Fact]
        public void NotificationSystemTestSendsItsFieldsToEachKindOfNotification()
        {
            // The app is started and one frame run before the harness, and the cards are then
            // found under "Active Notifications".
            StartApp();
            Host.Frame();
            var test = Harness<NotificationSystemTest>();
            Get<InputField>(test, "titleInput").text = "Ayuda";
            Get<InputField>(test, "descriptionInput").text = "Dibuja tu personaje";

            test.AddHelp();
            test.AddLocalAchievement();
            test.AddGlobalAchievement();
            var cards = GameObject.Find("Active Notifications").GetComponentsInChildren<Notification>();
            // The cards appear in call order: help, local achievement, global achievement. The
            // local one uses a fixed title and wraps the description, lower-cased at the start, in
            // bold after "Objetivo cumplido: ".
            Assert.Equal(new[] { "Ayuda", "¡Ganaste una estrella!", "Ayuda" }, cards.Select(c => Get<TMP_Text>(c, "titleText").text));
            Assert.Equal(new[] { "Dibuja tu personaje", "Objetivo cumplido: <b>dibuja tu personaje</b>", "Dibuja tu personaje" },
                cards.Select(c => Get<TMP_Text>(c, "descriptionText").text));
        }

        [Fact]
        public void StoryContainerXSViewTestShowsTheStageOfItsSliderAndTheStarsOfItsToggles()
        {
            StoryProgressView progress = null;
            var stages = new StepLocalAchievementsView[3];
            var stars = new Toggle[3];
            var starsRow = new GameObject("Star Toggles").transform;
            var test = Harness<StoryContainerXSViewTest>(t =>
            {
                progress = new GameObject("Steps").AddComponent<StoryProgressView>();
                Host.Wire(Host.Set(progress, "steps", new StepView[3]));
                for (int i = 0; i < 3; i++)
                {
                    stages[i] = Host.Wire(Host.Set(new GameObject("Stage " + i).AddComponent<StepLocalAchievementsView>(), "stars", new GameObject[3]));
                    stars[i] = new GameObject("Star " + i).AddComponent<Toggle>();
                    stars[i].transform.SetParent(starsRow);
                }
                Host.Set(t, "storyStepsContainerXsView", progress);
                Host.Set(t, "storyLocalAchievementsContainerXsView", Host.Set(new GameObject("Stars").AddComponent<StoryLocalAchievementsView>(), "storyStructXsViews", stages));
                Host.Set(t, "starToggles", stars.ToList());
            });
            Host.Frame();
            var slider = Get<Slider>(test, "stageSlider");
            // With the maximum at 4 and the value at 2, the label reads "Etapa *2*", and of the
            // three steps the first is completed, the second in progress and the third not begun.
            slider.maxValue = 4f;

            slider.value = 2f;
            Assert.Equal("Etapa *2*", Get<TMP_Text>(test, "stageLabel").text);
            Assert.Equal(new[] { StepStage.COMPLETED, StepStage.INPROGRESS, StepStage.NONE }, Get<StepView[]>(progress, "steps").Select(s => s.StepStage));
            // Clicking the second star toggle leaves only the middle star active on the third
            // stage's view.
            stars[1].OnPointerClick(new PointerEventData(null));
            Assert.Equal(new[] { false, true, false }, Get<GameObject[]>(stages[2], "stars").Select(s => s.activeSelf));
        }
    }
}
