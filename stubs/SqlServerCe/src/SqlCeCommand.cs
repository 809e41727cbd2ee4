// Stand-in for SQL Server CE's command, parameters and data adapter (System.Data.SqlServerCe), on
// SQLite through Mono.Data.Sqlite. The SQL CE dialect the callers write is turned into SQLite's
// here: ROWGUIDCOL, newid(), getdate(), "DELETE Table", "SET col = DEFAULT", and constraints
// added or dropped by ALTER TABLE (a key becomes an index named after the constraint, as SQL CE
// names it; a foreign key also goes into the table's stored definition). TableDirect reads a
// table in the order of IndexName, within SetRange. Values are written as text for GUIDs and
// dates, so a GUID bound as Guid equals one written as a literal.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public enum DbRangeOptions
	{
		InclusiveEnd,
		Match
	}

	public class SqlCeCommand
	{
		private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
		private DbRangeOptions rangeOptions;
		private object[] rangeStart, rangeEnd;

		public SqlCeCommand()
		{
			CommandType = CommandType.Text;
			Parameters = new SqlCeParameterCollection();
		}

		public SqlCeCommand(string commandText, SqlCeConnection connection) : this()
		{
			CommandText = commandText;
			Connection = connection;
		}

		public SqlCeConnection Connection { get; set; }
		public string CommandText { get; set; }
		public CommandType CommandType { get; set; }
		public string IndexName { get; set; }
		public SqlCeTransaction Transaction { get; set; }
		public SqlCeParameterCollection Parameters { get; private set; }

		/// <summary>Match: the leading index columns equal startData. Otherwise both ends are inclusive.</summary>
		public void SetRange(DbRangeOptions dbRangeOptions, object[] startData, object[] endData)
		{
			rangeOptions = dbRangeOptions;
			rangeStart = startData;
			rangeEnd = endData;
		}

		public void Prepare()
		{
		}

		public int ExecuteNonQuery()
		{
			Match m = Regex.Match(CommandText, @"^\s*ALTER\s+TABLE\s+(\w+)\s+(ADD|DROP)\s+(CONSTRAINT\b.*)$", Options);
			if (!m.Success)
				return SqlCeException.Wrap(delegate { return Prepared().ExecuteNonQuery(); });
			string table = m.Groups[1].Value;
			foreach (string constraint in Regex.Split(m.Groups[3].Value, @",\s*(?=CONSTRAINT\b)", Options))
			{
				Match c = Regex.Match(constraint, @"CONSTRAINT\s+(\w+)\s*(PRIMARY\s+KEY|UNIQUE|FOREIGN\s+KEY)?\s*(\([^)]*\))?", Options);
				string name = c.Groups[1].Value;
				if (m.Groups[2].Value.ToUpper() == "DROP")
				{
					EditSchema(table, Regex.Replace(Schema(table), @",\s*CONSTRAINT\s+" + name + @"\b.*?(?=,\s*CONSTRAINT\b|\)$)", "", Options));
					Run("DROP INDEX IF EXISTS [" + name + "]");
				}
				else if (c.Groups[2].Value.ToUpper().StartsWith("FOREIGN"))
				{
					string schema = Schema(table);
					EditSchema(table, schema.Substring(0, schema.LastIndexOf(')')) + ", " + constraint.Trim() + ")");
					Run("CREATE INDEX [" + name + "] ON [" + table + "] " + c.Groups[3].Value);
				}
				else
					Run("CREATE UNIQUE INDEX [" + name + "] ON [" + table + "] " + c.Groups[3].Value);
			}
			return -1;
		}

		public object ExecuteScalar()
		{
			return SqlCeException.Wrap(delegate { return Prepared().ExecuteScalar(); });
		}

		public SqlCeDataReader ExecuteReader()
		{
			if (CommandType == CommandType.TableDirect)
				return new SqlCeDataReader(this, TableDirect("SELECT *", null, null));
			return new SqlCeDataReader(this, SqlCeException.Wrap(delegate { return Prepared().ExecuteReader(); }));
		}

		/// <summary>
		/// Reads the table named by CommandText in IndexName's key order, within the range, and,
		/// for a seek, where the leading key columns compare to the key by op.
		/// </summary>
		internal SqliteDataReader TableDirect(string select, object[] key, string op)
		{
			List<string> columns = new List<string>();
			if (IndexName != null)
			{
				SqliteDataReader info = Inner("PRAGMA index_info([" + IndexName + "])", null).ExecuteReader();
				while (info.Read())
					columns.Add("[" + info.GetString(2) + "]");
				info.Close();
				if (columns.Count == 0)
					throw new SqlCeException("The index " + IndexName + " does not exist on " + CommandText + ".", null);
			}
			List<object> values = new List<object>();
			string where = "1 = 1";
			if (rangeStart != null)
				where += KeyTest(columns, rangeOptions == DbRangeOptions.Match ? "=" : ">=", rangeStart, values);
			if (rangeEnd != null && rangeOptions != DbRangeOptions.Match)
				where += KeyTest(columns, "<=", rangeEnd, values);
			if (key != null)
				where += KeyTest(columns, op, key, values);
			string sql = select + " FROM [" + CommandText + "] WHERE " + where
				+ (columns.Count > 0 ? " ORDER BY " + string.Join(", ", columns.ToArray()) : "");
			return SqlCeException.Wrap(delegate { return Inner(sql, values).ExecuteReader(); });
		}

		private static string KeyTest(List<string> columns, string op, object[] key, List<object> values)
		{
			string[] marks = new string[key.Length];
			for (int i = 0; i < key.Length; i++)
			{
				marks[i] = "@p" + values.Count;
				values.Add(key[i]);
			}
			return " AND (" + string.Join(", ", columns.GetRange(0, key.Length).ToArray()) + ") " + op + " (" + string.Join(", ", marks) + ")";
		}

		/// <summary>The SQLite command for CommandText, translated, with the parameters bound.</summary>
		internal SqliteCommand Prepared()
		{
			string sql = Regex.Replace(CommandText, @"\bROWGUIDCOL\b", "", Options);
			sql = Regex.Replace(sql, @"\bnewid\(\)", "lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))", Options);
			sql = Regex.Replace(sql, @"\bgetdate\(\)", "strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')", Options);
			sql = Regex.Replace(sql, @"^\s*DELETE\s+(?!FROM\b)", "DELETE FROM ", Options);
			Match update = Regex.Match(sql, @"^\s*UPDATE\s+(\w+)", Options);
			if (update.Success)
				sql = Regex.Replace(sql, @"(\w+)\s*=\s*DEFAULT\b", delegate(Match m) { return m.Groups[1].Value + " = " + ColumnDefault(update.Groups[1].Value, m.Groups[1].Value); }, Options);
			int n = 0;
			sql = Regex.Replace(sql, @"'[^']*'|\?", delegate(Match m) { return m.Value == "?" ? "@p" + n++ : m.Value; });
			if (n > 0)
			{
				List<object> values = new List<object>();
				foreach (SqlCeParameter p in Parameters)
					values.Add(p.Value);
				return Inner(sql, values);
			}
			SqliteCommand cmd = Inner(sql, null);
			foreach (SqlCeParameter p in Parameters)
				cmd.Parameters.Add(new SqliteParameter(p.ParameterName.StartsWith("@") ? p.ParameterName : "@" + p.ParameterName, ToDb(p.Value)));
			return cmd;
		}

		private SqliteCommand Inner(string sql, List<object> values)
		{
			SqliteCommand cmd = new SqliteCommand(sql, Connection.Inner);
			Connection.Commands.Add(cmd);
			if (Transaction != null)
				cmd.Transaction = Transaction.Inner;
			for (int i = 0; values != null && i < values.Count; i++)
				cmd.Parameters.Add(new SqliteParameter("@p" + i, ToDb(values[i])));
			return cmd;
		}

		private void Run(string sql, params object[] values)
		{
			SqlCeException.Wrap(delegate { return Inner(sql, new List<object>(values)).ExecuteNonQuery(); });
		}

		private string Schema(string table)
		{
			object sql = SqlCeException.Wrap(delegate { return Inner("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @p0", new List<object> { table }).ExecuteScalar(); });
			if (sql == null)
				throw new SqlCeException("The table " + table + " does not exist.", null);
			return (string)sql;
		}

		/// <summary>Stores a new definition of the table; the data's layout is untouched.</summary>
		private void EditSchema(string table, string sql)
		{
			long version = Convert.ToInt64(SqlCeException.Wrap(delegate { return Inner("PRAGMA schema_version", null).ExecuteScalar(); }));
			Run("PRAGMA writable_schema = ON");
			Run("UPDATE sqlite_master SET sql = @p0 WHERE type = 'table' AND name = @p1", sql, table);
			Run("PRAGMA schema_version = " + (version + 1));
			Run("PRAGMA writable_schema = OFF");
		}

		private string ColumnDefault(string table, string column)
		{
			SqliteDataReader info = SqlCeException.Wrap(delegate { return Inner("PRAGMA table_info([" + table + "])", null).ExecuteReader(); });
			string value = "NULL";
			while (info.Read())
				if (string.Compare(info.GetString(1), column, true) == 0 && !info.IsDBNull(4))
					value = info.GetString(4);
			info.Close();
			return value;
		}

		/// <summary>GUIDs and dates go in as text, booleans as 0 or 1, enumerations as their numbers.</summary>
		internal static object ToDb(object value)
		{
			if (value is Guid)
				return value.ToString();
			if (value is DateTime)
				return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
			if (value is bool)
				return (bool)value ? 1 : 0;
			if (value is Enum)
				return Convert.ToInt64(value);
			return value ?? DBNull.Value;
		}
	}

	public class SqlCeParameter
	{
		public SqlCeParameter(string name, SqlDbType dataType, int size, string sourceColumn)
		{
			ParameterName = name;
		}

		public SqlCeParameter(string parameterName, SqlDbType dbType, int size, bool isNullable, byte precision, byte scale,
			string sourceColumn, DataRowVersion sourceVersion, object value) : this(parameterName, dbType, size, sourceColumn)
		{
			Value = value;
		}

		public string ParameterName { get; set; }
		public object Value { get; set; }
	}

	/// <summary>Parameters in order: "?" placeholders take them by position, "@name" by name.</summary>
	public class SqlCeParameterCollection : List<SqlCeParameter>
	{
		public SqlCeParameter Add(string parameterName, SqlDbType type)
		{
			SqlCeParameter p = new SqlCeParameter(parameterName, type, 0, null);
			Add(p);
			return p;
		}

		public SqlCeParameter AddWithValue(string parameterName, object value)
		{
			SqlCeParameter p = Add(parameterName, SqlDbType.Variant);
			p.Value = value;
			return p;
		}
	}

	public class SqlCeDataAdapter
	{
		private SqlCeCommand select;

		public SqlCeDataAdapter(string selectCommandText, SqlCeConnection selectConnection)
		{
			select = new SqlCeCommand(selectCommandText, selectConnection);
			TableMappings = new DataTableMappingCollection();
		}

		public DataTableMappingCollection TableMappings { get; private set; }

		/// <summary>Fills the DataSet's table ("Table", or its mapping); opens and closes a closed connection.</summary>
		public int Fill(DataSet dataSet)
		{
			bool closed = select.Connection.State == ConnectionState.Closed;
			if (closed)
				select.Connection.Open();
			try
			{
				SqliteDataAdapter adapter = new SqliteDataAdapter(select.Prepared());
				foreach (DataTableMapping mapping in TableMappings)
					adapter.TableMappings.Add(mapping.SourceTable, mapping.DataSetTable);
				return SqlCeException.Wrap(delegate { return adapter.Fill(dataSet); });
			}
			finally
			{
				if (closed)
					select.Connection.Close();
			}
		}
	}
}
