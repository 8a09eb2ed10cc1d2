/*
 * Checks TraceHelper.ShouldTrace against trace level and log area, first with the default settings
 * and then with the static KeywordMask narrowed to the Normal area. The mask is saved and put back
 * in finally so later tests see the original value.
 */
using System.Diagnostics;
using App.TraceHelpers;
using vz;
using Xunit;

namespace Tests
{
    public class TracingTests
    {
        [Fact]
        public void MessagePassesWhenItsLevelAndAreaAreEnabled()
        {
            Assert.True(TraceHelper.ShouldTrace(TraceLevel.Error, LogLevel.Providers));
            Assert.True(TraceHelper.ShouldTrace(TraceLevel.Info, LogLevel.Normal));
            // With the default settings Error and Info pass while Verbose does not.
            Assert.False(TraceHelper.ShouldTrace(TraceLevel.Verbose, LogLevel.Normal));

            int mask = a.ConnectionLimits.KeywordMask;
            // With only the Normal bit set, a Providers message fails even at Error.
            a.ConnectionLimits.KeywordMask = (int)LogLevel.Normal;
            try
            {
                Assert.True(TraceHelper.ShouldTrace(TraceLevel.Error, LogLevel.Normal));
                Assert.False(TraceHelper.ShouldTrace(TraceLevel.Error, LogLevel.Providers));
            }
            finally
            {
                a.ConnectionLimits.KeywordMask = mask;
            }
        }
    }
}
