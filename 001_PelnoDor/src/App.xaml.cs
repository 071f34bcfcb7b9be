using System;
using System.IO;
using System.Windows;
using PelnoDor.DAL;
using PelnoDor.Helpers;
using PelnoDor.ViewModels;

namespace PelnoDor
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            PrepareDatabase();

            var window = new MainWindow();
            MainWindow = window;
            window.Show();

            // Un file .rsf passato sulla riga di comando (doppio clic sul file) viene aperto subito.
            if (e.Args.Length > 0 && File.Exists(e.Args[0]))
            {
                ((AllViewModels)window.DataContext).OpenFromStart(e.Args[0]);
            }
        }

        // Crea %ProgramData%\ALRARO e lancia lo script del database (CREATE TABLE IF NOT EXISTS, INSERT OR IGNORE):
        // su una macchina pulita crea il database, altrimenti non cambia nulla.
        // Vi copia anche sqlite3.exe con le sue librerie, se mancano: SqliteManager.DumpDBOrTable lo lancia da lì.
        private static void PrepareDatabase()
        {
            new CommonApplicationData("ALRARO", "", true);
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ALRARO");
            foreach (string file in new[] { "sqlite3.exe", "System.Data.SQLite.dll", "e_sqlite3.dll" })
            {
                string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
                string target = Path.Combine(folder, file);
                if (File.Exists(source) && !File.Exists(target)) File.Copy(source, target);
            }
            SqliteManager.ExecuteCommand(SqliteManager.GetQuery("CreateDatabase"));
        }
    }
}
