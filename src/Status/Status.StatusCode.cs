namespace Status {
    /// <summary>
    /// Zero is Ok, so default(StatusCode) reads as success.
    /// </summary>
    internal enum StatusCode : int {
        Ok = 0,
        Failed = 1,
    }
}
