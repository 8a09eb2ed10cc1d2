namespace IO.DirectoryQuery
{
    //
    // Summary:
    //     Interface for accessing the file system.
    interface Handler
    {
        //
        // Summary:
        //     Gets the list of subdirectories in a given directory.
        //
        // Parameters:
        //   currentLocation:
        //     The directory whose subdirectories are to be returned.
        //
        // Returns:
        //     The list of subdirectories in a given directory. An empty array is returned,
        //     if there are no subdirectories.
        string[] GetDirectories(string currentLocation);
        //
        // Summary:
        //     Returns whether a file or a folder exists.
        //
        // Parameters:
        //   fileName:
        //     The file or folder to check for existence.
        //
        // Returns:
        //     Whether the file or folder exists or not.
        bool Exists(string fileName);
    }
}
