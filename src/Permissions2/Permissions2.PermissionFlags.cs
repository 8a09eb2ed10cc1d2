namespace Permissions2 {
    /// <summary>
    /// Each value is a distinct bit, for example Read | Write | Delete = 11.
    /// </summary>
    [System.FlagsAttribute]
    internal enum PermissionFlags : int {
        None = 0,
        Read = 1,
        Write = 2,
        Execute = 4,
        Delete = 8,
        Create = 16,
        Modify = 32,
        Rename = 64,
        Copy = 128,
        Share = 256,
        Lock = 512,
        /// <summary>
        /// On a metabase property: the keys below inherit it (the same bit as Read).
        /// </summary>
        Inherit = 1,
    }
}
