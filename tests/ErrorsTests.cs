/*
 * Checks how deployment exceptions build their messages from a format string and its arguments.
 * DeploymentException formats Message and keeps the inner exception, while
 * DeploymentClientServerException keeps the server text as Message and formats only ClientMessage.
 */
using System;
using Microsoft.Web.Deployment;
using Xunit;

namespace Tests
{
    public class ErrorsTests
    {
        [Fact]
        public void MessagesAreBuiltFromFormatAndArguments()
        {
            var inner = new InvalidOperationException();
            var error = new DeploymentException(inner, "{0} failed on {1}", "sync", "a");
            Assert.Equal("sync failed on a", error.Message);
            Assert.Same(inner, error.InnerException);

            var clientServer = new DeploymentClientServerException("server text", "client {0}", 7);
            Assert.Equal("server text", clientServer.Message);
            Assert.Equal("client 7", clientServer.ClientMessage);
        }
    }
}
