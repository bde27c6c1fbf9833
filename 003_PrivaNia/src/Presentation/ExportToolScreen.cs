namespace PrivaNia.Presentation
{
    /// <summary>
    /// The screens of the ExportTool view, by their index in the view's screens array.
    /// </summary>
    public enum ExportToolScreen
    {
        ExportTool
    }
}
