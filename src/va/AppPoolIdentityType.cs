namespace va
{
    /// <summary>
    /// The identity an application pool runs as: the values of its AppPoolIdentityType property.
    /// </summary>
    internal enum AppPoolIdentityType
    {
        LocalSystem = 0,
        LocalService = 1,
        NetworkService = 2,
        SpecificUser = 3,
        ApplicationPoolIdentity = 4
    }
}
