/*
 * Holds the server's REST paths as string constants grouped by resource, plus a method that
 * supplies the base address. GetBasePath asks the UrlsManager singleton for the endpoints URL each
 * time it runs, so the base can change while the paths stay fixed. The paths are relative and
 * begin with a slash. Paths containing {0} are composite format strings that need an id filled in.
 */
using PrivaNia.Common;
using UnityEngine;

namespace PrivaNia.Communication
{
    public static class Endpoints
    {
        /// <summary>
        /// Reads the URL on every call instead of caching it, so it returns whatever UrlsManager
        /// holds at that moment. It needs the UrlsManager singleton instance to be available when
        /// it is called.
        /// </summary>
        public static string GetBasePath()
        {
            return SingletonMonoBehaviour<UrlsManager>.Instance.GetUrl(UrlType.Endpoints);
        }

        /// <summary>
        /// Each nested class groups one resource. The plural constant is the collection path, and
        /// the singular one, where present, addresses a single item by id.
        /// </summary>
        public static class Activities
        {
            public const string activitiesUrl = "/api/activities";
            /// <summary>
            /// The {0} placeholder takes the id, so string.Format(activityUrl, 5) yields
            /// "/api/activities/5".
            /// </summary>
            public const string activityUrl = "/api/activities/{0}";
            public const string activitiesSearchUrl = "/api/activities_search";
        }

        public static class ActivityTasks
        {
            public const string activityTasksUrl = "/api/activity_tasks";
        }

        public static class Assets
        {
            public const string assetsUrl = "/api/assets";
            public const string assetUrl = "/api/assets/{0}";
        }

        public static class Auth
        {
            public const string registerUrl = "/api/register";
            public const string loginUrl = "/api/login";
        }

        public static class CharacterBodies
        {
            public const string characterBodiesUrl = "/api/character_bodies";
            public const string characterBodyUrl = "/api/character_bodies/{0}";
        }

        public static class CharacterExpressions
        {
            public const string characterExpressionsUrl = "/api/character_expressions";
            public const string characterExpressionUrl = "/api/character_expressions/{0}";
        }

        public static class CharacterFaces
        {
            public const string characterFacesUrl = "/api/character_faces";
            public const string characterFaceUrl = "/api/character_faces/{0}";
        }

        public static class CharacterHeads
        {
            public const string characterHeadsUrl = "/api/character_heads";
            public const string characterHeadUrl = "/api/character_heads/{0}";
        }

        /// <summary>
        /// This group has only a collection path, with no per-item format string.
        /// </summary>
        public static class DefaultCharacters
        {
            public const string defaultCharactersUrl = "/api/default_characters";
        }

        public static class Exports
        {
            /// <summary>
            /// Unlike the other groups, these export paths have no /api prefix.
            /// </summary>
            public const string zipUrl = "/zip";
            public const string pdfUrl = "/pdf";
        }

        public static class Phases
        {
            public const string phasesUrl = "/api/phases";
            public const string phaseUrl = "/api/phases/{0}";
        }

        public static class PhasesImages
        {
            public const string phasesImagesUrl = "/api/phase_images";
            public const string phaseImageUrl = "/api/phase_images/{0}";
        }

        public static class Stages
        {
            public const string stagesUrl = "/api/stages";
            public const string stageUrl = "/api/stages/{0}";
        }

        public static class Stories
        {
            public const string storiesUrl = "/api/stories";
            public const string storyUrl = "/api/stories/{0}";
        }

        public static class StoryCharacters
        {
            public const string storyCharactersUrl = "/api/story_characters";
            public const string storyCharacterUrl = "/api/story_characters/{0}";
        }

        public static class StoryObjectives
        {
            public const string storyObjectivesUrl = "/api/story_objectives";
        }

        public static class StudentAchievements
        {
            public const string studentAchievementsUrl = "/api/student_archievements";
        }
    }
}
