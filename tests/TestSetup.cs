// Runs before any test: no parallel tests (the engine and the services are static), and saves go
// to a temporary folder of this test run.
using System;
using System.IO;
using System.Runtime.CompilerServices;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    internal static class TestSetup
    {
        [ModuleInitializer]
        internal static void Initialize()
        {
            string folder = Path.Combine(Path.GetTempPath(), "colony-game-tests-" + Environment.ProcessId);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            };
        }
    }
}
