/*
 * Holds one Google table row as plain get/set properties, used by GoogleBpl for Search results and
 * for rewriting a visited row. Converting it to a string yields only the keyword.
 */
using System;

namespace FastOpen
{
	// Summary description for GoogleData.
	public class GoogleData
	{
		private int _googleId = 0;
		private string _keyword = "";
		/// <summary>
		/// Starts as the creation time until GoogleBpl sets it from the row or to now.
		/// </summary>
		private DateTime _visitTime = DateTime.Now;
		private int _visitCount = 0;
		private double _hot = 0;

		public int GoogleId
		{
			get{ return _googleId; }
			set{ _googleId = value; }
		}

		public string Keyword
		{
			get{ return _keyword; }
			set{ _keyword = value; }
		}

		public DateTime VisitTime
		{
			get{ return _visitTime; }
			set{ _visitTime = value; }
		}

		public int VisitCount
		{
			get{ return _visitCount; }
			set{ _visitCount = value; }
		}

		public double Hot
		{
			get{ return _hot; }
			set{ _hot = value; }
		}

		public override string ToString()
		{
			return _keyword;
		}
	}
}
