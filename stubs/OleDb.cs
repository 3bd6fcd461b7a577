// A stand-in for the Jet OLE DB provider (System.Data.OleDb), which doesn't run under Mono.
// It opens the file that the connection string's Data Source names and hands the SQL on,
// unchanged, to SQLite through Mono.Data.Sqlite. Only the members that Form1.cs calls are here.
using System;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal readonly SqliteConnection sqlite;
        private readonly string file = "";

        public OleDbConnection(string connectionString)
        {
            foreach (string part in connectionString.Split(';'))
            {
                string[] pair = part.Split(new[] { '=' }, 2);
                if (pair.Length == 2 && pair[0].Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                {
                    file = pair[1].Trim();
                }
            }
            sqlite = new SqliteConnection("Data Source=" + file);
        }

        public void Open()
        {
            // Jet opens no database that isn't there; SQLite would make an empty one.
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("Could not find file '" + Path.GetFullPath(file) + "'.", file);
            }
            sqlite.Open();
        }

        public void Close()
        {
            sqlite.Close();
        }

        public void Dispose()
        {
            sqlite.Dispose();
        }
    }

    public class OleDbCommand : IDisposable
    {
        private readonly SqliteCommand command;

        public OleDbCommand(string sql, OleDbConnection connection)
        {
            command = new SqliteCommand(sql, connection.sqlite);
            Parameters = new OleDbParameterCollection(command);
        }

        public OleDbParameterCollection Parameters { get; }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(command.ExecuteReader());
        }

        public void Dispose()
        {
            command.Dispose();
        }
    }

    public class OleDbParameterCollection
    {
        private readonly SqliteCommand command;

        internal OleDbParameterCollection(SqliteCommand command)
        {
            this.command = command;
        }

        /// <summary>
        /// Binds by position to the next "?", as OLE DB does; the name is not used.
        /// </summary>
        public void AddWithValue(string name, object value)
        {
            command.Parameters.Add(new SqliteParameter { Value = value });
        }
    }

    public class OleDbDataReader : IDisposable
    {
        private readonly SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public bool Read()
        {
            return reader.Read();
        }

        /// <summary>
        /// DBNull for an empty field, as OLE DB gives it.
        /// </summary>
        public object this[int i]
        {
            get { return reader[i]; }
        }

        public void Close()
        {
            reader.Close();
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}
