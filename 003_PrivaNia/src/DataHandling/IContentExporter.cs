namespace PrivaNia.DataHandling
{
    /// <summary>
    /// Exports a story's content, text and character sheets, and a character's picture.
    /// </summary>
    public interface IContentExporter
    {
        void ExportStoryContent(int storyId);

        void ExportStoryText(int storyId);

        void ExportCharacterSheets(int storyId);

        bool ExportCharacterImage(byte[] encodedPng, string fileName);
    }
}
