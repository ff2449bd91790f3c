/*
 * Holds one Url table row as plain get/set properties. UrlBpl fills it from query results and
 * passes it back when rewriting a visited row.
 */
using System;

namespace FastOpen
{
	// Summary description for UrlData.
	public class UrlData
	{
		private int _urlId = 0;
		private string _url = "";
		private string _title = "";
		/// <summary>
		/// Starts as the creation time until UrlBpl sets it from the row or to now.
		/// </summary>
		private DateTime _visitTime = DateTime.Now;
		private int _visitCount = 0;
		private double _hot = 0;

		public int UrlId
		{
			get{ return _urlId; }
			set{ _urlId = value; }
		}

		public string Url
		{
			get{ return _url; }
			set{ _url = value; }
		}

		public string Title
		{
			get{ return _title; }
			set{ _title = value; }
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
	}
}
