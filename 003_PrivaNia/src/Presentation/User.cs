/*
 * Holds the user's name code and a first-story flag that starts true.
 */
namespace PrivaNia.Presentation
{
    public class User
    {
        public string nameCode;
        public bool isFirstStory = true;
    }
}
