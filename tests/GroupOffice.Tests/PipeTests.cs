/*
 * Sends one message with PipeClient and checks that PipeServer raises PipeMessage with exactly
 * that text.
 */
using System;
using GroupOffice.Service;
using Xunit;

namespace GroupOffice.Tests
{
    [Collection("program")]
    public class PipeTests
    {
        [Fact]
        public void PipeClientMessageReachesPipeServer()
        {
            // The GUID suffix ("N" format, 32 hex digits) keeps this pipe name apart from the
            // plain SERVERNAME pipe and from other test runs.
            string pipeName = PipeServer.SERVERNAME + Guid.NewGuid().ToString("N");
            PipeServer server = new PipeServer();
            string received = TestEnvironment.Wait<string>(done =>
            {
                server.PipeMessage += message => done(message);
                server.Listen(pipeName);
                new PipeClient().Send("replicate", pipeName, 5000);
            });
            Assert.Equal("replicate", received);
        }
    }
}
