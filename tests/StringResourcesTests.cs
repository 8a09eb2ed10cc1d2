/*
 * Checks that a string resource property returns its own key name as its text.
 */
using Deployment.Resources;
using Xunit;

namespace Tests
{
    public class StringResourcesTests
    {
        [Fact]
        public void ResourceReturnsItsKey()
        {
            Assert.Equal("NoSourceSpecified", StringResources.NoSourceSpecified);
        }
    }
}
