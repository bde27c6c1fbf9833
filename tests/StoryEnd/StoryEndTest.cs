using System;
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Communication.Model;
using PrivaNia.Example;
using PrivaNia.Presentation;
using PrivaNia.Tests.Stage;
using UnityEngine;

namespace PrivaNia.Tests.StoryEndViews
{
    /// <summary>
    /// The saved story "El bosque" as the stage leaves it to the views of the story's end: its name,
    /// a text and a screenshot for each stage edited, and the finished stages saved as the stage
    /// summary saves them. The navigator opens the views as it does in that part of the story's flow.
    /// </summary>
    public abstract class StoryEndTest : StageTest
    {
        protected StoryText Texts => App.Shared<StoryTextData>().data;

        protected string State => Host.Get(App.Navigator, "currentState").ToString();

        protected static Story SavedStory => Answer<List<Story>>(Loader.GetStories).Single();

        /// <summary>The story with that many stages finished and saved, and the next one (or the last) being edited; each stage is the first one's.</summary>
        protected void SaveStages(int finished)
        {
            SaveStory();
            App.Shared<StoryNameEditionData>().data = new StoryNameEdition { storyName = "El bosque" };
            Edition.lastCompletedStageIndex = finished - 1;
            Edition.stageBeingEditedIndex = Math.Min(finished, 2);
            Edition.isComplete = finished == 3;
            var saver = Saver;
            for (int i = 0; i <= Edition.stageBeingEditedIndex; i++)
            {
                if (i > 0) Texts.textsPerStage[i] = "Etapa " + i;
                Scenarios.stageScreenshotsPerStage[i] = Content.Sprite("Captura " + i, 4 + i, 3);
                if (i == finished) continue;
                var request = Translation.GetPhaseRequest(Characters.addedCharacters, Scenarios.scenariosPerStage[0], Elements.elementsPerStage[0], Music.musicPerStage[0],
                    Characters.storyCharactersIds, Characters.phaseCharactersIdsPerStage[i], Story.id, i, Texts.textsPerStage[i], 0f);
                var phase = Answer<Phase>((o, e) => saver.SavePhase(request, o, e));
                byte[] screenshot = Scenarios.GetEncodedStageScreenshot(i, Story.id, out string file);
                Edition.stagesIds[i] = phase.id;
                Edition.stageImagesIds[i] = Answer<PhaseImage>((o, e) => saver.SavePhaseImage(Story.id, phase.id, screenshot, file, o, e)).id;
            }
        }

        /// <summary>A second character, Sol, saved in the story's second slot.</summary>
        protected CharacterData AddSol()
        {
            var sol = Humanoid("Sol", CharacterExpression.Happy);
            sol.slotIndex = 1;
            Characters.addedCharacters[1] = sol;
            Characters.storyCharactersIds[1] = Answer<StoryCharacter>((o, e) => Saver.SaveStoryCharacter(CharacterRequest(Story.id, "Sol"), Story.id, o, e)).id;
            return sol;
        }

        /// <summary>From now on the view's end messages reach the test alone, not the navigator.</summary>
        protected static List<Enum> Heard(MonoBehaviour view)
        {
            var messages = new List<Enum>();
            Host.Set(view, "OnFinished", (Action<Enum>)messages.Add);
            return messages;
        }

        protected static void Confirm() => Person.Click(Person.WaitFor<ConfirmationScreenView>(), "acceptButton");
    }
}
