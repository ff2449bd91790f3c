/*
 * Keeps a table of search keywords with a visit count and a decaying Hot score. Each public method
 * opens its own OLE DB connection from Config.ConnStr. Search returns the hottest rows as
 * GoogleData objects, optionally filtered by a substring. Update records one visit: it looks up
 * the keyword, then either inserts a fresh row or rewrites the found row, using the private Insert
 * and Update overloads on the same open connection. UpdateHot halves every score, so keywords not
 * visited lately sink in the ordering.
 */
using System;
using System.Data.OleDb;
using System.Data;
using System.Collections;

namespace FastOpen
{
	// Summary description for GoogleBpl.
	public class GoogleBpl
	{
		#region 静态方法
		/**
		 * 搜索关键字
		 * @param text 搜索文本, 为NULL或为空时不增加条件
		 * @param count 搜索数量
		 * @return 搜索结果集
		 */
		public static ArrayList Search(string text, int count)
		{
			using(OleDbConnection conn = new OleDbConnection(Config.ConnStr))
			{
				conn.Open();
				
				ArrayList arr = new ArrayList();

				// The row limit is written straight into the SQL text. TOP applies after the
				// ordering, so the result is the hottest matches, up to count.
				string sql = string.Format("select top {0} * from Google", count);
				if(text != null && text != "")
				{
					sql += " where Keyword like ?";
				}
				sql += " order by Hot desc, Keyword, GoogleId";
				OleDbCommand command = new OleDbCommand(sql, conn);

				// The parameter is added under the same test as the placeholder because OLE DB
				// binds ? markers by position. A parameter without its marker, or a marker without
				// its parameter, would not line up.
				if(text != null && text != "")
				{
					// Wrapping the text in % makes this a contains match, e.g. "oo" matches
					// "google".
					command.Parameters.Add(new OleDbParameter("Keyword", 
						OleDbType.VarWChar, 255)).Value = "%" + text + "%";
				}

				using(IDataReader dataReader = command.ExecuteReader())
				{
					GoogleData data = new GoogleData();

					while(dataReader.Read())
					{
						data.GoogleId = Convert.ToInt32(dataReader["GoogleId"]);
						data.Keyword = Convert.ToString(dataReader["Keyword"]);
						data.VisitTime = Convert.ToDateTime(dataReader["VisitTime"]);
						data.VisitCount = Convert.ToInt32(dataReader["VisitCount"]);
						data.Hot = Convert.ToDouble(dataReader["Hot"]);

						arr.Add(data);

						// A fresh object after each row keeps every list entry distinct. Reusing
						// one object would fill the list with the same reference, and every entry
						// would show the last row.
						data = new GoogleData();
					}
				}

				return arr;
			}
		}

		/**
		 * 更新字典
		 */
		public static void Update(string keyword)
		{
			using(OleDbConnection conn = new OleDbConnection(Config.ConnStr))
			{
				GoogleData data = null;

				conn.Open();

				// get data
				string sql = string.Format("select * from Google where Keyword = ?");
				OleDbCommand command = new OleDbCommand(sql, conn);
				command.Parameters.Add(new OleDbParameter("Keyword", OleDbType.VarWChar, 255)).Value = keyword;
				// The reader is disposed before Insert or Update runs, so it no longer occupies
				// the connection when the next command executes.
				using(IDataReader dataReader = command.ExecuteReader())
				{
					// Only the first matching row is read. Its values are bumped here, e.g.
					// VisitCount 4 and Hot 2.5 become 5 and 3.5, with VisitTime set to now.
					if(dataReader.Read())
					{
						// data found
						data = new GoogleData();
						data.GoogleId = Convert.ToInt32(dataReader["GoogleId"]);
						data.Keyword = Convert.ToString(dataReader["Keyword"]);
						data.VisitTime = DateTime.Now;
						data.VisitCount = Convert.ToInt32(dataReader["VisitCount"]) + 1;
						data.Hot = Convert.ToDouble(dataReader["Hot"]) + 1;
					}
				}
                
				// update data
				if(data == null)
				{
					// insert
					Insert(conn, keyword);
				}
				else
				{
					// update
					Update(conn, data);
				}
			}
		}

		/**
		 * 插入数据
		 */
		private static void Insert(OleDbConnection conn, string keyword)
		{
			// No GoogleId is supplied. A new keyword starts at VisitCount 1 and Hot 1, and the
			// parameters must be added in the column order of the ? markers.
			string sql = string.Format("insert into Google(Keyword, VisitTime, VisitCount, Hot) values(?, ?, ?, ?)");

			OleDbCommand command = new OleDbCommand(sql, conn);
			command.Parameters.Add(new OleDbParameter("Keyword", OleDbType.VarWChar, 255)).Value = keyword;
			command.Parameters.Add(new OleDbParameter("VisitTime", OleDbType.Date)).Value = DateTime.Now;
			command.Parameters.Add(new OleDbParameter("VisitCount", OleDbType.Integer)).Value = 1;
			command.Parameters.Add(new OleDbParameter("Hot", OleDbType.Double)).Value = 1;

			command.ExecuteNonQuery();
		}

		/**
		 * 更新数据
		 */
		private static void Update(OleDbConnection conn, GoogleData data)
		{
			string sql = string.Format("update Google set Keyword = ?, VisitTime = ?, VisitCount = ?, Hot = ? where GoogleId = ?");

			OleDbCommand command = new OleDbCommand(sql, conn);
			command.Parameters.Add(new OleDbParameter("Keyword", OleDbType.VarWChar, 255)).Value = data.Keyword;
			command.Parameters.Add(new OleDbParameter("VisitTime", OleDbType.Date)).Value = data.VisitTime;
			command.Parameters.Add(new OleDbParameter("VisitCount", OleDbType.Integer)).Value = data.VisitCount;
			command.Parameters.Add(new OleDbParameter("Hot", OleDbType.Double)).Value = data.Hot;
			// GoogleId is added last because it fills the final ? in the where clause, and
			// parameters bind by position, not by name.
			command.Parameters.Add(new OleDbParameter("GoogleId", data.GoogleId));

			command.ExecuteNonQuery();
		}

		/**
		 * 减少热度(除2)
		 */
		public static void UpdateHot()
		{
			using(OleDbConnection conn = new OleDbConnection(Config.ConnStr))
			{
				conn.Open();

				// Halving applies to every row: a Hot of 8 becomes 4, then 2 after a second call.
				// VisitCount is left as a running total.
				string sql = string.Format("update Google set Hot = Hot / 2");
				OleDbCommand command = new OleDbCommand(sql, conn);
				command.ExecuteNonQuery();
			}
		}

		#endregion
	}
}
