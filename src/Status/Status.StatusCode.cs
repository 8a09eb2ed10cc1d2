namespace Status {
    /// <summary>
    /// Zero is Ok, so default(StatusCode) reads as success.
    /// </summary>
    internal enum StatusCode : int {
        Ok = 0,
        Failed = 1,
        /// <summary>A data source reached through ADO.NET (the SQL CE scripter's ProviderType).</summary>
        Ado = 2,
    }
}
