namespace LiveHelp
{
    /// <summary>
    /// Chooses whether HelpParser reads one file, one directory, or a whole directory tree.
    /// </summary>
    public enum ParseMode
    {
        File, 
        Directory, 
        DirectoryAndDescendants
    }
}
