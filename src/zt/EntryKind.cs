namespace zt
{
    /// <summary>
    /// The tag (a 16-bit value) that starts each entry of a package stream, as the package writer
    /// (Sync2.DeploymentStreamWriter) writes it and PackageReaders.PackageStreamReader reads it.
    /// </summary>
    internal enum EntryKind : short
    {
        /// <summary>
        /// No entry held back (the reader's look-ahead slot is empty); never written.
        /// </summary>
        None = 0,

        /// <summary>
        /// A heartbeat the writer sends while it works; readers skip it.
        /// </summary>
        Padding = 1,

        /// <summary>
        /// An object header in the general form: id, parent id, flags, kind, optional fields,
        /// content length and attributes.
        /// </summary>
        SourceObject = 2,

        /// <summary>
        /// Closes the children of the object whose id follows.
        /// </summary>
        EndObjectChildren = 3,

        /// <summary>
        /// The system information XML that opens the stream.
        /// </summary>
        SystemInfo = 4,

        /// <summary>
        /// The content of the object whose id follows, as PayloadData chunks.
        /// </summary>
        Payload = 5,

        /// <summary>
        /// One chunk of a payload: its length and bytes; a chunk of length 0 ends the payload.
        /// </summary>
        PayloadData = 6,

        /// <summary>
        /// The writer failed to read the content of a payload: a time stamp and the serialized
        /// exception follow.
        /// </summary>
        PayloadError = 7,

        /// <summary>
        /// The compact header of a plain dirPath object.
        /// </summary>
        DirectoryObject = 8,

        /// <summary>
        /// The compact header of a plain filePath object.
        /// </summary>
        FileObject = 9,

        /// <summary>
        /// The parameters XML that follows the system information.
        /// </summary>
        Parameters = 10,

        /// <summary>
        /// Stands in an object header when the object could not be read: the serialized exception
        /// follows.
        /// </summary>
        Error = 11,
    }
}
