/*
 * Public enum of six values, 0 through 5; Default is 0.
 */
namespace Kinds {
    public enum Kind2 : int {
        Default = 0,
        Custom = 1,
        Extended = 2,
        None = 3,
        GenerateDeployReport = 4,
        GenerateDeployScript = 5,
    }
}
