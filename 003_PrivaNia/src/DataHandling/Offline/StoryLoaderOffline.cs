/*
 * Reads stories and phases from JSON files saved on disk, using the save folder, file reader and
 * file-name constants inherited from OfflineDataHandler. Results and failures are reported through
 * callbacks instead of return values, and each method invokes at most one of them. Activities
 * cannot be loaded this way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PrivaNia.Communication.Model;
using UnityEngine;

namespace PrivaNia.DataHandling.Offline
{
    public class StoryLoaderOffline : OfflineDataHandler, IStoryLoader
    {
        /// <summary>
        /// The user name is passed on to OfflineDataHandler.
        /// </summary>
        public StoryLoaderOffline(string userName) : base(userName) { }

        public void GetStories(Action<List<Story>> output, Action errorOutput)
        {
            List<Story> storiesList = new List<Story>();
            // Only folders directly under baseSavePath whose names start with "story" count, and
            // each must hold a readable story file.
            string[] dirPaths = Directory.GetDirectories(baseSavePath, "story*", SearchOption.TopDirectoryOnly);
            for (int d = 0; d < dirPaths.Length; d++)
            {
                string jsonFromFile = reader.ReadJson(dirPaths[d], StoryFileName);
                if (jsonFromFile != null)
                {
                    Story story = JsonUtility.FromJson<Story>(jsonFromFile);
                    storiesList.Add(story);
                }
                else
                {
                    Debug.LogError("Could not read the story file.");
                    errorOutput?.Invoke();
                    // Stops at the first unreadable file. The list is then shorter than dirPaths,
                    // so the count check below skips output and the caller gets only the error.
                    break;
                }
            }
            // With no story folders, both counts are zero and output receives an empty list.
            if (storiesList.Count == dirPaths.Length)
            {
                output?.Invoke(storiesList);
            }
        }

        public void GetPhase(int phaseId, Action<Phase> output, Action errorOutput)
        {
            string phaseFolderName = string.Format(PhaseFolderNameFormat, phaseId);
            // Searches every level below baseSavePath for the folder named from
            // PhaseFolderNameFormat and the id, and the match must be unique.
            string[] dirPaths = Directory.GetDirectories(baseSavePath, phaseFolderName, SearchOption.AllDirectories);
            if (dirPaths.Length == 1)
            {
                string jsonFromFile = reader.ReadJson(dirPaths[0], PhaseFileName);
                if (jsonFromFile != null)
                {
                    Phase phase = JsonUtility.FromJson<Phase>(jsonFromFile);
                    output?.Invoke(phase);
                }
                else
                {
                    Debug.LogError("Could not read the phase file.");
                    errorOutput?.Invoke();
                }
            }
            else
            {
                // Zero matches and several matches are both treated as errors, and the log message
                // tells which case occurred.
                if (dirPaths.Length == 0) Debug.LogError("There are no directories for that phase.");
                else Debug.LogError("There is more than one directory for that phase.");
                errorOutput?.Invoke();
            }
        }

        public void GetActivity(int activityId, Action<Activity> output, Action errorOutput)
        {
            // Never calls output, so callers receive only errorOutput.
            Debug.LogWarning("Cannot get an activity in the offline version.");
            errorOutput?.Invoke();
        }
    }
}
