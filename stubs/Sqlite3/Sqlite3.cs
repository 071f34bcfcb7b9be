// Stand-in for the SQLite command-line shell (sqlite3.exe): reads a dot-command script from standard input and runs, through System.Data.SQLite, only the commands SqliteManager.DumpDBOrTable writes.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace Sqlite3
{
    public static class Program
    {
        /// <summary>Runs .open PATH, .cd DIR, .output FILE, .dump ['TABLE'] and .quit, one a line; an error is written to standard error and the script goes on.</summary>
        public static int Main()
        {
            SQLiteConnection db = null;
            TextWriter output = Console.Out;
            int result = 0;
            string line;
            while ((line = Console.In.ReadLine()) != null && line.Trim() != ".quit")
            {
                line = line.Trim();
                int space = line.IndexOf(' ');
                string command = space < 0 ? line : line.Substring(0, space);
                string argument = space < 0 ? string.Empty : line.Substring(space + 1).Trim().Trim('\'', '"');
                try
                {
                    switch (command)
                    {
                        case "":
                            break;
                        case ".open":
                            db = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = argument }.ToString());
                            db.Open();
                            break;
                        case ".cd":
                            Directory.SetCurrentDirectory(argument);
                            break;
                        case ".output":
                            output = new StreamWriter(argument) { NewLine = "\n" };
                            break;
                        case ".dump":
                            Dump(db, argument.Length == 0 ? null : argument, output);
                            break;
                        default:
                            throw new NotSupportedException("unknown command: \"" + line + "\"");
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Error: " + e.Message);
                    result = 1;
                }
            }
            output.Dispose();
            db?.Dispose();
            return result;
        }

        /// <summary>
        /// Like the shell's .dump: the CREATE statement of the table named tableName (of every table when null), then one
        /// INSERT INTO Table VALUES(...); a row, the values written by SQLite's quote() so that they run back.
        /// </summary>
        private static void Dump(SQLiteConnection db, string tableName, TextWriter output)
        {
            string filter = tableName == null ? string.Empty : " AND name LIKE '" + tableName.Replace("'", "''") + "'";
            // Unlike the sqlite3 shell's .dump, this writes no BEGIN TRANSACTION and COMMIT around
            // the output and leaves out indexes, triggers and views: only table definitions and
            // their rows.
            foreach (string[] table in Rows(db, "SELECT name, sql FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'" + filter))
            {
                output.WriteLine(table[1] + ";");
                IEnumerable<string> values = Rows(db, "SELECT name FROM pragma_table_info('" + table[0] + "')").Select(column => "quote(\"" + column[0] + "\")");
                foreach (string[] row in Rows(db, "SELECT 'INSERT INTO " + table[0] + " VALUES(' || " + string.Join(" || ',' || ", values) + " || ');' FROM \"" + table[0] + "\""))
                {
                    output.WriteLine(row[0]);
                }
            }
        }

        /// <summary>Every row of the query, its values as strings.</summary>
        private static List<string[]> Rows(SQLiteConnection db, string sql)
        {
            var rows = new List<string[]>();
            using (var command = new SQLiteCommand(sql, db))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i))).ToArray());
                }
            }
            return rows;
        }
    }
}
