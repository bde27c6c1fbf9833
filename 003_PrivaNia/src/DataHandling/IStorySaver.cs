/*
 * Declares the save, update and delete calls for a story and the phases, phase images, characters
 * and objective that belong to it. No call returns a value, so every result or failure comes back
 * only through its callbacks.
 */
using System;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;

namespace PrivaNia.DataHandling
{
    /// <summary>
    /// Saves stories and what they hold; each call answers through output or errorOutput.
    /// </summary>
    public interface IStorySaver
    {
        void SaveStory(string storyName, int activityId, Action<Story> output, Action errorOutput);

        void UpdateStory(int storyId, string newName, Action output, Action errorOutput);

        void DeleteStory(int storyId, Action output, Action errorOutput);

        void SavePhase(PhaseRequest phaseRequest, Action<Phase> output, Action errorOutput);

        void UpdatePhase(int phaseId, PhaseRequest phaseRequest, Action<Phase> output, Action errorOutput);

        void SavePhaseImage(int storyId, int phaseId, byte[] image, string fileName, Action<PhaseImage> output, Action errorOutput);

        /// <summary>
        /// Unlike SavePhaseImage, this also takes the id of the phase image being replaced, along
        /// with its story and phase ids.
        /// </summary>
        void UpdatePhaseImage(int phaseImageId, int storyId, int phaseId, byte[] image, string fileName, Action<PhaseImage> output, Action errorOutput);

        void SaveStoryCharacter(StoryCharacterRequest storyCharacterRequest, int storyId, Action<StoryCharacter> output, Action errorOutput);

        /// <summary>
        /// Its output carries no StoryCharacter, unlike SaveStoryCharacter, so a caller keeps its
        /// own copy of the updated character.
        /// </summary>
        void UpdateStoryCharacter(int characterId, StoryCharacterRequest storyCharacterRequest, int storyId, Action output, Action errorOutput);

        void DeleteStoryCharacter(int characterId, int storyId, Action output, Action errorOutput);

        void SaveStoryObjective(int storyId, int objectiveId, Action output, Action errorOutput);
    }
}
