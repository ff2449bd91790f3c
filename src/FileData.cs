/*
 * Holds one row of the File table in memory. FileBpl.Map fills it from a reader, and FileBpl's
 * Insert and Update write it back. A new instance has a zero id, empty strings, FileType.Inner, a
 * fixed early visit date, and zero count and Hot, which GetFileData and Insert then partly
 * overwrite. ToString returns only the name.
 */
using System;
using System.Windows.Forms;

namespace FastOpen
{
	public class FileData
	{
		private int _fileId = 0;
		private string _fileName = "";
		private string _filePath= "";
		private string _fileExt = "";
        private string _fileParam = "";
		/// <summary>
		/// Inner is the one type that GetAll leaves out.
		/// </summary>
		private FileType _fileType = FileType.Inner;
		private DateTime _visitTime = DateTime.Parse("1753-1-1");
		private int _visitCount = 0;
		private double _hot = 0;

		public int FileId
		{
			get
			{
				return _fileId;
			}
			set
			{
				this._fileId = value;
			}
		}
		public string FileName
		{
			get
			{
				return _fileName;
			}
			set
			{
				this._fileName = value;
			}
		}
		public string FilePath
		{
			get
			{
				return _filePath;
			}
			set
			{
				this._filePath = value;
			}
		}
		public string FileExt
		{
			get
			{
				return _fileExt;
			}
			set
			{
				this._fileExt = value;
			}
		}
        public string FileParam
        {
            get
            {
                return _fileParam;
            }
            set
            {
                this._fileParam = value;
            }
        }
		public FileType FileType
		{
			get
			{
				return _fileType;
			}
			set
			{
				this._fileType = value;
			}
		}
		public DateTime VisitTime
		{
			get
			{
				return _visitTime;
			}
			set
			{
				this._visitTime = value;
			}
		}
		public int VisitCount
		{
			get
			{
				return _visitCount;
			}
			set
			{
				this._visitCount = value;
			}
		}
		public double Hot
		{
			get
			{
				return _hot;
			}
			set
			{
				this._hot = value;
			}
		}
		/// <summary>
		/// List and combo controls show an object through ToString, so they display the file name.
		/// </summary>
		public override string ToString()
		{
			return _fileName;
		}
	}
}
