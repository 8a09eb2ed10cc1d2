/*
 * Declares DefaultProvider as an ObjectResolver subclass that adds and overrides nothing.
 */
namespace App.Providers
{
    class DefaultProvider : dk.ObjectResolver
    {
    }
}
