/*
 * Wraps one SQLite database file, kept in a subfolder of the machine-wide application data folder,
 * behind static helpers. Each SQL statement is read from a .sql file named after an enum member,
 * and caller arguments are formatted into it after their single quotes are doubled. Every call
 * runs on its own new connection. Query rows come back as a key/value dictionary or are mapped by
 * reflection onto public fields of a caller-chosen type. Dumps are made by writing a script for
 * the sqlite3 executable beside the program, running it through cmd.exe and reading back its
 * output file.
 */
using PelnoDor.DAL.DbModels;

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;

using static PelnoDor.DAL.Enums;

namespace PelnoDor.DAL
{
    public static class SqliteManager
    {
        /// <summary>
        /// The app setting must be a format string with a {0} placeholder, and the database path is
        /// substituted there, so every other connection option comes from configuration.
        /// </summary>
        private static string GetConnectionString()
        {
            string connectionString = ConfigurationManager.AppSettings["SqliteConnectionString"];
            string dataSource = string.Format("{0}\\ALRARO\\PelnoDor.sqlite", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
            return string.Format(connectionString, dataSource);
        }

        public static void ExecuteBatchCommand(string command, bool asAdmin)
        {
            // Checks whether the current token lists the built-in Administrators group, with each
            // group translated to a SID before comparing.
            WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
            var administratorsGroup = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            bool isLocalAdmin = windowsIdentity.Groups.Select(g => (SecurityIdentifier)g.Translate(typeof(SecurityIdentifier))).Any(s => s == administratorsGroup);
            ProcessStartInfo startInfo;
            // The runas verb only works with UseShellExecute set to true, which rules out stream
            // redirection in this branch. Elevation is used only when both the user is an
            // administrator and the caller asks for it.
            if (isLocalAdmin && asAdmin)
            {
                startInfo = new ProcessStartInfo
                {
                    CreateNoWindow = true,
                    UseShellExecute = true,
                    Verb = "runas",
                    LoadUserProfile = true,
                    FileName = "cmd.exe",
                    Arguments = "/c " + command,
                    RedirectStandardError = false,
                    RedirectStandardOutput = false,
                };
            }
            else
            {
                startInfo = new ProcessStartInfo
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    FileName = "cmd.exe",
                    Arguments = "/c " + command,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                };
            }
            // Blocks until cmd.exe exits. The exit code and any output are not examined, so a
            // failing command is not reported.
            var process = Process.Start(startInfo);
            process.WaitForExit();
            process.Close();
            process.Dispose();
        }

