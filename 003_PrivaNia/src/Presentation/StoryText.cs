/*
 * Holds one text per stage, StoryData.StagesCount entries, each initially null.
 */
namespace PrivaNia.Presentation
{
    public class StoryText
    {
        public string[] textsPerStage = new string[StoryData.StagesCount];
    }
}
