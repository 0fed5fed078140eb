using System;
using System.Data.SQLite;
using System.IO;

namespace GartaRix.EntityFramework
{
    /// <summary>
    /// Creates the tables (Sql/Schema.sql) and the start data (Sql/Seed.sql) in an empty SQLite database.
    /// </summary>
    public static class SchemaInstaller
    {
        /// <summary>
        /// Does nothing when the database already has the tables (Sys_States is looked for).
        /// </summary>
        public static void Install(string connectionString)
        {
            var sqlFolder = Path.Combine(AppContext.BaseDirectory, "Sql");
            using (var conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (var check = conn.CreateCommand())
                {
                    check.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = 'Sys_States'";
                    if (Convert.ToInt64(check.ExecuteScalar()) > 0)
                    {
                        return;
                    }
                }
                using (var tran = conn.BeginTransaction())
                {
                    foreach (var file in new[] { "Schema.sql", "Seed.sql" })
                    {
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.Transaction = tran;
                            cmd.CommandText = File.ReadAllText(Path.Combine(sqlFolder, file));
                            cmd.ExecuteNonQuery();
                        }
                    }
                    tran.Commit();
                }
            }
        }
    }
}