        /// <summary>
        /// Expects the query to return columns named Key and Value. A repeated Key makes
        /// Dictionary.Add throw, and that exception is rethrown. A NULL Value becomes an empty
        /// string through DBNull.ToString.
        /// </summary>
        public static Dictionary<string, string> ExecuteConfigurationQuery(SqliteQueries query)
        {
            var keyValuePairs = new Dictionary<string, string>();
            string queryText = GetQuery(query.ToString());
            try
            {
                using SQLiteConnection cnn = new SQLiteConnection(GetConnectionString());
                cnn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(queryText, cnn))
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        keyValuePairs.Add(reader["Key"].ToString(), reader["Value"].ToString());
                    }
                }
                cnn.Close();
            }
            catch (Exception)
            {
                // un dizionario vuoto o parziale non sono le costanti: l'errore arriva al chiamante
                throw;
            }
            return keyValuePairs;
        }

        public static List<T> ExecuteQuery<T>(SqliteQueries query, params string[] paramArray)
        {
            List<T> results = new List<T>();
            bool isComplexObj = false;
            string queryText = GetQuery(query.ToString());
            // Null or empty arguments become empty strings, and quotes are doubled, so O'Brien is
            // inserted as O''Brien. Literal braces in the .sql file must be doubled, or
            // string.Format throws before the try block is reached.
            paramArray = paramArray.Select(item => string.IsNullOrEmpty(item) ? string.Empty : item.Replace("'", "''")).ToArray();
            queryText = string.Format(queryText, paramArray);
            try
            {
                using SQLiteConnection cnn = new SQLiteConnection(GetConnectionString());
                cnn.Open();
                using SQLiteCommand command = new SQLiteCommand(queryText, cnn);
                var dt = new DataTable();
                using SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);
                adapter.Fill(dt);

                dt.AsEnumerable().ToList().ForEach(tuple =>
                {
                    T instance = (T)Activator.CreateInstance(typeof(T));
                    foreach (DataColumn column in dt.Columns)
                    {
                        // Column names are matched to public instance fields without regard to
                        // case. Properties are never set, and columns with no matching field are
                        // skipped.
                        FieldInfo field = typeof(T).GetField(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        if (field != null)
                        {
                            // String fields count as class types here. The flag lives outside the
                            // lambda, so once any row sets it, every later row also calls MapObj.
                            if (field.FieldType.IsClass)
                            {
                                isComplexObj = true;
                            }
                            object value = Convert.ChangeType(tuple[column], field.FieldType);
                            field.SetValue(instance, value);
                        }
                    }
                    if (isComplexObj)
                    {
                        // When the flag is set, T must have a public parameterless method named
                        // MapObj, or GetMethod returns null and the call fails.
                        typeof(T).GetMethod("MapObj").Invoke(instance, null);
                    }
                    results.Add(instance);
                });
                cnn.Close();
            }
            catch (Exception)
            {
                // una lista vuota o parziale non è il risultato della query: l'errore arriva al chiamante
                throw;
            }
            return results;
        }

        /// <summary>
        /// Resolves the SQL text from the enum name, e.g. a member X loads Queries\X.sql, and then
        /// formats and runs it like raw SQL.
        /// </summary>
        public static bool ExecuteCommand(SqliteCommands cmd, params string[] paramArray)
        {
            return ExecuteCommand(GetQuery(cmd.ToString()), paramArray);
        }

        /// <summary>
        /// Any exception while opening the connection or executing the statement is reported only
        /// as a false return. A file or format error before the try block still throws.
        /// </summary>
        public static bool ExecuteCommand(string sql, params string[] paramArray)
        {
            bool success = true;
            paramArray = paramArray.Select(item => string.IsNullOrEmpty(item) ? string.Empty : item.Replace("'", "''")).ToArray();
            sql = string.Format(sql, paramArray);
            try
            {
                using SQLiteConnection cnn = new SQLiteConnection(GetConnectionString());
                cnn.Open();
                using SQLiteCommand mycommand = new SQLiteCommand(sql, cnn);
                mycommand.ExecuteNonQuery();
                cnn.Close();
            }
            catch (Exception)
            {
                success = false;
            }
            return success;
        }

        public static string GetQuery(string fileName)
        {
            string file = fileName + ".sql";
            var folderPath = AppDomain.CurrentDomain.BaseDirectory;
            string path = Path.Combine(folderPath, "Queries", file);
            // A missing file throws from File.ReadAllText instead of returning an empty query.
            return File.ReadAllText(path);
        }

        /// <summary>
        /// A null tableName dumps the whole database. "Constants" produces the line .dump
        /// 'Constants'. Backslashes become forward slashes for the sqlite3 dot-commands.
        /// </summary>
        public static string DumpDBOrTable(string tableName = null)
        {
            string commonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string alraroFolderData = (commonApplicationData + "/ALRARO/").Replace("\\", "/");
            var script = string.Format(".open {0}PelnoDor.sqlite\n.cd {0}\n.output bck.sql\n.dump {1}{2}{3}\n.quit", alraroFolderData, tableName != null ? "'" : string.Empty, tableName ?? string.Empty, tableName != null ? "'" : string.Empty);
            File.WriteAllText(string.Format("{0}executeBck.sql", alraroFolderData), script);
            ExecuteBatchCommand(string.Format("\"{1}sqlite3.exe\" < {0}executeBck.sql", alraroFolderData, AppDomain.CurrentDomain.BaseDirectory), true);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            string bckPath = alraroFolderData + "bck.sql";
            string batchBckPath = alraroFolderData + "executeBck.sql";
            // The dump is read from bck.sql, which the script selected as its output. The helper
            // script and that output are then deleted, so only the returned text remains.
            string bck = File.ReadAllText(bckPath);
            File.Delete(bckPath);
            File.Delete(batchBckPath);
            return bck;
        }

        /// <summary>
        /// Only exact INSERT headers for these two tables are rewritten. When the dump is replayed,
        /// rows whose keys already exist are replaced instead of causing constraint errors, while
        /// other tables keep plain INSERTs.
        /// </summary>
        public static string FixToReplaceStatements(string bck)
        {
            bck = bck.Replace("INSERT INTO TaskPlaceDescriptions VALUES", "REPLACE INTO TaskPlaceDescriptions VALUES");
            bck = bck.Replace("INSERT INTO Constants VALUES", "REPLACE INTO Constants VALUES");
            return bck;
        }
    }
}
