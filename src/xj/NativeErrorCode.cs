namespace xj
{
    /// <summary>
    /// The Windows error codes (as HRESULTs) the file code tells apart.
    /// </summary>
    internal enum NativeErrorCode : uint
    {
        FileNotFound = 0x80070002u,
        SharingViolation = 0x80070020u,
        AlreadyExists = 0x800700B7u,
        InvalidData = 0x8007000Du,
        BadFormat = 0x8007000Bu,
    }
}
