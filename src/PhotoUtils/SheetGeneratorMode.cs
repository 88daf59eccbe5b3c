namespace PhotoUtils
{
    /// <summary>
    /// Preview draws the page of the selected file for the window; Final writes every page to disk.
    /// </summary>
    internal enum SheetGeneratorMode
    {
        Preview,
        Final
    }
}
