// Stand-in for the Jet database engine behind System.Data.OleDb, which Mono does not implement
// ("OleDb is not implemented"). Only the members FastOpen calls are here; they hand on to SQLite
// through Mono.Data.Sqlite. The file named by the connection string's Data Source is opened as a
// SQLite database, the ? markers are bound in order, and the Jet SQL the code writes is carried
// into SQLite: "select top N ..." becomes "select ... limit N", + between texts becomes ||, and
// len and right are registered as SQLite functions (right quoted, as SQLite keeps the word).
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public enum OleDbType
	{
		Integer,
		Double,
		Date,
		VarWChar,
	}

	public class OleDbConnection : IDisposable
	{
		internal SqliteConnection Sqlite;

		static OleDbConnection()
		{
			SqliteFunction.RegisterFunction(typeof(JetLen));
			SqliteFunction.RegisterFunction(typeof(JetRight));
		}

		public OleDbConnection(string connStr)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connStr;
			Sqlite = new SqliteConnection("Data Source=" + builder["Data Source"] + ";Version=3");
		}

		public void Open()
		{
			Sqlite.Open();
		}

		/// <summary>
		/// Deferred, so that other connections may still write until this one does.
		/// </summary>
		public OleDbTransaction BeginTransaction()
		{
			return new OleDbTransaction(Sqlite.BeginTransaction(true));
		}

		public void Dispose()
		{
			Sqlite.Dispose();
		}
	}

	public class OleDbTransaction
	{
		internal SqliteTransaction Sqlite;

		internal OleDbTransaction(SqliteTransaction trans)
		{
			Sqlite = trans;
		}

		public void Commit()
		{
			Sqlite.Commit();
		}

		public void Rollback()
		{
			Sqlite.Rollback();
		}
	}

	public class OleDbParameter
	{
		public string ParameterName;
		public OleDbType OleDbType;
		public object Value;

		public OleDbParameter(string name, OleDbType type)
		{
			ParameterName = name;
			OleDbType = type;
		}

		public OleDbParameter(string name, OleDbType type, int size) : this(name, type)
		{
		}

		public OleDbParameter(string name, object value)
		{
			ParameterName = name;
			Value = value;
			OleDbType = value is int ? OleDbType.Integer : value is double ? OleDbType.Double : value is DateTime ? OleDbType.Date : OleDbType.VarWChar;
		}
	}

	public class OleDbParameterCollection
	{
		internal ArrayList List = new ArrayList();

		public OleDbParameter Add(OleDbParameter parameter)
		{
			List.Add(parameter);
			return parameter;
		}
	}

	public class OleDbCommand
	{
		private static readonly Regex Top = new Regex(@"^\s*select\s+top\s+(\d+)\s", RegexOptions.IgnoreCase);
		private static readonly Regex Plus = new Regex(@"\s\+\s");
		private static readonly Regex Right = new Regex(@"\bright\(", RegexOptions.IgnoreCase);
		private string _sql;
		private OleDbConnection _conn;
		private OleDbTransaction _trans;
		private OleDbParameterCollection _parameters = new OleDbParameterCollection();

		public OleDbCommand(string sql, OleDbConnection conn) : this(sql, conn, null)
		{
		}

		public OleDbCommand(string sql, OleDbConnection conn, OleDbTransaction trans)
		{
			_sql = sql;
			_conn = conn;
			_trans = trans;
		}

		public OleDbParameterCollection Parameters
		{
			get { return _parameters; }
		}

		public IDataReader ExecuteReader()
		{
			return ToSqlite().ExecuteReader();
		}

		public int ExecuteNonQuery()
		{
			return ToSqlite().ExecuteNonQuery();
		}

		private SqliteCommand ToSqlite()
		{
			string sql = _sql;
			Match top = Top.Match(sql);
			if (top.Success)
				sql = "select " + sql.Substring(top.Length) + " limit " + top.Groups[1].Value;
			// The code writes + only to join texts, which SQLite spells ||.
			sql = Plus.Replace(sql, " || ");
			// right is a keyword to SQLite (right join), so the function's name is quoted.
			sql = Right.Replace(sql, "\"right\"(");

			SqliteCommand cmd = new SqliteCommand(sql, _conn.Sqlite);
			if (_trans != null)
				cmd.Transaction = _trans.Sqlite;
			foreach (OleDbParameter p in _parameters.List)
			{
				SqliteParameter sp = new SqliteParameter();
				switch (p.OleDbType)
				{
					case OleDbType.Integer:
						sp.DbType = DbType.Int32;
						sp.Value = Convert.ToInt32(p.Value);
						break;
					case OleDbType.Double:
						sp.DbType = DbType.Double;
						sp.Value = Convert.ToDouble(p.Value);
						break;
					case OleDbType.Date:
						sp.DbType = DbType.DateTime;
						sp.Value = Convert.ToDateTime(p.Value);
						break;
					default:
						sp.DbType = DbType.String;
						sp.Value = p.Value == null ? (object)DBNull.Value : Convert.ToString(p.Value);
						break;
				}
				cmd.Parameters.Add(sp);
			}
			return cmd;
		}
	}

	/// <summary>
	/// Jet's len(text): the number of characters.
	/// </summary>
	[SqliteFunction(Name = "len", Arguments = 1, FuncType = FunctionType.Scalar)]
	public class JetLen : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			return Convert.ToString(args[0]).Length;
		}
	}

	/// <summary>
	/// Jet's right(text, n): the last n characters, or the whole text where it is shorter.
	/// </summary>
	[SqliteFunction(Name = "right", Arguments = 2, FuncType = FunctionType.Scalar)]
	public class JetRight : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			string text = Convert.ToString(args[0]);
			int n = Math.Min(Convert.ToInt32(args[1]), text.Length);
			return text.Substring(text.Length - n);
		}
	}
}
