/*
 * Starts the program: builds an AppManager whose data folder sits under the user's local
 * application data, in a folder named after the product, and has it check the database. It then
 * creates the main window and connects the manager's notification and status bar callbacks to it
 * before running the message loop.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TORRITIX.Mainitems;
using TORRITIX.Partners;

namespace TORRITIX
{
    public static class Program
    {
        /// <summary>
        /// A message passed as the only argument (S6Prot's "ret=" restart) is shown once the main
        /// window is ready.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            AppManager appManager = CreateAppManager(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Application.ProductName));
            // Runs before any window exists, so no form queries the database ahead of the check.
            appManager.CheckDb();

            MainitemsForm form = new MainitemsForm(appManager);
            // The three callbacks are set before Application.Run, so the manager can report to the
            // window from the first message on.
            appManager.NotificationAction = form.SetStatusMessage;
            appManager.AddStatusBarItemAction = form.AddStatusBarItem;
            appManager.RemoveStatusBarItemAction = form.RemoveStatusBarItem;

            // Only exactly one argument is shown; with none or with several, nothing is shown.
            if (args.Length == 1)
            {
                MessageBox.Show(args[0], Application.ProductName);
            }
            Application.Run(form);
        }

        /// <summary>
        /// The program's AppManager over the SQLite data folder, with its three data managers.
        /// </summary>
        public static AppManager CreateAppManager(string dataDirectory)
        {
            AppManager appManager = new AppManager
            {
                Product = Application.ProductName,
                DataDirectory = dataDirectory,
                DbType = "Sqlite",
                CurrentVersion = Application.ProductVersion
            };
            // Each manager gets a provider from its own GetDatabaseProvider call; forms look
            // managers up by these keys, as MainitemsForm does with "mainitems".
            appManager.DataManagers.Add("program", new ProgramDataManager(appManager.GetDatabaseProvider()));
            appManager.DataManagers.Add("partners", new PartnersDataManager(appManager.GetDatabaseProvider()));
            appManager.DataManagers.Add("mainitems", new MainitemsDataManager(appManager.GetDatabaseProvider()));
            return appManager;
        }
    }
}
