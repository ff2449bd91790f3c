/*
 * Keeps a table of visited URLs with titles, visit counts and a decaying Hot score, following the
 * same flow GoogleBpl uses for keywords. Every public method opens its own OLE DB connection from
 * Config.ConnStr. Search matches text against either the URL or the title and returns the hottest
 * rows as UrlData. Update looks up the exact URL and then inserts a new row or rewrites the found
 * one on the same connection. UpdateHot halves all scores.
 */
using System;
using System.Data.OleDb;
using System.Data;
using System.Collections;

namespace FastOpen
{
	// Summary description for UrlBpl.
	public class UrlBpl
	{
		#region 静态方法

		/**
		 * 搜索网址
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

				// The row limit goes straight into the SQL text. TOP applies after the order by,
				// so the result is the hottest matches.
				string sql = string.Format("select top {0} * from Url", count);
				if(text != null && text != "")
				{
					// One text fills both placeholders, so a row matches when either column
					// contains it.
					sql += " where Url like ? or Title like ?";
				}
				sql += " order by Hot desc, Url, UrlId";

				OleDbCommand command = new OleDbCommand(sql, conn);

				// Parameters are added only when the markers exist. Url comes before Title to
				// match the order of the two ? markers, since OLE DB binds them by position.
				if(text != null && text != "")
				{
					command.Parameters.Add(new OleDbParameter("Url", 
						OleDbType.VarWChar, 255)).Value = "%" + text + "%";
					command.Parameters.Add(new OleDbParameter("Title", 
						OleDbType.VarWChar, 255)).Value = "%" + text + "%";
				}

				using(IDataReader dataReader = command.ExecuteReader())
				{
					UrlData data = new UrlData();

					while(dataReader.Read())
					{
						data.UrlId = Convert.ToInt32(dataReader["UrlId"]);
						data.Url = Convert.ToString(dataReader["Url"]);
						data.Title = Convert.ToString(dataReader["Title"]);
						data.VisitTime = Convert.ToDateTime(dataReader["VisitTime"]);
						data.VisitCount = Convert.ToInt32(dataReader["VisitCount"]);
						data.Hot = Convert.ToDouble(dataReader["Hot"]);

						arr.Add(data);

						// A new object per row keeps the list entries distinct rather than one
						// object repeated with the last row's values.
						data = new UrlData();
					}
				}

				return arr;
			}
		}

		/**
		 * 更新字典
		 */
		public static void Update(string url, string title)
		{
			using(OleDbConnection conn = new OleDbConnection(Config.ConnStr))
			{
				UrlData data = null;

				conn.Open();

				// get data
				string sql = string.Format("select * from Url where Url = ?");
				OleDbCommand command = new OleDbCommand(sql, conn);
				command.Parameters.Add(new OleDbParameter("Url", OleDbType.VarWChar, 255)).Value = url;
				// The reader is disposed before Insert or Update runs, so the connection is free
				// for that next command.
				using(IDataReader dataReader = command.ExecuteReader())
				{
					// The lookup compares Url exactly, and only the first matching row is used.
					// The stored Title is kept; the title argument is written only when a new row
					// is inserted.
					if(dataReader.Read())
					{
						// data found
						data = new UrlData();
						data.UrlId = Convert.ToInt32(dataReader["UrlId"]);
						data.Url = Convert.ToString(dataReader["Url"]);
						data.Title = Convert.ToString(dataReader["Title"]);
						data.VisitTime = DateTime.Now;
						data.VisitCount = Convert.ToInt32(dataReader["VisitCount"]) + 1;
						// e.g. Hot 0.75 becomes 1.75, and VisitCount 3 becomes 4.
						data.Hot = Convert.ToDouble(dataReader["Hot"]) + 1;
					}
				}
                
				// update data
				if(data == null)
				{
					// insert
					Insert(conn, url, title);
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
		private static void Insert(OleDbConnection conn, string url, string title)
		{
			// A new URL starts with VisitCount 1 and Hot 1, and no UrlId is given. The parameter
			// order must match the five ? markers.
			string sql = string.Format("insert into Url(Url, Title, VisitTime, VisitCount, Hot) values(?, ?, ?, ?, ?)");

			OleDbCommand command = new OleDbCommand(sql, conn);
			command.Parameters.Add(new OleDbParameter("Url", OleDbType.VarWChar, 255)).Value = url;
			command.Parameters.Add(new OleDbParameter("Title", OleDbType.VarWChar, 255)).Value = title;
			command.Parameters.Add(new OleDbParameter("VisitTime", OleDbType.Date)).Value = DateTime.Now;
			command.Parameters.Add(new OleDbParameter("VisitCount", OleDbType.Integer)).Value = 1;
			command.Parameters.Add(new OleDbParameter("Hot", OleDbType.Double)).Value = 1;

			command.ExecuteNonQuery();
		}

		/**
		 * 更新数据
		 */
		private static void Update(OleDbConnection conn, UrlData data)
		{
			string sql = string.Format("update Url set Url = ?, Title = ?, VisitTime = ?, VisitCount = ?, Hot = ? where UrlId = ?");

			OleDbCommand command = new OleDbCommand(sql, conn);
			command.Parameters.Add(new OleDbParameter("Url", OleDbType.VarWChar, 255)).Value = data.Url;
			command.Parameters.Add(new OleDbParameter("Title", OleDbType.VarWChar, 255)).Value = data.Title;
			command.Parameters.Add(new OleDbParameter("VisitTime", OleDbType.Date)).Value = data.VisitTime;
			command.Parameters.Add(new OleDbParameter("VisitCount", OleDbType.Integer)).Value = data.VisitCount;
			command.Parameters.Add(new OleDbParameter("Hot", OleDbType.Double)).Value = data.Hot;
			// UrlId comes last to fill the where clause's ?, so the six parameters follow the
			// marker order.
			command.Parameters.Add(new OleDbParameter("UrlId", data.UrlId));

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

				// Applies to every row: Hot 6 becomes 3, then 1.5 on the next call. VisitCount is
				// not touched.
				string sql = string.Format("update Url set Hot = Hot / 2");
				OleDbCommand command = new OleDbCommand(sql, conn);
				command.ExecuteNonQuery();
			}
		}

		#endregion
	}
}
