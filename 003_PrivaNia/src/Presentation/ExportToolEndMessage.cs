namespace PrivaNia.Presentation
{
    /// <summary>
    /// How the ExportTool view finished; the navigator routes by the member's name.
    /// </summary>
    public enum ExportToolEndMessage
    {
        Returned
    }
}
