/*
 * Drives AppUpdate against the server that StandInServer starts. Three actions collect
 * notifications and status bar items into lists instead of a real window. Check runs one update
 * check for a given current version. When the server has a newer version, a Pobierz item appears;
 * clicking it downloads the installer into the local Setup folder, showing a progress item and a
 * Przerwij item. The download ends with Zainstaluj, or with a cancel or error message and Zamknij.
 * Click raises an item's click through reflection, and StandInServer.Until polls while handling
 * window messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars;
using TORRITIX.Setup;
using Xunit;

namespace TORRITIX.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// notes gets every notification; bar mirrors the items in the status bar now, and shown
        /// keeps every item ever added, so removed ones can still be checked. All three lists are
        /// locked on bar because the actions and the test may touch them at the same time.
        /// </summary>
        private readonly List<string> notes = new List<string>();
        private readonly List<BarItem> bar = new List<BarItem>();
        private readonly List<BarItem> shown = new List<BarItem>();
        private readonly string server = Path.Combine(StandInServer.Data, "updates", "TORRITIX_1.0.1.0.exe");
        /// <summary>
        /// The constructor deletes any earlier download at this path, so each test starts without
        /// the file.
        /// </summary>
        private readonly string target = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dorronia", "Setup", "TORRITIX_1.0.1.0.exe");

        public UpdateTests()
        {
            StandInServer.Start();
            if (File.Exists(target))
            {
                File.Delete(target);
            }
        }

        [Fact]
        public void NewerVersionIsDownloadedWithProgressThenOffersInstall()
        {
            Check("1.0.0.0");
            Assert.Contains("1.0.1.0", Last());
            Click(Item("Pobierz"));

            StandInServer.Until(() => Item("Zainstaluj") != null);
            Assert.Equal(File.ReadAllBytes(server), File.ReadAllBytes(target));
            BarEditItem progress = shown.OfType<BarEditItem>().Single();
            StandInServer.Until(() => progress.EditValue != null);
            // By the end the progress item has left the bar, but it stays in shown, where Przerwij
            // is also found.
            Assert.DoesNotContain(progress, Items());
            Assert.Contains(shown, i => i.Caption == "Przerwij");
            Assert.Contains("Gotowa do zainstalowania", Last());
        }

        [Fact]
        public void NoNewerVersionShowsNothing()
        {
            Check("1.0.1.0");
            Check("2.0");
            Assert.Empty(notes);
            Assert.Empty(shown);
        }

        [Fact]
        public void CancelShowsCloseAndRemovesThePartialFile()
        {
            Check("1.0.0.0");
            Click(Item("Pobierz"));
            StandInServer.Until(() => shown.OfType<BarEditItem>().Single().EditValue != null);
            Click(Item("Przerwij"));

            // The wait lasts until both the cancel message has been shown and the partial file is
            // gone.
            StandInServer.Until(() => Last() == "Pobieranie aktualizacji zostało przerwane" && !File.Exists(target));
            Click(Item("Zamknij"));
            // After Zamknij the bar offers Pobierz again, so the download can be retried.
            Assert.NotNull(Item("Pobierz"));
        }

        [Fact]
        public void FailedDownloadShowsTheErrorAndClose()
        {
            Check("1.0.0.0");
            // Moving the server file away makes the download fail. finally moves it back even if
            // the wait times out, so later tests still find it.
            File.Move(server, server + ".hidden");
            try
            {
                Click(Item("Pobierz"));
                StandInServer.Until(() => Last() == "W czasie pobierania aktualizacji wystąpił błąd");
            }
            finally
            {
                File.Move(server + ".hidden", server);
            }
            Assert.NotNull(Item("Zamknij"));
            // The first string of the "..." list item must contain 550, the FTP reply code for a
            // file that cannot be reached.
            Assert.Contains("550", ((BarListItem)Item("...")).Strings[0]);
            Assert.False(File.Exists(target));
        }

        private void Check(string version)
        {
            new AppUpdate
            {
                Product = "TORRITIX",
                CurrentVersion = version,
                NotificationAction = text => { lock (bar) notes.Add(text); },
                AddStatusBarItemAction = item => { lock (bar) { bar.Add(item); shown.Add(item); } },
                RemoveStatusBarItemAction = item => { lock (bar) bar.Remove(item); }
            }.Check();
        }

        private string Last()
        {
            lock (bar) return notes.Last();
        }

        private BarItem[] Items()
        {
            lock (bar) return bar.ToArray();
        }

        private BarItem Item(string caption)
        {
            return Items().SingleOrDefault(i => i.Caption == caption);
        }

        /// <summary>What a click on the item's button in the status bar does.</summary>
        private static void Click(BarItem item)
        {
            // OnItemClick is non-public, so it is looked up on BarItem with instance and
            // non-public binding flags and invoked with no arguments.
            typeof(BarItem).GetMethod("OnItemClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(item, null);
        }
    }

    /// <summary>The stand-in update, FTP and diagnostics server (stubs/server), started once if not running.</summary>
    public static class StandInServer
    {
        /// <summary>
        /// TORRITIX_SERVER_DATA can move the server folder; uploads land in its uploads subfolder.
        /// </summary>
        public static readonly string Data = Environment.GetEnvironmentVariable("TORRITIX_SERVER_DATA") ?? "/tmp/torritix-server";
        public static readonly string Uploads = Path.Combine(Data, "uploads");
        /// <summary>
        /// Lazy runs start.sh at most once per test run and keeps its exit code; every Start
        /// asserts that code was 0.
        /// </summary>
        private static readonly Lazy<int> started = new Lazy<int>(() => Run("/bin/bash", Path.Combine(Root(), "stubs", "server", "start.sh")));

        public static void Start()
        {
            Assert.Equal(0, started.Value);
        }

        public static string Root([CallerFilePath] string file = "")
        {
            // CallerFilePath supplies this source file's path at compile time, and two levels up
            // from its folder is the folder that holds stubs.
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
        }

        public static int Run(string program, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>Waits (handling window messages) until the condition holds.</summary>
        public static void Until(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                // The wait fails after 20 seconds; between tries, DoEvents lets UI callbacks run
                // and Sleep keeps the loop from spinning.
                Assert.True(watch.Elapsed.TotalSeconds < 20, "timed out");
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }
    }
}
