// Stand-in for SQL Server CE's exception and its error list (System.Data.SqlServerCe): every
// SQLite failure reaches the callers as a SqlCeException holding one SqlCeError.
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeException : Exception
	{
		internal SqlCeException(string message, Exception inner) : base(message, inner)
		{
			Errors = new SqlCeErrorCollection();
			SqliteException e = inner as SqliteException;
			Errors.Add(new SqlCeError(HResult, message, e == null ? 0 : (int)e.ErrorCode));
		}

		public SqlCeErrorCollection Errors { get; private set; }

		/// <summary>Runs a SQLite call, turning its failure into a SqlCeException.</summary>
		internal static T Wrap<T>(Func<T> call)
		{
			try
			{
				return call();
			}
			catch (SqliteException e)
			{
				throw new SqlCeException(e.Message, e);
			}
		}
	}

	public class SqlCeErrorCollection : List<SqlCeError>
	{
	}

	public class SqlCeError
	{
		internal SqlCeError(int hResult, string message, int nativeError)
		{
			HResult = hResult;
			Message = message;
			NativeError = nativeError;
			Source = "SQLite";
			NumericErrorParameters = new int[3];
			ErrorParameters = new string[] { "", "", "" };
		}

		public int HResult { get; private set; }
		public string Message { get; private set; }
		public int NativeError { get; private set; }
		public string Source { get; private set; }
		public int[] NumericErrorParameters { get; private set; }
		public string[] ErrorParameters { get; private set; }
	}
}
