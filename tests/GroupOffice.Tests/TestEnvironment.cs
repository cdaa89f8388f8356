using System;
using System.IO;
using System.Threading;
using GroupOffice.Common;
using Xunit;

namespace GroupOffice.Tests
{
    /// <summary>
    /// Every test runs in this one collection: the program keeps its state in statics. The per-user folder
    /// (config.xml, database, log) is a fresh temporary folder.
    /// </summary>
    [CollectionDefinition("program")]
    public class ProgramCollection : ICollectionFixture<TestEnvironment>
    {
    }

    public class TestEnvironment
    {
        public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "go-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnvironment()
        {
            Directory.CreateDirectory(DataHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", DataHome);
            Environment.SetEnvironmentVariable("APPDATA", DataHome);
            // completions of BackgroundWorker go to the thread pool, where a test can wait for them
            SynchronizationContext.SetSynchronizationContext(null);
        }

        public static T Wait<T>(Action<Action<T>> start) where T : class
        {
            T result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            start(value => { result = value; done.Set(); });
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)), "no answer in time");
            return result;
        }
    }
}
