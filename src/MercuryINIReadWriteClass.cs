using System;
using System.Runtime.InteropServices;

namespace CALBETEC.Mercury.Common
{
	/// <summary> 
	/// This class is responsible for reading and writing to an .INI file utilizing the Windows API.
	///						GetPrivateProfileSection		Format of lpstring will be ; Key=Value&Null&Key1=Value1&Null&Null
	///						WritePrivateProfileSection		Format of lpstring will be ; Key=Value&Null&Key1=Value1&Null&Null
	///						WritePrivateProfileString
	///						GetPrivateProfileString
	///						GetPrivateProfileSectionNames	Create null terminated string containing all the section names:  Mysection1&Null&Mysection2&Null&Null
	/// </summary>
	internal class MercuryINIReadWriteClass
	{
		//
		// Win32 API calls that will be accessible from within this class.
		//
		[DllImport("kernel32")]
		private static extern int  WritePrivateProfileSection (string lpAppName, string lpString, string lpFileName);

		/// <summary>
		/// SetLastError lets Marshal.GetLastWin32Error read this call's error code afterwards.
		/// </summary>
		[DllImport("kernel32", SetLastError = true)]
		private static extern int WritePrivateProfileString (string lpAppName, string lpKeyName, string lpString, string lpFileName);

		[DllImport("kernel32")]
		private static extern int  GetPrivateProfileSection(string lpAppName, System.Text.StringBuilder lpReturnedString, long nSize, string lpFileName);

		[DllImport("kernel32", SetLastError = true)]
		private static extern int  GetPrivateProfileString (string lpAppName, string lpKeyName, string lpDefault, System.Text.StringBuilder lpReturnedString, int nSize, string lpFileName);
		
		[DllImport("kernel32")]
		private static extern int GetPrivateProfileSectionNames (System.Text.StringBuilder lpReturnedString, int nSize, string lpFileName);

		[DllImport("kernel32")]
		private static extern int GetLastError ();

		[DllImport("kernel32")]
		private static extern void FormatMessage (int dwFlags, int lpSource, int dwMessageId, int dwLanguageId, System.Text.StringBuilder lpReturnedString, int nSize, int Arguments);

		private const int FORMAT_MESSAGE_FROM_SYSTEM = 0x1000;
		private const int FORMAT_MESSAGE_IGNORE_INSERTS = 0x200;
		/// <summary>
		/// System message table without insert expansion, since no argument list is passed to
		/// FormatMessage.
		/// </summary>
		private const int FORMAT_PARAM = (FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS);

		private string m_FileNamePath = "";
		private int m_LastErrorNumber;
		private string m_LastErrorDescription = "";

		/*	Precondition	:	None.
			Postcondition	:	Create an object of the class with the name of the .INI file.  *
		*/
		public MercuryINIReadWriteClass (string FileName)
		{
			// The path is used as given; the file is created empty if missing, and the using
			// closes the handle at once.
			m_FileNamePath = FileName;

			//Create the file if it doesn't already exist.
			if(!System.IO.File.Exists(m_FileNamePath))
                using(System.IO.File.Create(m_FileNamePath)){}
		}

		/*	Precondition	:	None.
			Postcondition	:	Create an object of the class with the name of the .INI file and the path.  *
		*/
		public MercuryINIReadWriteClass (string FileName, string FilePath)
		{
			// The extension check ignores case; ("app", @"C:\cfg") gives @"C:\cfg\app.ini", and
			// "App.INI" is kept as is.
			if(FileName.ToLower().EndsWith(".ini"))
				m_FileNamePath = FilePath + "\\" + FileName;
			else
				m_FileNamePath = FilePath + "\\" + FileName + ".ini";

			//Create the file if it doesn't already exist.
			if(!System.IO.File.Exists(m_FileNamePath))
				using(System.IO.File.Create(m_FileNamePath)){}
		}

		/*	Precondition	:	Must specify a valid Section, Key and default value.  *
			Postcondition	:	Read and return the information for a particular .INI file setting.  *
		*/
		public bool ReadINI(string psSection, string psKey, string defaultValue, out string psValue)
		{
			bool bResults = true;
			int x = 0;

			// The API cuts values that do not fit, so values longer than 255 characters come back
			// shortened.
			System.Text.StringBuilder sSection = new System.Text.StringBuilder(256);

			psValue = "";

			// The default value is copied in when the section or key is absent, so a missing key
			// is not a failure.
			x = GetPrivateProfileString (psSection,psKey,defaultValue,sSection,sSection.Capacity,m_FileNamePath);

			// An empty value also reads as 0 characters; only a reported error is a failure.
			if(x == 0 && Marshal.GetLastWin32Error() != 0)
			{
				// This reads the same saved error code that was just tested.
				GetTheLastError();
				bResults = false;
			}
			else
			{
				psValue = sSection.ToString();
			}

			return bResults;
		}

		/*	Precondition	:	Must specify a valid Section, Key and sValue.  *
			Postcondition	:	Set the .INI file key to the value specified.  *
		*/
		public bool WriteINI(string psSection, string psKey, string psValue)
		{
			bool bResults = true;
			int x =0;

			// The API returns 0 on failure; any other value is success.
			x = WritePrivateProfileString (psSection, psKey, psValue, m_FileNamePath);
			if(x == 0)
			{
				GetTheLastError();
				bResults = false;
			}

			return bResults;
		}

		private void GetTheLastError()
		{
			System.Text.StringBuilder sError = new System.Text.StringBuilder(256);

			//Set the error information for this object, as the runtime saved it right after the call.
			m_LastErrorNumber = Marshal.GetLastWin32Error();
			// A zero code means nothing was recorded, so there is no system text to look up.
			if (m_LastErrorNumber!= 0)
			{
				FormatMessage(FORMAT_PARAM, 0, m_LastErrorNumber, 0, sError, sError.Capacity, 0);
				m_LastErrorDescription = sError.ToString();
			}
			else
			{
				m_LastErrorDescription = "An unknown error has occurred";
			}
		}

		public int LastErrorCode
		{
			get
			{
				return m_LastErrorNumber;
			}

		}

		public string LastErrorDescription
		{
			get
			{
				return m_LastErrorDescription;
			}
		}
	}
}
