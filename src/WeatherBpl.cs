/*
 * Keeps per-city visit records in a Weather table, reached through OleDb with Config.ConnStr.
 * Search returns the top rows as WeatherData objects, optionally filtered by a city substring and
 * ranked by Hot. Update(string) records one visit: it raises VisitCount and Hot by 1 on an
 * existing row, or inserts a new row with both set to 1. UpdateHot halves every Hot value, so
 * older visits count for less in Search's order.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;

namespace FastOpen {
   public class WeatherData {
      private int    _weatherId  = 0;
      private string _city       = "";
      private DateTime _visitTime = DateTime.Now;
      private int    _visitCount = 0;
      private double _hot        = 0;

      public int WeatherId {
         get { return _weatherId; }
         set { _weatherId = value; }
      }

      public string City {
         get { return _city; }
         set { _city = value; }
      }

      public DateTime VisitTime {
         get { return _visitTime; }
         set { _visitTime = value; }
      }

      public int VisitCount {
         get { return _visitCount; }
         set { _visitCount = value; }
      }

      public double Hot {
         get { return _hot; }
         set { _hot = value; }
      }

      public override string ToString() {
         return _city;
      }
   }

   public class WeatherBpl {
      /// <summary>
      /// Opens its own connection, runs one query and maps each row to a WeatherData. A null or
      /// empty text returns the top count rows of the whole table.
      /// </summary>
      public static ArrayList Search(string text, int count) {
         using (OleDbConnection conn = new OleDbConnection(Config.ConnStr)) {
            conn.Open();
            ArrayList list = new ArrayList();

            // For count 5 the query starts "select top 5 * from Weather", and the where and order
            // clauses are appended after it.
            string sql = string.Format("select top {0} * from Weather", count);
            if (text != null && text.Length > 0) {
               sql += " where City like ?";
            }
            // Ties on Hot fall back to the city name and then WeatherId, so rows with equal scores
            // keep a fixed order.
            sql += " order by Hot desc, City, WeatherId";

            OleDbCommand cmd = new OleDbCommand(sql, conn);
            if (text != null && text.Length > 0) {
               // The text is wrapped in % on both sides, so "ing" matches any city that contains
               // it. OleDb binds ? placeholders by position, so this single parameter fills the
               // where clause.
               cmd.Parameters.Add(
                  new OleDbParameter("City", OleDbType.VarWChar, 255)).Value
                  = "%" + text + "%";
            }
            using (IDataReader reader = cmd.ExecuteReader()) {
               while (reader.Read()) {
                  WeatherData data = new WeatherData();
                  data.WeatherId = Convert.ToInt32(reader["WeatherId"]);
                  data.City = Convert.ToString(reader["City"]);
                  data.VisitTime = Convert.ToDateTime(reader["VisitTime"]);
                  data.VisitCount = Convert.ToInt32(reader["VisitCount"]);
                  data.Hot = Convert.ToDouble(reader["Hot"]);
                  list.Add(data);
               }
            }
            return list;
         }
      }

      /// <summary>
      /// Reads the first row whose City equals city exactly. If there is none, a new row is
      /// inserted; otherwise the row's values, each bumped by one, are written back.
      /// </summary>
      public static void Update(string city) {
         using (OleDbConnection conn = new OleDbConnection(Config.ConnStr)) {
            WeatherData data = null;

            conn.Open();

            string sql = string.Format(
               "select * from Weather where City = ?");
            OleDbCommand cmd = new OleDbCommand(sql, conn);
            cmd.Parameters.Add(
               new OleDbParameter("City", OleDbType.VarWChar, 255)).Value
               = city;
            // The reader is disposed before Insert or Update runs its own command on the same
            // connection.
            using (IDataReader reader = cmd.ExecuteReader()) {
               if (reader.Read()) {
                  data = new WeatherData();
                  data.WeatherId = Convert.ToInt32(reader["WeatherId"]);
                  data.City = Convert.ToString(reader["City"]);
                  data.VisitTime = DateTime.Now;
                  data.VisitCount = Convert.ToInt32(reader["VisitCount"]) + 1;
                  // Each visit adds 1 to Hot; for example, 2.5 becomes 3.5.
                  data.Hot = Convert.ToDouble(reader["Hot"]) + 1;
               }
            }

            if (data == null) {
               Insert(conn, city);
            } else {
               Update(conn, data);
            }
         }
      }

      /// <summary>
      /// A new row starts with VisitCount 1, Hot 1 and the current time. No WeatherId is supplied.
      /// </summary>
      private static void Insert(OleDbConnection conn, string city) {
         string sql = string.Format(
            "insert into Weather(City, VisitTime, VisitCount, Hot) " +
            "values(?, ?, ?, ?)");
         OleDbCommand cmd = new OleDbCommand(sql, conn);
         cmd.Parameters.Add(
            new OleDbParameter("City", OleDbType.VarWChar, 255)).Value
            = city;
         cmd.Parameters.Add(
            new OleDbParameter("VisitTime", OleDbType.Date)).Value
            = DateTime.Now;
         cmd.Parameters.Add(
            new OleDbParameter("VisitCount", OleDbType.Integer)).Value
            = 1;
         cmd.Parameters.Add(
            new OleDbParameter("Hot", OleDbType.Double)).Value
            = 1;
         cmd.ExecuteNonQuery();
      }

      /// <summary>
      /// Parameters are added in the same order as the ? placeholders, because OleDb binds them by
      /// position. WeatherId goes last to match the where clause.
      /// </summary>
      private static void Update(OleDbConnection conn, WeatherData data) {
         string sql = string.Format(
            "update Weather set City = ?, VisitTime = ?, VisitCount = ?, Hot = ? where WeatherId = ?");
         OleDbCommand cmd = new OleDbCommand(sql, conn);
         cmd.Parameters.Add(
            new OleDbParameter("City", OleDbType.VarWChar, 255)).Value
            = data.City;
         cmd.Parameters.Add(
            new OleDbParameter("VisitTime", OleDbType.Date)).Value
            = data.VisitTime;
         cmd.Parameters.Add(
            new OleDbParameter("VisitCount", OleDbType.Integer)).Value
            = data.VisitCount;
         cmd.Parameters.Add(
            new OleDbParameter("Hot", OleDbType.Double)).Value
            = data.Hot;
         cmd.Parameters.Add(
            new OleDbParameter("WeatherId", data.WeatherId));
         cmd.ExecuteNonQuery();
      }

      /// <summary>
      /// Halves Hot on every row. A city at 6 drops to 3, then to 1.5 on the next call, while each
      /// visit adds 1.
      /// </summary>
      public static void UpdateHot() {
         using (OleDbConnection conn = new OleDbConnection(Config.ConnStr)) {
            conn.Open();

            string sql = string.Format("update Weather set Hot = Hot / 2");
            OleDbCommand cmd = new OleDbCommand(sql, conn);
            cmd.ExecuteNonQuery();
         }
      }
   }
}
