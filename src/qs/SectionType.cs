namespace qs
{
    /// <summary>
    /// What appHostAuthOverride does to an authentication section at a site or application: lets
    /// its configuration override it (Allow), locks it (Deny) or turns it off (Disable); Default
    /// when none is given.
    /// </summary>
    internal enum SectionType
    {
        Default,
        Allow,
        Deny,
        Disable,
    }
}
