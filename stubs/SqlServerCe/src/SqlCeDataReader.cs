// Stand-in for SQL Server CE's data reader (System.Data.SqlServerCe), on SQLite through
// Mono.Data.Sqlite. On a TableDirect command, Seek positions the reader on the first row whose
// leading index columns equal the key (the next Read returns it), or leaves nothing to read.
using System;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public enum DbSeekOptions
	{
		FirstEqual
	}

	public class SqlCeDataReader
	{
		private SqlCeCommand command;
		private SqliteDataReader inner;

		internal SqlCeDataReader(SqlCeCommand command, SqliteDataReader inner)
		{
			this.command = command;
			this.inner = inner;
		}

		public bool IsClosed
		{
			get { return inner.IsClosed; }
		}

		public bool Read()
		{
			return SqlCeException.Wrap(delegate { return inner.Read(); });
		}

		public void Close()
		{
			inner.Close();
		}

		public bool Seek(DbSeekOptions dbSeekOptions, params object[] index)
		{
			inner.Close();
			SqliteDataReader count = command.TableDirect("SELECT COUNT(*)", index, "=");
			count.Read();
			bool found = count.GetInt64(0) > 0;
			count.Close();
			inner = command.TableDirect("SELECT *", index, found ? ">=" : "=");
			return found;
		}

		private object Value(int ordinal)
		{
			return inner.GetValue(ordinal);
		}

		public Guid GetGuid(int ordinal)
		{
			object value = Value(ordinal);
			return value is Guid ? (Guid)value : new Guid((string)value);
		}

		public string GetString(int ordinal)
		{
			return (string)Value(ordinal);
		}

		public int GetInt32(int ordinal)
		{
			return Convert.ToInt32(Value(ordinal));
		}

		public float GetFloat(int ordinal)
		{
			return Convert.ToSingle(Value(ordinal));
		}

		public double GetDouble(int ordinal)
		{
			return Convert.ToDouble(Value(ordinal));
		}

		public bool GetBoolean(int ordinal)
		{
			return Convert.ToBoolean(Value(ordinal));
		}

		public DateTime GetDateTime(int ordinal)
		{
			object value = Value(ordinal);
			return value is DateTime ? (DateTime)value : DateTime.Parse((string)value, CultureInfo.InvariantCulture);
		}
	}
}
