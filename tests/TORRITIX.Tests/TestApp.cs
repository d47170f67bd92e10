using System;
using System.IO;
using Xunit;

// Mono's WinForms crashes when windows live on two test threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TORRITIX.Tests
{
    /// <summary>The program's AppManager over a new, empty data folder, checked as the start does.</summary>
    public static class TestApp
    {
        public static AppManager Create()
        {
            AppManager app = Program.CreateAppManager(Path.Combine(Path.GetTempPath(), "torritix-tests", Guid.NewGuid().ToString("N")));
            app.CheckDb();
            return app;
        }
    }
}
