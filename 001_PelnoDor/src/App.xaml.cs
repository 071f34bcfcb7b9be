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
            // The shared folder and database are prepared before any window is built, so nothing
            // created afterwards finds them missing.
            PrepareDatabase();

            // The window's DataContext must be an AllViewModels; the cast below throws
            // InvalidCastException otherwise.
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
        // sqlite3.exe resta nella cartella del programma: SqliteManager.DumpDBOrTable lo lancia da lì, non dalla cartella condivisa.
        private static void PrepareDatabase()
        {
            new CommonApplicationData("ALRARO", "", true);
            SqliteManager.ExecuteCommand(SqliteManager.GetQuery("CreateDatabase"));
        }
    }
}
