using System;

namespace GroupOffice.Common.Server
{
	/// <summary>
	/// Wrapper class for upload data.
	/// </summary>
	public class UploadFile
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public UploadFile()
		{
			// Used when the caller never sets a content type.
			ContentType = "application/octet-stream";
		}

		/// <summary>
		/// Get or set the field name which is given to RestSharp
		/// </summary>
		public String Name
		{
			// Form field name of the upload, distinct from Filename below.
			get;
			set;
		}

		/// <summary>
		/// Get or set the name of the file that is given to RestSharp
		/// </summary>
		public String Filename
		{
			get;
			set;
		}

		/// <summary>
		/// Get or set the Content type that is given to RestSharp
		/// </summary>
		public String ContentType
		{
			get;
			set;
		}
	}
}
