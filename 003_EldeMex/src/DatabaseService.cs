/*
 * Runs a SQL script file against a named database inside one transaction, optionally creating that
 * database first. RunScript splits the file into batches at lines reading GO, runs each batch and
 * then any extra commands on the same connection and transaction, and commits only after all of
 * them succeed. RunCommand is the single execution point: on a SqlException it rolls back,
 * switches to master, drops the named database and rethrows, wrapping the error with the failing
 * command text. RunCreateScript calls CreateDatabase on its own connection before RunScript, so
 * the database exists by the time ChangeDatabase selects it.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text;

namespace EldeMex
{
    public class DatabaseService
    {
        public void RunScript(string connectionString, string pathToDatabaseScript, string databaseName,
            string[] extraCommands = null)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                // The target is selected here rather than in the connection string; this fails if
                // the database does not exist.
                connection.ChangeDatabase(databaseName);
                using (var transaction = connection.BeginTransaction())
                {
                    using (var reader = new StreamReader(new FileInfo(pathToDatabaseScript).FullName))
                    {
                        while (!reader.EndOfStream)
                        {
                            var sqlStatement = new StringBuilder();
                            var command = connection.CreateCommand();
                            command.Transaction = transaction;

                            // Collects lines until one that is just GO, ignoring case and
                            // surrounding spaces, and drops the GO line itself; a line such as "GO
                            // 5" does not split the batch and is sent as SQL.
                            while (!reader.EndOfStream)
                            {
                                var line = reader.ReadLine();
                                if (line != null && line.ToUpper().Trim().Equals("GO"))
                                {
                                    break;
                                }

                                sqlStatement.AppendLine(line);
                            }

                            var sql = sqlStatement.ToString();
                            // Skips empty batches, such as those between two consecutive GO lines,
                            // and any batch that contains the lock escalation text in any case.
                            if (!sql.ToLower().Contains("SET (LOCK_ESCALATION = TABLE)".ToLower()) && sql.Trim() != "")
                            {
                                command.CommandText = sqlStatement.ToString();
                                RunCommand(command, connection, transaction, databaseName, pathToDatabaseScript);
                            }
                        }
                    }

                    // Extra commands run after the script in the same transaction with no timeout;
                    // a null array runs none.
                    foreach (var extraCommand in extraCommands ?? new string[] {})
                    {
                        var command = new SqlCommand(extraCommand, connection, transaction) { CommandTimeout = 0 };
                        RunCommand(command, connection, transaction, databaseName, pathToDatabaseScript);
                    }

                    transaction.Commit();
                }
            }
        }

        public void RunCreateScript(string connectionString, string pathToDatabaseScript, string databaseName,
            string[] extraCommands = null)
        {
            CreateDatabase(connectionString, databaseName);
            RunScript(connectionString, pathToDatabaseScript, databaseName, extraCommands);
        }

        private void RunCommand(SqlCommand command, SqlConnection sqlConnection, SqlTransaction sqlTransaction,
            string databaseName, string pathToDatabaseScript)
        {
            try
            {
                command.ExecuteNonQuery();
            }
            catch (SqlException se)
            {
                // Rollback comes first, then the connection leaves the target database, because a
                // database in use cannot be dropped. A closing ']' is doubled so the name stays
                // one bracketed identifier, and a null name becomes empty brackets.
                sqlTransaction.Rollback();
                sqlConnection.ChangeDatabase("master");
                new SqlCommand("DROP DATABASE [" + (databaseName ?? "").Replace("]", "]]") + "]", sqlConnection).ExecuteNonQuery();
                throw new InvalidOperationException("Cannot create a database for " + databaseName +
                                                    " with the script at " + pathToDatabaseScript +
                                                    ", the sql script failed to run with the following inner exception. The command that failed was " +
                                                    command.CommandText, se);
            }
        }

        private static void CreateDatabase(string connectionString, string databaseName)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                new SqlCommand("CREATE DATABASE [" + (databaseName ?? "").Replace("]", "]]") + "]", connection).ExecuteNonQuery();
            }
        }
    }
}
