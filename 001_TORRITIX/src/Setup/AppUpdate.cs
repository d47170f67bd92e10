/*
 * Checks an update service for a newer release of the product, then drives a status-bar workflow
 * that fetches the installer over FTP and launches it. Check asks the service for the latest
 * version and setup file name and compares that version with CurrentVersion. When the service's
 * version is newer, Check offers an install button if the setup file is already on disk, or a
 * download button otherwise. The download runs on a BackgroundWorker: it lists the FTP folder to
 * learn the file size, streams the file to disk and reports percentages. On completion the
 * progress and cancel items are replaced by a close button, or, on success, Check runs again so
 * that the install button appears. The host must set Product, CurrentVersion and the three
 * callbacks before calling Check, and all UI goes through those callbacks, which are skipped when
 * null.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

namespace TORRITIX.Setup
{
    public class AppUpdate
    {
        const string baseurl = "ftp://ftp.updates.example";
        /// <summary>
        /// The FTP credentials are read from the application settings once, when the type is first
        /// used, and both the directory listing and the file download send them.
        /// </summary>
        static readonly string ftpusr = ConfigurationManager.AppSettings["UpdateFtpUser"];
        static readonly string ftppass = ConfigurationManager.AppSettings["UpdateFtpPassword"];

        /// <summary>
        /// Empty until GetLastVersion succeeds; Check treats an empty value as no update
        /// information and does nothing.
        /// </summary>
        private string lastVersion = "";
        private string currentVersion = "";
        private string product;
        private string setupFilename;
        /// <summary>
        /// Set by SetDownloadStatus, and read by Download, RemoveSetupFile and the install handler,
        /// so it is in place before any of them can run.
        /// </summary>
        private string setupTargetFullPath;
        /// <summary>
        /// These are host callbacks: one shows a message text, and the other two place and remove
        /// items in the host's status bar.
        /// </summary>
        private Action<string> notificationAction;
        private Action<DevExpress.XtraBars.BarItem> addStatusBarItemAction;
        private Action<DevExpress.XtraBars.BarItem> removeStatusBarItemAction;
        /// <summary>
        /// Each status-bar item is created when its step begins and handed to the add callback,
        /// then set to null after removal so that the next step builds a fresh one.
        /// </summary>
        BarEditItem barProgressItem;
        RepositoryItemProgressBar barProgress;
        BarButtonItem downloadButton;
        BarButtonItem installButton;
        BarButtonItem cancelButton;
        BarButtonItem closeButton;
        BarListItem stringList;
        /// <summary>
        /// A new worker is created for each download; the cancel handler checks its state and
        /// Download polls it for cancellation.
        /// </summary>
        BackgroundWorker downloadWorker;

        public string Product { get => product; set => product = value; }
        public string LastVersion { get => lastVersion; set => lastVersion = value; }
        public string SetupFilename { get => setupFilename; set => setupFilename = value; }
        public string CurrentVersion { get => currentVersion; set => currentVersion = value; }
        public Action<string> NotificationAction { get => notificationAction; set => notificationAction = value; }
        public Action<BarItem> AddStatusBarItemAction { get => addStatusBarItemAction; set => addStatusBarItemAction = value; }
        public string SetupTargetFullPath { get => setupTargetFullPath; set => setupTargetFullPath = value; }
        public Action<BarItem> RemoveStatusBarItemAction { get => removeStatusBarItemAction; set => removeStatusBarItemAction = value; }

        /// <summary>
        /// Called by the host, and again after a finished download or a close click, each time
        /// querying the service afresh.
        /// </summary>
        public void Check()
        {
            GetLastVersion();
            
            if (!string.IsNullOrEmpty(lastVersion))
            {

                // porownanie wersji

                Version a = new Version(CurrentVersion);
                Version b = new Version(LastVersion);

                // Example: CurrentVersion 1.2.0 against LastVersion 1.3.0 compares as -1, so an
                // update is offered; an equal or older server version leaves the status bar
                // untouched.
                if (a.CompareTo(b) == -1)
                {
                    SetDownloadStatus();
                }
            }
        }
        /// <summary>
        /// Forwards the text to the host's notification callback; without a callback the message is
        /// dropped.
        /// </summary>
        private void Notification(string text)
        {
            if (notificationAction != null)
            {
                notificationAction(text);
            }
        }
        /// <summary>
        /// Public wrapper that passes the item to the host callback, doing nothing when no callback
        /// is set.
        /// </summary>
        public void AddStatusBarItem(BarItem barItem)
        {
            if (AddStatusBarItemAction != null)
            {
                AddStatusBarItemAction(barItem);
            }
        }
        public void RemoveStatusBarItem(BarItem barItem)
        {
            if (RemoveStatusBarItemAction != null)
            {
                RemoveStatusBarItemAction(barItem);
            }
        }

        /// <summary>
        /// Chooses which button to offer by whether the installer named by the server already
        /// exists at the target path, a fixed Setup subfolder under the local application data
        /// folder.
        /// </summary>
        private void SetDownloadStatus()
        {
            SetupTargetFullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dorronia", "Setup", SetupFilename);

            if (File.Exists(SetupTargetFullPath))
            {
                Notification($"Jest nowa wersja programu {LastVersion}  Gotowa do zainstalowania Czy chcesz ją zainstalować ? ");

                installButton = new BarButtonItem();
                installButton.Caption = "Zainstaluj";
                installButton.Name = "installButton";
                installButton.Border = DevExpress.XtraEditors.Controls.BorderStyles.Office2003;
                installButton.ItemClick += installButtonn_ItemClick;

                AddStatusBarItem(installButton);
            }
            else
            {
                Notification($"Jest nowa wersja programu {LastVersion}  Czy chcesz ją pobrać ? ");

                downloadButton = new BarButtonItem();
                downloadButton.Caption = "Pobierz";
                downloadButton.Name = "downloadButton";
                downloadButton.Border = DevExpress.XtraEditors.Controls.BorderStyles.Office2003;
                downloadButton.ItemClick += downloadButtonn_ItemClick;

                AddStatusBarItem(downloadButton);
            }

        }

        /// <summary>
        /// Replaces the download button with a 0 to 100 percent progress bar and a cancel button,
        /// then starts the worker. Download runs on a pool thread, while ProgressChanged and
        /// RunWorkerCompleted are raised through the synchronization context captured by
        /// RunWorkerAsync, which on the UI thread is that thread.
        /// </summary>
        private void downloadButtonn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            RemoveStatusBarItem(downloadButton);
            downloadButton = null;

            barProgressItem = new BarEditItem();
            barProgress = new RepositoryItemProgressBar();
            barProgress.PercentView = true;              
            barProgress.Minimum = 0;
            barProgress.Maximum = 100;
            barProgress.BestFitWidth = 200;
            barProgressItem.Edit = barProgress;
            barProgressItem.Name = "bar_progress";
            barProgressItem.Border = DevExpress.XtraEditors.Controls.BorderStyles.Office2003;
            barProgressItem.EditWidth = 200;

            AddStatusBarItem(barProgressItem);

            cancelButton = new BarButtonItem();
            cancelButton.Caption = "Przerwij";
            cancelButton.Name = "cancelButton";
            cancelButton.Border = DevExpress.XtraEditors.Controls.BorderStyles.Office2003;
            cancelButton.ItemClick += cancelButtonn_ItemClick;

            AddStatusBarItem(cancelButton);

            Notification("Aktualizacja jest pobierana ...");

            downloadWorker = new BackgroundWorker();
            downloadWorker.DoWork += DownloadWorker_DoWork;
            downloadWorker.RunWorkerCompleted += DownloadWorker_RunWorkerCompleted;
            // Both flags must be on, or CancelAsync and ReportProgress throw
            // InvalidOperationException.
            downloadWorker.WorkerSupportsCancellation = true;
            downloadWorker.WorkerReportsProgress = true;
            downloadWorker.ProgressChanged += DownloadWorker_ProgressChanged;
            downloadWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Receives whole percents from Download and shows them in the progress bar.
        /// </summary>
        private void DownloadWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            barProgressItem.EditValue = e.ProgressPercentage;
        }

        /// <summary>
        /// The close button carries in its Tag the items that must be removed with it; an empty
        /// array means it removes only itself.
        /// </summary>
        private void AddCloseButton(BarItem[] closeItems)
        {
            closeButton = new BarButtonItem();
            closeButton.Tag = closeItems;
            closeButton.Caption = "Zamknij";
            closeButton.Name = "closeButton";
            closeButton.Border = DevExpress.XtraEditors.Controls.BorderStyles.Office2003;
            closeButton.ItemClick += closeButtonn_ItemClick;

            AddStatusBarItem(closeButton);
        }
        /// <summary>
        /// Deletes a partial or failed download so that a later Check does not mistake it for a
        /// ready installer.
        /// </summary>
        private void RemoveSetupFile()
        {
            // usun plik

            FileInfo myFile = new FileInfo(setupTargetFullPath);
            if (myFile.Exists)
            {
                myFile.Delete();
            }
        }

        /// <summary>
        /// Always clears the progress and cancel items first, then handles one of three outcomes:
        /// cancelled, failed or finished.
        /// </summary>
        private void DownloadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            RemoveStatusBarItem(cancelButton);
            RemoveStatusBarItem(barProgressItem);
            barProgressItem = null;
            cancelButton = null;

            // When cancelled, only a close button is shown and the partial file is deleted.
            if (e.Cancelled)
            {
                AddCloseButton(new BarItem[] { });
                Notification($"Pobieranie aktualizacji zostało przerwane");
                RemoveSetupFile();

            }
            else if (e.Error != null)
            {

                // When failed, the exception message is shown in a list item, and that item is
                // stored in the close button so both are removed together.
                stringList = new BarListItem();
                stringList.Caption = "...";
                stringList.Name = "errorMessage";
                stringList.Strings.Add(e.Error.Message);

                AddStatusBarItem(stringList);

                AddCloseButton(new BarItem[] { stringList });
                Notification($"W czasie pobierania aktualizacji wystąpił błąd");
                RemoveSetupFile();

            }
            else
            {
                // When finished, Check now finds the file on disk and therefore shows the install
                // button.
                Notification($"Aktualizacja została pobrana");
                Check();
            }
        }

        /// <summary>
        /// Runs on the worker thread; any exception thrown by Download reaches RunWorkerCompleted
        /// as e.Error.
        /// </summary>
        private void DownloadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Download(e);
        }

        /// <summary>
        /// Starts the downloaded installer directly, without the shell, and ends this application
        /// with exit code 0 right after, without waiting for the installer.
        /// </summary>
        private void installButtonn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // run install file

            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            processStartInfo.FileName = setupTargetFullPath;
            processStartInfo.UseShellExecute = false;
            processStartInfo.RedirectStandardOutput = false;
            
            using (Process process = Process.Start(processStartInfo))
            {
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Removes every item stored in the close button's Tag plus the button itself, clears the
        /// message and calls Check again, which offers the download once more if the update is
        /// still pending.
        /// </summary>
        private void closeButtonn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {

            BarItem[] items = (BarItem[]) closeButton.Tag;

            for (int i = 0; i < items.Length; i++)
            {
                RemoveStatusBarItem(items[i]);
                items[i] = null;
            }

            RemoveStatusBarItem(closeButton);
            closeButton = null;
            Notification("");
            Check();
        }

        /// <summary>
        /// Only requests cancellation, and the worker stops at its next chunk check in Download;
        /// the guard skips the request when no download is running or one is already pending.
        /// </summary>
        private void cancelButtonn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if ( downloadWorker != null && downloadWorker.IsBusy && !downloadWorker.CancellationPending)
            {
                downloadWorker.CancelAsync();
             }

        }
        /// <summary>
        /// Posts the product name as the appname form field and expects XML with ROOT/LAST/VERSION
        /// and ROOT/LAST/SETUPFILE; exceptions are caught here and do not reach Check.
        /// </summary>
        private void GetLastVersion()
        {
            // wyslanie zapytania do serwera o wersje
            try
            {

                byte[] bytes;
                String responseString;



                using (var wb = new WebClient())
                {

                    var data = new NameValueCollection();
                    data["appname"] = Product;

                    bytes = wb.UploadValues("http://updates.example/App/getLastVer", "POST", data);
                }

                responseString = Encoding.UTF8.GetString(bytes);

                // analiza XML

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(responseString);

                XmlNode version_node = doc.SelectSingleNode(string.Format("ROOT/LAST/VERSION"));
                XmlNode setupFile_node = doc.SelectSingleNode(string.Format("ROOT/LAST/SETUPFILE"));


                // If either node is missing, SelectSingleNode returns null and this access throws,
                // so the method ends in the catch before any field is set.
                string setupName = setupFile_node.InnerText;

                // nazwa pliku instalacyjnego musi byc sama nazwa pliku, bez katalogow

                if (string.IsNullOrEmpty(setupName) || setupName != Path.GetFileName(setupName) || setupName == "." || setupName == "..")
                {
                    // Example: a server value of sub/setup.exe fails because GetFileName yields
                    // setup.exe, and an empty value, "." or ".." fail as well; the throw skips the
                    // assignments below, so the fields keep their earlier values.
                    throw new InvalidDataException("Niepoprawna nazwa pliku instalacyjnego");
                }

                lastVersion = version_node.InnerText;
                setupFilename = setupName;


                Version v = new Version("");

            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Runs on the worker thread and makes two FTP requests: a detailed listing of the base
        /// folder to learn the setup file's size for progress, then the download itself into
        /// SetupTargetFullPath.
        /// </summary>
        private void Download(DoWorkEventArgs e)
        {
            // bezwgledne katalog docelowy

            DirectoryInfo targetDir = new DirectoryInfo(Path.GetDirectoryName(SetupTargetFullPath));

            // stworz katalog

            if (!targetDir.Exists)
            {
                targetDir.Create();
            }

            // Joins the FTP base address with the server-supplied name, which GetLastVersion has
            // limited to a bare file name.
            string downloadFile = string.Format($"{baseurl}/{SetupFilename}");

            NetworkCredential credential = new NetworkCredential(ftpusr, ftppass);

            // Stays 0 if the listing has no regular file with exactly this name, in which case no
            // progress is reported.
            int downloadSize = 0;

            // pobranie dlugosci pliku

            WebRequest request = WebRequest.Create(baseurl);
            request.Credentials = credential;
            request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;

            StreamReader streamReader = new StreamReader(((FtpWebResponse)request.GetResponse()).GetResponseStream());

            // Matches a Unix-style long listing line with named groups for perm, iondes, user,
            // owner, size, a three-letter month, day, yearTime and name, where name takes the rest
            // of the line.
            string pattern = @"(?<perm>[drwxt-]*)\s+(?<iondes>\d{1,})\s+(?<user>[\w_]+)\s+(?<owner>\d{1,})\s+(?<size>\d{1,})\s+(?<month>Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)\s+(?<day>\d{1,})\s+(?<yearTime>[0123456789:]+)\s+(?<name>.+)";

            Regex r = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);

            List<FileFtpInfo> ls = new List<FileFtpInfo>();

            while (!streamReader.EndOfStream)
            {
                // Lines that don't match still yield an entry with default values, which is never
                // taken as the setup file because IsFile stays false.
                FileFtpInfo info = new FileFtpInfo();
                string line = streamReader.ReadLine();
                Match m = r.Match(line);
                if (m.Success)
                {
                    info.Permissions = m.Groups["perm"].Value;
                    info.Iondes = int.Parse(m.Groups["iondes"].Value);
                    info.User = m.Groups["user"].Value;
                    info.Owner = int.Parse(m.Groups["owner"].Value);
                    info.Name = m.Groups["name"].Value;
                    info.Size = int.Parse(m.Groups["size"].Value);

                    int month;
                    int year = DateTime.Today.Year;
                    int day;
                    int hour = 0;
                    int minut = 0;

                    string yearTime = m.Groups["yearTime"].Value;
                    // A listing shows a time such as 12:30 for recent files and a year otherwise;
                    // with a time the current year is assumed, and with a year the time is
                    // midnight.
                    if (yearTime.Contains(":"))
                    {
                        string[] times = yearTime.Split(':');
                        hour = int.Parse(times[0]);
                        minut = int.Parse(times[1]);
                    }
                    else
                    {
                        year = int.Parse(yearTime);
                    }

                    day = int.Parse(m.Groups["day"].Value);
                    month = getMonth(m.Groups["month"].Value);

                    info.LastModified = new DateTime(year, month, day, hour, minut, 0);

                    // The first character of the line marks the kind: d for a directory and - for
                    // a regular file, while other kinds get neither flag.
                    if (line.StartsWith("d"))
                    {
                        info.IsDirectory = true;
                    }

                    if (line.StartsWith("-"))
                    {
                        info.IsFile = true;
                    }


                }
                if ( info.IsFile == true && info.Name == SetupFilename )
                {
                    downloadSize = info.Size;
                }
                ls.Add(info);

            }
            streamReader.Close();

            double lastPercent;

            lastPercent = 0;

            // pobranie pliku

            WebRequest request2 = WebRequest.Create(downloadFile);
            request2.Credentials = credential;
            request2.Method = WebRequestMethods.Ftp.DownloadFile;

            using (Stream ftpStream = request2.GetResponse().GetResponseStream())
            using (Stream fileStream = File.Create(SetupTargetFullPath))
            {
                byte[] buffer = new byte[10240];
                int read;
                while ((read = ftpStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Checked once per 10240-byte chunk. On cancel the method returns with
                    // e.Cancel set, so RunWorkerCompleted sees Cancelled and deletes the partial
                    // file, while the using blocks still close both streams.
                    if (downloadWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    fileStream.Write(buffer, 0, read);
                    // Position counts the bytes written so far, and the int cast holds sizes up to
                    // int.MaxValue.
                    int position = (int)fileStream.Position;

                    if (downloadSize > 0)
                    {
                        // Example: with downloadSize 51200, a position of 10240 gives 20.0 and is
                        // reported as 20, and 20480 gives 40.
                        double percent = ((double)position / (double)downloadSize * 100.00);
                        int newPercent = Convert.ToInt32(percent);

                        // Reports only when the rounded percent rises, so the bar is not updated
                        // for every chunk.
                        if (newPercent > Convert.ToInt32(lastPercent))
                        {
                            downloadWorker.ReportProgress(newPercent);
                            lastPercent = percent;
                        }


                    }
                }
            }
        }

        /// <summary>
        /// Turns the three-letter month from the listing into 1 to 12; any text not spelled exactly
        /// as in the cases, including different letter case, yields 1.
        /// </summary>
        private int getMonth(string txt)
        {
            switch (txt)
            {
                case "Jan": return 1;
                case "Feb": return 2;
                case "Mar": return 3;
                case "Apr": return 4;
                case "May": return 5;
                case "Jun": return 6;
                case "Jul": return 7;
                case "Aug": return 8;
                case "Sep": return 9;
                case "Oct": return 10;
                case "Nov": return 11;
                case "Dec": return 12;
            }

            return 1;
        }
    }
}
