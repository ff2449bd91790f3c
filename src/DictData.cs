/*
 * Holds one row of the Dict table as read or written by DictBpl. VisitTime defaults to the moment
 * the object is created.
 */
using System;

namespace FastOpen
{
    public class DictData
    {
        private int _dictId			= 0;
        private string _word		= "";
        private DateTime _visitTime	= DateTime.Now;
        private int _visitCount		= 0;
        private double _hot			= 0.0;

        public int DictId
        {
            get { return _dictId; }
            set { _dictId = value; }
        }

        public string Word
        {
            get { return _word; }
            set { _word = value; }
        }

        public DateTime VisitTime
        {
            get { return _visitTime; }
            set { _visitTime = value; }
        }

        public int VisitCount
        {
            get { return _visitCount; }
            set { _visitCount = value; }
        }

        public double Hot
        {
            get { return _hot; }
            set { _hot = value; }
        }

        /// <summary>
        /// Returns only the word, so anything that formats a DictData as text shows just the word.
        /// </summary>
        public override string ToString()
        {
            return _word;
        }
    }
}
