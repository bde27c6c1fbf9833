/*
 * Load flags for one stage; IsStageReady is true only once all four parts are loaded.
 */
namespace PrivaNia
{
    public struct StageLoadProgress
    {
        public bool thumbnailLoaded;
        public bool scenarioLoaded;
        public bool elementsLoaded;
        public bool musicLoaded;

        public bool IsStageReady()
        {
            return thumbnailLoaded && scenarioLoaded && elementsLoaded && musicLoaded;
        }
    }
}
