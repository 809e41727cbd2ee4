// Stand-in for SQL Server CE's connection, transaction and engine (System.Data.SqlServerCe), on
// SQLite through Mono.Data.Sqlite. The data source is a CE path such as \My Documents\ObteLix.sdf:
// the host file is that path with '/' for '\' (the device root is the host root). Foreign keys
// are enforced, as SQL Server CE does.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeConnection
	{
		internal SqliteConnection Inner;
		/// <summary>The SQLite commands made on this connection, disposed when it closes.</summary>
		internal List<SqliteCommand> Commands = new List<SqliteCommand>();

		public SqlCeConnection()
		{
		}

		public SqlCeConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string ConnectionString { get; set; }

		public ConnectionState State
		{
			get { return Inner == null ? ConnectionState.Closed : Inner.State; }
		}

		public void Open()
		{
			if (State != ConnectionState.Closed)
				throw new InvalidOperationException("The connection is already open.");
			string path = HostPath(ConnectionString);
			if (!File.Exists(path))
				throw new SqlCeException("The database file cannot be found: " + path, null);
			Inner = new SqliteConnection("Data Source=" + path + ";BinaryGUID=False");
			SqlCeException.Wrap(delegate
			{
				Inner.Open();
				new SqlCeCommand("PRAGMA foreign_keys = ON", this).ExecuteNonQuery();
				return 0;
			});
		}

		public void Close()
		{
			if (Inner != null)
			{
				// Their statements end here, before the connection, and not later on the finalizer's thread.
				foreach (SqliteCommand command in Commands)
					command.Dispose();
				Commands.Clear();
				Inner.Close();
			}
			Inner = null;
		}

		public SqlCeCommand CreateCommand()
		{
			return new SqlCeCommand(null, this);
		}

		public SqlCeTransaction BeginTransaction()
		{
			return new SqlCeTransaction(this);
		}

		/// <summary>The host file behind a connection string's CE data source.</summary>
		internal static string HostPath(string connectionString)
		{
			string path = Regex.Match(connectionString ?? "", @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase)
				.Groups[1].Value.Trim().Replace('\\', '/');
			return path.StartsWith("/") ? path : "/" + path;
		}
	}

	public class SqlCeTransaction
	{
		private SqlCeConnection connection;
		internal SqliteTransaction Inner;

		internal SqlCeTransaction(SqlCeConnection connection)
		{
			this.connection = connection;
			Inner = SqlCeException.Wrap(delegate { return connection.Inner.BeginTransaction(); });
		}

		/// <summary>Null once the transaction is committed or rolled back.</summary>
		public SqlCeConnection Connection
		{
			get { return connection; }
		}

		public void Commit()
		{
			SqlCeException.Wrap(delegate { Inner.Commit(); return 0; });
			connection = null;
		}

		public void Rollback()
		{
			SqlCeException.Wrap(delegate { Inner.Rollback(); return 0; });
			connection = null;
		}
	}

	public class SqlCeEngine : IDisposable
	{
		private string connectionString;

		public SqlCeEngine(string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>Creates an empty database file; fails if the file exists.</summary>
		public void CreateDatabase()
		{
			string path = SqlCeConnection.HostPath(connectionString);
			if (File.Exists(path))
				throw new SqlCeException("The database file already exists: " + path, null);
			SqliteConnection.CreateFile(path);
		}

		/// <summary>Writes a compacted copy to the destination data source.</summary>
		public void Compact(string destinationConnectionString)
		{
			SqlCeConnection conn = new SqlCeConnection(connectionString);
			string destination = SqlCeConnection.HostPath(destinationConnectionString);
			if (File.Exists(destination))
				throw new SqlCeException("The destination database file already exists: " + destination, null);
			SqlCeCommand cmd = new SqlCeCommand("VACUUM INTO ?", conn);
			cmd.Parameters.AddWithValue("@Destination", destination);
			conn.Open();
			try
			{
				cmd.ExecuteNonQuery();
			}
			finally
			{
				conn.Close();
			}
		}

		public void Dispose()
		{
		}
	}
}
