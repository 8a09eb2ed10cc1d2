namespace Deployment.Journaling
{
    /// <summary>
    /// The changes of a journal entry the folder table follows, by the value of the change kind
    /// (Levels.LogLevel) JournalEntry gives them.
    /// </summary>
    internal enum LocalUSNReason
    {
        FileCreate = 7,
        RenameNewName = 10,
        FileDeleted = 11,
    }
}
