/*
 * Holds the story name being edited; it starts null.
 */
namespace PrivaNia.Presentation
{
    public class StoryNameEdition
    {
        public string storyName;
    }
}
