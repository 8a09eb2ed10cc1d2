/*
 * Holds one compile-time string constant naming the product.
 */
namespace Products
{
    static class ProductInfo
    {
        internal const string WebDeployName = "Web Deploy";
    }
}
