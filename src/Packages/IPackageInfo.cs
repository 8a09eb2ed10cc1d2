namespace Packages
{
    /// <summary>
    /// Read-only package text fields.
    /// </summary>
    public interface IPackageInfo
    {
        string Title { get; }

        string Description { get; }

        string Publisher { get; }

        string Location { get; }
    }
}
