/*
 * Read-only text about a package: provider, display name, description, category.
 */
namespace Packages
{
    public interface IPackageInfo
    {
        string ProviderName { get; }

        string DisplayName { get; }

        string Description2 { get; }

        string Category { get; }
    }
}
