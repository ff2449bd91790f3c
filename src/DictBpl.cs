/*
 * Keeps a Dict table of looked-up words in an OLE DB database opened with Config.ConnStr, and
 * ranks them by a Hot score. Update records one use of a word. It reads the row with that exact
 * Word, then either inserts a new row with one visit or rewrites the row with VisitCount and Hot
 * raised by one and VisitTime set to now. UpdateHot halves every score, so older use fades against
 * recent use. Search returns the best-scoring words as DictData objects.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;

namespace FastOpen
{
    public class DictBpl
    {
        /// <summary>
        /// Returns at most count rows, highest Hot first, with ties ordered by Word and then
        /// DictId. A null or empty text lists all words; otherwise only words containing text
        /// match.
        /// </summary>
        public static ArrayList Search(string text, int count)
        {
            using (OleDbConnection conn = new OleDbConnection(Config.ConnStr))
            {
                conn.Open();

                ArrayList list = new ArrayList();

                string sql = string.Format("select top {0} * from Dict", count);
                if (text != null && text.Length > 0)
                    sql += " where Word like ?";

                sql += " order by Hot desc, Word, DictId";
                
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                // The text is wrapped in % on both sides and passed as a parameter. OLE DB binds ?
                // markers by position, so this single parameter fills the single marker.
                if (text != null && text.Length > 0)
                    cmd.Parameters.Add(new OleDbParameter("Word", OleDbType.VarWChar, 255)).Value = "%" + text + "%";

                using (IDataReader reader = cmd.ExecuteReader())
                {
                    DictData data = new DictData();
                    while (reader.Read())
                    {
                        data.DictId = Convert.ToInt32(reader["DictId"]);
                        data.Word = Convert.ToString(reader["Word"]);
                        data.VisitTime = Convert.ToDateTime(reader["VisitTime"]);
                        data.VisitCount = Convert.ToInt32(reader["VisitCount"]);
                        data.Hot = Convert.ToDouble(reader["Hot"]);
                        list.Add(data);

                        // A new object is made after each Add because the list keeps references.
                        // Reusing one object would leave every entry equal to the last row.
                        data = new DictData();
                    }
                }

                return list;
            }
        }

        public static void Update(string word)
        {
            using (OleDbConnection conn = new OleDbConnection(Config.ConnStr))
            {
                DictData data = null;

                conn.Open();

                string sql = string.Format("select * from Dict where Word = ?");

                OleDbCommand cmd = new OleDbCommand(sql, conn);
                cmd.Parameters.Add(new OleDbParameter("Word", OleDbType.VarWChar, 255)).Value = word;

                // The reader's using block ends before Insert or Update runs, so the write is not
                // issued while the reader is still open on the same connection.
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    // Only the first matching row is used if several share the word. Example: a
                    // row with VisitCount 3 and Hot 1.5 is written back with 4 and 2.5.
                    if (reader.Read())
                    {
                        data = new DictData();
                        data.DictId = Convert.ToInt32(reader["DictId"]);
                        data.Word = Convert.ToString(reader["Word"]);
                        data.VisitTime = DateTime.Now;
                        data.VisitCount = Convert.ToInt32(reader["VisitCount"]) + 1;
                        data.Hot = Convert.ToDouble(reader["Hot"]) + 1;
                    }
                }

                if (data == null)
                    Insert(conn, word);
                else
                    Update(conn, data);
            }
        }

        private static void Insert(OleDbConnection conn, string word)
        {
            string sql = string.Format("insert into Dict(Word, VisitTime, VisitCount, Hot) values(?, ?, ?, ?)");

            OleDbCommand cmd = new OleDbCommand(sql, conn);

            cmd.Parameters.Add(new OleDbParameter("Word", OleDbType.VarWChar, 255)).Value = word;
            cmd.Parameters.Add(new OleDbParameter("VisitTime", OleDbType.Date)).Value = DateTime.Now;
            cmd.Parameters.Add(new OleDbParameter("VisitCount", OleDbType.Integer)).Value = 1;
            cmd.Parameters.Add(new OleDbParameter("Hot", OleDbType.Double)).Value = 1; 
            
            cmd.ExecuteNonQuery();
        }

        private static void Update(OleDbConnection conn, DictData data)
        {
            string sql = string.Format("update Dict set Word = ?, VisitTime = ?, VisitCount = ?, Hot = ? where DictId = ?");

            OleDbCommand cmd = new OleDbCommand(sql, conn);

            // Parameters are added in the order of the ? markers, because OLE DB binds by position
            // and not by name.
            cmd.Parameters.Add(new OleDbParameter("Word", OleDbType.VarWChar, 255)).Value = data.Word;
            cmd.Parameters.Add(new OleDbParameter("VisitTime", OleDbType.Date)).Value = data.VisitTime;
            cmd.Parameters.Add(new OleDbParameter("VisitCount", OleDbType.Integer)).Value = data.VisitCount;
            cmd.Parameters.Add(new OleDbParameter("Hot", OleDbType.Double)).Value = data.Hot; 
            cmd.Parameters.Add(new OleDbParameter("DictId", data.DictId));
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Example: Hot 4 becomes 2, then 1 after a second call; one use after that brings it to 2.
        /// </summary>
        public static void UpdateHot()
        {
            using (OleDbConnection conn = new OleDbConnection(Config.ConnStr))
            {
                conn.Open();

                string sql = string.Format("update Dict set Hot = Hot / 2");
                
                OleDbCommand cmd = new OleDbCommand(sql, conn);

                cmd.ExecuteNonQuery();
            }
        }
    }
}
