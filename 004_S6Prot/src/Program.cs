/*
 * Backs up, restores or uploads the files of a database folder as a zip archive, driven by
 * key=value command-line arguments. Main parses the arguments, kills running copies of the program
 * named by ret if that key is given, then runs the chosen action through BackupData, RestoreData
 * and SendData. Each of these reports any exception through SimpleDiag and returns false instead
 * of throwing. On success the ret program is started again with a status message. Restore and send
 * both first zip the folder to the tmp path, and restore uses that copy to put the folder back if
 * extraction fails.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;

namespace S6Prot
{
    class Program
    {
        static void Main(string[] args)
        {
            // Only the first value given for a key is kept, so in "action=backup action=restore"
            // the second one is ignored.
            var Params = new Dictionary<string, string>();

            foreach (var item in args)
            {
                // Splitting at the first '=' lets values contain '=': "db_dir=/a=b" gives key
                // db_dir and value /a=b.
                var ind = item.IndexOf('=');
                var key = item.Substring(0, ind);
                var val = item.Substring(ind+1);

                if (!Params.ContainsKey(key))
                {
                    Params.Add(key, val);
                }
            }

            if (Params.ContainsKey("ret"))
            {
                // Every process matching the ret program, by process name or as a Mono assembly,
                // is killed before any archive work; the same program is started again only when
                // the action succeeds.
                var process_ret = Array.FindAll(Process.GetProcesses(), p => IsRunning(p, Params["ret"]));

                if (process_ret != null)
                {
                    foreach (var process in process_ret)
                    {
                        process.Kill();
                    }
                }
            }

            string m = "";
            // An action other than backup, restore or send reaches default and does nothing.
            switch (Params["action"])
            {
                case "backup":
                    
                    if (BackupData(Params["db_dir"], Params["arch"]))
                    {
                        m = "Kopia bazy danych została utworzona";

                        if (Params.ContainsKey("ret"))
                        {
                            StartProcess(Params["ret"], m);
                        }
                    }
                    break;

                case "restore":

                    // The current folder contents are zipped to tmp before anything is deleted, so
                    // the fallback below has a copy to restore from.
                    if (BackupData(Params["db_dir"], Params["tmp"]))
                    {
                        if (RestoreData(Params["arch"], Params["db_dir"]))
                        {
                            m = "Baza danych została odtworzona";

                            if (Params.ContainsKey("ret"))
                            {
                                StartProcess(Params["ret"], m);
                            }
                        }
                        else
                        {
                            // The data saved to tmp just before goes back into the emptied folder.
                            RestoreData(Params["tmp"], Params["db_dir"]);
                        }
                    }
                    break;

                case "send":
                    
                    // The upload sends the freshly built tmp archive, not the arch path.
                    if (BackupData(Params["db_dir"], Params["tmp"]))
                    {
                        if (SendData(Params["tmp"]))
                        {
                            m = "Dane zostały wysłane";

                            if (Params.ContainsKey("ret"))
                            {
                                StartProcess(Params["ret"], m);
                            }
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        static bool BackupData(string db_dir, string arch)
        {
            try
            {
                if (File.Exists(arch))
                {
                    File.Delete(arch);
                }

                Thread.Sleep(1000);

                using (ZipArchive zip = ZipFile.Open(arch, ZipArchiveMode.Create))
                {
                    // Only files directly in db_dir are archived; subfolders are not included.
                    var files = Directory.GetFiles(db_dir);

                    foreach (var item in files)
                    {
                        // Each file gets up to 20 lock checks one second apart, about 20 seconds
                        // at most. After the last check the file is added anyway, and if it is
                        // still locked CreateEntryFromFile throws, so the backup ends with false.
                        for (int i = 0; i < 20; i++)
                        {
                            if (CheckLocked(item))
                            {
                                Thread.Sleep(1000);
                                continue;
                            }
                            break;
                        }
                        zip.CreateEntryFromFile(item, Path.GetFileName(item));
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                new SimpleDiag() { Exception = e }.Send();
            }

            return false;
        }

        static bool RestoreData(string arch, string db_dir)
        {
            try
            {
                // Only the top-level files are removed before extraction writes the archive's
                // entries into the same folder.
                foreach (var item in Directory.GetFiles(db_dir))
                {
                    File.Delete(item);
                }

                ZipFile.ExtractToDirectory(arch, db_dir);
                return true;
            }
            catch (Exception e)
            {
                new SimpleDiag() { Exception = e }.Send();
            }

            return false;
        }

        static bool SendData(string arch)
        {
            try
            {
                var name = Path.GetFileName(arch);
                // The remote file takes the local archive's file name. The credentials and the
                // 2000 ms timeout match those SimpleDiag uses.
                var req = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(string.Format("ftp://diag.example/{0}", name));
                req.Method = System.Net.WebRequestMethods.Ftp.UploadFile;
                req.Credentials = new System.Net.NetworkCredential(ConfigurationManager.AppSettings["DiagnosticsFtpUser"], ConfigurationManager.AppSettings["DiagnosticsFtpPassword"]);
                req.Timeout = 2000;

                using (FileStream arc = File.Open(arch, FileMode.Open, FileAccess.Read))
                using (var stream = req.GetRequestStream())
                {
                    arc.CopyTo(stream);
                }

                return true;
            }
            catch (Exception e)
            {
                new SimpleDiag() { Exception = e }.Send();
            }

            return false;
        }

        /// <summary>
        /// The message is wrapped in quotes so it reaches the program as one argument. The using
        /// block only releases the Process handle; it does not wait for the program to exit.
        /// </summary>
        static void StartProcess(string process_name, string msg)
        {
            var process = new ProcessStartInfo();
            process.FileName = process_name;
            process.Arguments = string.Format("\"{0}\"", msg);
            process.UseShellExecute = false;
            process.RedirectStandardOutput = false;

            using (var proc_start = Process.Start(process)) { }
        }

        // Under Mono the program is the assembly argument of a "mono" process (the first argument
        // after mono's own options), so that command line is read too
        static bool IsRunning(Process process, string program)
        {
            try
            {
                // The first match compares the process name with the program's name without
                // extension, ignoring case, so "App.exe" matches a process named "app".
                if (string.Compare(process.ProcessName, Path.GetFileNameWithoutExtension(program), true) == 0)
                {
                    return true;
                }

                // The /proc cmdline file holds the arguments separated by NUL characters. Where it
                // cannot be read, the catch below returns false.
                var argv = File.ReadAllText("/proc/" + process.Id + "/cmdline").Split('\0');
                // The search starts after argv[0] and finds the first argument not starting with
                // "-". It yields -1 when there is none, which the assembly > 0 test rejects.
                var assembly = Array.FindIndex(argv, 1, a => !a.StartsWith("-"));
                // Only this Mono branch excludes the current process; the name match above does
                // not.
                return process.Id != Process.GetCurrentProcess().Id && Path.GetFileName(argv[0]).StartsWith("mono")
                    && assembly > 0 && Path.GetFileName(argv[assembly]) == Path.GetFileName(program);
            }
            catch (Exception)
            {
                return false;
            }
        }

        static bool CheckLocked(string filename)
        {
            try
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(filename);
                // Opening with FileShare.None fails with IOException while any other handle has
                // the file open. Other exceptions are not caught here and reach the caller's
                // catch.
                using (System.IO.FileStream fs = fi.Open(System.IO.FileMode.Open, System.IO.FileAccess.Read,
                System.IO.FileShare.None)) { fs.Close(); }
            }
            catch (System.IO.IOException)
            {
                return true;
            }
            return false;
        }
    }
}
