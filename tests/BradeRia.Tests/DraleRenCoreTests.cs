/*
 * Each test starts its own DraleRenCore on a free loopback port, with the web directory as its
 * base address, runs one Selenese file and tears the core down. A run with a failed verify throws
 * an NUnit assertion at once, and teardown throws again with a message that holds the failed
 * checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BradeRia;
using Xunit;

namespace BradeRia.Tests
{
    // Runs Selenese files from web/ through DraleRenCore against web/page.html in headless chromium.
    public class DraleRenCoreTests
    {
        private static DraleRenCore StartCore()
        {
            // Port 0 lets the system pick a free port. The listener is stopped before the core
            // starts so that the port is released for the core to use.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var core = new DraleRenCore("127.0.0.1:" + port);
            core.Setup(new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "web") + "/").AbsoluteUri, 0);
            return core;
        }

        private static string WebFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "web", name);
        }

        [Fact]
        public void PassingFileRunsToTheEnd()
        {
            var core = StartCore();
            // There is no assertion: the test passes when neither the run nor the teardown throws.
            core.RunWebTests(new List<string> { WebFile("order-pass.html") });
            core.Teardown();
        }

        [Fact]
        public void FailedVerifyTextFailsTeardownWithTheCollectedMessages()
        {
            var core = StartCore();
            Assert.Throws<NUnit.Framework.AssertionException>(() => core.RunWebTests(new List<string> { WebFile("order-fail.html") }));
            var e = Assert.Throws<NUnit.Framework.AssertionException>(() => core.Teardown());
            Assert.Contains("Saved C2000 (High)", e.Message);
            Assert.Contains("Saved C2000 (Low)", e.Message);
        }
    }
}
