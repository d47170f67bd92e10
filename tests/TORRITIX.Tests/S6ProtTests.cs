/*
 * Runs S6Prot.exe from the test output folder under mono as a separate process, passing key=value
 * arguments, and checks the results on disk. backup zips the data folder; restore keeps the
 * current files in tmp, empties the folder and extracts the archive; send uploads a zip to the
 * server that StandInServer starts; ret ends a running program and starts it again with a message.
 * Each test instance gets its own temporary folder with a db subfolder holding two small files.
 * Entries turns a zip into sorted name:content strings so archives compare as arrays.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace TORRITIX.Tests
{
    public class S6ProtTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder and never
        /// sees another test's archives.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "torritix-tests", "s6prot-" + Guid.NewGuid().ToString("N"));
        private readonly string db;

        /// <summary>
        /// The server must be up before the send and report tests. Each file's content is its own
        /// name, so restored or zipped copies can be told apart.
        /// </summary>
        public S6ProtTests()
        {
            StandInServer.Start();
            db = Path.Combine(dir, "db");
            Directory.CreateDirectory(db);
            File.WriteAllText(Path.Combine(db, "program.db"), "program");
            File.WriteAllText(Path.Combine(db, "partners.db"), "partners");
        }

        [Fact]
        public void BackupZipsEveryFileOfTheDataFolder()
        {
            S6Prot("action=backup", "db_dir=" + db, "arch=" + Path.Combine(dir, "arch.zip"));

            Assert.Equal(new[] { "partners.db:partners", "program.db:program" }, Entries(Path.Combine(dir, "arch.zip")));
        }

        [Fact]
        public void RestoreKeepsACopyEmptiesTheFolderAndExtractsTheArchive()
        {
            S6Prot("action=backup", "db_dir=" + db, "arch=" + Path.Combine(dir, "arch.zip"));
            File.WriteAllText(Path.Combine(db, "program.db"), "changed");
            File.WriteAllText(Path.Combine(db, "extra.db"), "extra");

            // Since the backup, program.db has changed and extra.db has appeared. Restore must
            // drop extra.db and bring back the old content, while before.zip must keep the
            // pre-restore state, the change and extra.db included.
            S6Prot("action=restore", "db_dir=" + db, "arch=" + Path.Combine(dir, "arch.zip"), "tmp=" + Path.Combine(dir, "before.zip"));

            Assert.Equal(new[] { "partners.db", "program.db" }, Directory.GetFiles(db).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal("program", File.ReadAllText(Path.Combine(db, "program.db")));
            Assert.Equal(new[] { "extra.db:extra", "partners.db:partners", "program.db:changed" }, Entries(Path.Combine(dir, "before.zip")));
        }

        [Fact]
        public void SendUploadsTheZipToTheServer()
        {
            // A random zip name keeps this upload apart from others in the shared upload folder;
            // the file is deleted after the check.
            string name = Guid.NewGuid().ToString("N") + ".zip";
            S6Prot("action=send", "db_dir=" + db, "tmp=" + Path.Combine(dir, name));

            string uploaded = Path.Combine(StandInServer.Uploads, name);
            StandInServer.Until(() => File.Exists(uploaded));
            Assert.Equal(new[] { "partners.db:partners", "program.db:program" }, Entries(uploaded));
            File.Delete(uploaded);
        }

        [Fact]
        public void FailedRestoreSendsTheDiagnosticReport()
        {
            // The archive path names a file that is never created, so the restore fails. The
            // report is picked out of the uploaded XML files by the path it mentions, because
            // other reports may share that folder.
            string arch = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".zip");
            S6Prot("action=restore", "db_dir=" + db, "arch=" + arch, "tmp=" + Path.Combine(dir, "before.zip"));

            string report = null;
            StandInServer.Until(() => (report = Directory.GetFiles(StandInServer.Uploads, "*.xml").FirstOrDefault(f => File.ReadAllText(f).Contains(arch))) != null);
            Assert.StartsWith("<ROOT", File.ReadAllText(report));
            Assert.Contains("<EXCEPTION><MESSAGE>", File.ReadAllText(report));
            File.Delete(report);
            // The data saved to tmp goes back into the folder.
            Assert.Equal("program", File.ReadAllText(Path.Combine(db, "program.db")));
            Assert.Equal("partners", File.ReadAllText(Path.Combine(db, "partners.db")));
        }

        [Fact]
        public void RetEndsTheProgramAndStartsItWithTheMessage()
        {
            // A program run by mono, as TORRITIX runs here; S6Prot itself runs under a wrapper (timeout) that must survive.
            string program = Path.Combine(dir, "probe.exe");
            // The compiled probe appends one line with its arguments each time it starts and then
            // sleeps 20 s. Its output file therefore counts starts, and the first run is still
            // alive when S6Prot is called.
            File.WriteAllText(program + ".cs", "class Probe { static void Main(string[] a) { System.IO.File.AppendAllText(\"" + program + ".out\", \"started: \" + string.Join(\" \", a) + \"\\n\"); System.Threading.Thread.Sleep(20000); } }");
            Assert.Equal(0, StandInServer.Run("mcs", "-out:" + program + " " + program + ".cs"));
            using (Process running = Process.Start(new ProcessStartInfo("mono", program) { UseShellExecute = false }))
            {
                StandInServer.Until(() => File.Exists(program + ".out"));

                S6Prot("action=backup", "db_dir=" + db, "arch=" + Path.Combine(dir, "arch.zip"), "ret=" + program);

                // A second line means a second start, and HasExited confirms the first process was
                // ended rather than left running beside it.
                StandInServer.Until(() => File.ReadAllLines(program + ".out").Length == 2);
                Assert.True(running.HasExited);
                Assert.Equal("started: Kopia bazy danych została utworzona", File.ReadAllLines(program + ".out")[1]);
            }
        }

        private static void S6Prot(params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "S6Prot.exe");
            // timeout 60 turns a hang into a nonzero exit code instead of a blocked test. Every
            // argument is wrapped in quotes, so paths with spaces stay single arguments.
            using (Process process = Process.Start(new ProcessStartInfo("timeout", "60 mono \"" + exe + "\" \"" + string.Join("\" \"", args) + "\"") { UseShellExecute = false, RedirectStandardInput = true }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        private static string[] Entries(string zip)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                // Sorting the name:content strings makes the checks independent of entry order
                // inside the archive.
                return archive.Entries.Select(e => e.Name + ":" + new StreamReader(e.Open()).ReadToEnd()).OrderBy(n => n).ToArray();
            }
        }
    }
}
