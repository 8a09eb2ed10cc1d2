using System;
using System.Collections.Generic;
using System.Diagnostics;
using a;
using Microsoft.Web.Deployment.Tracing;
using vz;
using Xunit;

namespace Tests
{
    public class TracingTests
    {
        class Capture : TraceListener
        {
            public readonly List<string> Lines = new List<string>();
            public override void Write(string message) { }
            public override void WriteLine(string message) { }
            public override void WriteLine(string message, string category) { Lines.Add(category + ": " + message); }
        }

        [Fact]
        public void SiteLogWritesOnlyOnceEnabled()
        {
            Capture capture = new Capture();
            Trace.Listeners.Add(capture);
            try
            {
                SiteExtensionLogger.IsEnabled = false;
                SiteExtensionLogger.LogError("site", "app", "failed");
                Assert.Empty(capture.Lines);

                SiteExtensionLogger.IsEnabled = true;
                SiteExtensionLogger.LogError("site", "app", "failed");
                SiteExtensionLogger.LogConnectionInfo("site", "connected");
                Assert.Equal(new[] { "Error: site app failed", "Information: site connected " }, capture.Lines);
            }
            finally
            {
                SiteExtensionLogger.IsEnabled = false;
                Trace.Listeners.Remove(capture);
            }
        }

        [Fact]
        public void EachLogAreaIsItsOwnBitAndPassesTheDefaultMask()
        {
            int seen = 0;
            foreach (LogLevel level in Enum.GetValues(typeof(LogLevel)))
            {
                Assert.NotEqual(0, (int)level & ConnectionLimits.KeywordMask);
                if (level == LogLevel.All)
                {
                    continue;
                }
                Assert.Equal(0, (int)level & seen);
                Assert.Equal(0, (int)level & ((int)level - 1));
                seen |= (int)level;
            }
            Assert.Equal(seen, seen & (int)LogLevel.All);
        }
    }
}
