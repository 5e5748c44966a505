/*
 * Runs one web-service operation per launch and then exits. It takes its mode and credentials from
 * command-line arguments or, when there are none, from ObmeVio.ini beside the executable. The
 * first activation of the form calls StartTalmevel, which builds the SOAP proxy, dispatches on
 * StartMode to zero, one or two Talmevel_ methods, and closes the form. Request files are sent as
 * Base64, batch uploads are zipped first, and downloads are unzipped into one receive file. The
 * operations leave their results in shared fields (wsr, ErrorCode, strResponse), and
 * HandleResponse reports positive codes by message box, INI keys and the log file.
 */
using System;
using System.IO;
using Talmevel.com.talmevel.its;
using Org.Mentalis.Files;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;


namespace Talmevel
{
	/// <summary>
	/// A small window with no controls that hosts the run; its fields carry settings from the
	/// constructor to the operation methods and carry results between those methods.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// These are the StartMode values, from the first argument or from StartMode in the INI.
		/// The values 1 and 2 match no branch, so StartTalmevel just closes.
		/// </summary>
		private const int TALMEVEL_BATCH_SENDGET = 0;
		private const int TALMEVEL_BATCH_GET     = 3;
		private const int TALMEVEL_AUTHENTICATE  = 4;
		private const int TALMEVEL_CHANGE_PASSWORD = 5;  
		private const int TALMEVEL_REALTIME      = 6;  
		private const int TALMEVEL_BATCH_SEND    = 7;  

		/// <summary>
		/// These names are joined to Application.StartupPath, so the INI, log and result files sit
		/// beside the executable whatever the working directory is.
		/// </summary>
		private const string OBMEVIO_INI       = "ObmeVio.ini";
		private const string OBMEVIOLOG_TXT    = "ObmeVioLog.txt";
		private const string OBMEVIORES_TXT    = "ObmeVioRes.txt";
		private const string OBMEVIO_TITLE     = "ObmeVio";
		/// <summary>
		/// REALTIME stays in force only when the INI gives an empty StartMode; with arguments, the
		/// first argument always replaces it.
		/// </summary>
		private int StartMode                  = TALMEVEL_REALTIME; 

		/// <summary>
		/// Scratch text built just before each ToDebug call.
		/// </summary>
		private string strDebug                = string.Empty;
		private string strLog                  = string.Empty;
		private string strRes                  = string.Empty;
		/// <summary>
		/// Only "1" turns on ToDebug logging; it is read from the INI alone, so runs driven by
		/// arguments never write debug lines.
		/// </summary>
		private string strDebugMode            = string.Empty;
		private string strITSTitle             = OBMEVIO_TITLE;

		/// <summary>
		/// Both are created anew in StartTalmevel; wsr is replaced by each service call, so its
		/// Response belongs to the most recent call.
		/// </summary>
		private ITSWS ws                       = null;
		private ITSReturn wsr                  = null;

		/// <summary>
		/// -100 is below zero, so HandleResponse stays silent until a service call sets a real
		/// code.
		/// </summary>
		private int ErrorCode                  = -100;
		private string strResponse             = string.Empty;
	
		private string strUserID               = string.Empty;
		private string strPassword             = string.Empty;
		private string strMessageType          = string.Empty;
		private string strClaimFile            = string.Empty;
		private string strNewPassword          = string.Empty;
		/// <summary>
		/// Kept when arguments are given or the INI leaves ReceiveFile empty; a relative name
		/// resolves against the working directory, not StartupPath.
		/// </summary>
		private string strReceiveFile          = "recvfile.txt";

		private IniReader  StationIni          = null;
		private IniReader  WindentIni          = null;
		private IniReader  ObmeVioIni          = null;

		/// <summary>
		/// Makes StartTalmevel run on the first activation only, even though OnShown also calls
		/// OnActivated.
		/// </summary>
		private bool _FirstActivate            = true;

		//======================================================
        public Form1(string[] args)
		{
			// Settings come from the arguments when any are given and otherwise from the INI's
			// INFO section; the two sources are never mixed.
			InitializeComponent();
			strLog = System.Windows.Forms.Application.StartupPath + @"\" + OBMEVIOLOG_TXT;
			strRes = System.Windows.Forms.Application.StartupPath + @"\" + OBMEVIORES_TXT;
			
			string strIniFile = System.Windows.Forms.Application.StartupPath + @"\station.ini";
			StationIni = new IniReader(strIniFile);
			ObmeVioIni = new IniReader(System.Windows.Forms.Application.StartupPath + @"\" + OBMEVIO_INI);
			StationIni.Section = "STATIONINFO";
			// windent.ini is looked up in the folder named by DBDirectory under STATIONINFO in
			// station.ini.
			string strWindentFile = StationIni.ReadString("DBDirectory") + @"\windent.ini";
			WindentIni = new IniReader(strWindentFile);
			if(args.Length > 0)
			{
				// Arguments are positional: mode, user ID, password, message type, claim file, new
				// password; any beyond the sixth are ignored, and missing ones keep their
				// defaults. A non-numeric first argument makes int.Parse throw before the form is
				// shown.
				for(int j=0; j<args.Length; j++)
				{
					if(j == 0)
					     StartMode =  int.Parse(args[j]);
					else if(j == 1)
				         strUserID = args[j];
					else if(j == 2)
						strPassword = args[j];
					else if(j == 3)
						strMessageType = args[j];
					else if(j == 4)
						strClaimFile = args[j];
					else if(j == 5)
						strNewPassword = args[j];
				}
			}
			else
			{
				ObmeVioIni.Section = "INFO";
				string str = ObmeVioIni.ReadString("StartMode");
				// An empty StartMode keeps TALMEVEL_REALTIME.
				if(str.Length>0)
				  StartMode = int.Parse(str);
				// MessageType goes to SendRequest, PutFile and GetFile, and ClaimFile is the input
				// for SendRequest and PutFile.
				strUserID = ObmeVioIni.ReadString("UserID");
				strPassword = ObmeVioIni.ReadString("Password");
				strMessageType = ObmeVioIni.ReadString("MessageType");
				strClaimFile = ObmeVioIni.ReadString("ClaimFile");
				strNewPassword = ObmeVioIni.ReadString("NewPassword");
				strDebugMode = ObmeVioIni.ReadString("DebugMode");
				strReceiveFile = ObmeVioIni.ReadString("ReceiveFile");
				if(strReceiveFile.Length == 0)
					strReceiveFile = "recvfile.txt";
			}

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		protected override void OnActivated(System.EventArgs e)
		{
			// The flag is cleared before the run, so reactivation caused by the run's own message
			// boxes cannot start a second run. Refresh paints the window before the synchronous
			// service calls block the UI thread.
			if (_FirstActivate)
			{
				_FirstActivate = false;
				// refresh our window, since we want to make sure our title bar doesn't
				// flash.
				Refresh();
				StartTalmevel();
			}
			base.OnActivated(e);
		}

		protected override void OnShown(System.EventArgs e)
		{
			// Under X with no window manager (Xvfb) a shown form is never activated, so the run
			// starts here too; _FirstActivate still limits it to one.
			base.OnShown(e);
			OnActivated(e);
		}


		//=====================================
		//Read a string from file and streamit
		//=====================================
		private byte [] StreamFile(string filename)
		{
			// Reads the whole file with one Read call; a missing file throws out to the caller,
			// whose catch reports it.
			FileStream stream = new FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			byte [] data = new byte[stream.Length];
			stream.Read(data, 0, System.Convert.ToInt32(stream.Length));
			stream.Close();
			return data;
		}

		//=========================================================
		//read File to output stream
		//=========================================================
		public byte[] readByteArrayFromFile(String fileName)
		{
			// Returns null after DisplayError when the file cannot be opened or read, and
			// Talmevel_PutFile checks for that before uploading.
			byte[] buff = null;
			try
			{
				FileStream fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				BinaryReader br = new BinaryReader(fs);
				long numBytes = new FileInfo(fileName).Length;
				buff = br.ReadBytes((int)numBytes);
				br.Close();
			}
			catch (Exception e)
			{
				DisplayError(e);
			}
			return buff;
		}
        

		//======================================================
		//Start work based on Mode
		//======================================================
		private void StartTalmevel()
		{
			//---Create Service Object & Return Info Object
			ws = new ITSWS();
			// Each run gets a fresh proxy and an empty result. The Url comes from the ITSWSUrl app
			// setting and, when that setting is absent, falls back to the same address the proxy's
			// constructor sets.
			wsr = new ITSReturn();

			//Set Service url
			ws.Url = System.Configuration.ConfigurationManager.AppSettings["ITSWSUrl"] ?? @"https://its.talmevel.com/ITS/ITSWS.asmx";

			// After the chosen calls the form closes, which ends Application.Run in Main, so one
			// launch performs one operation; any other unmatched value also goes straight to
			// Close.
			if(StartMode == TALMEVEL_AUTHENTICATE)
			   Talmevel_Authenticate();
			else if(StartMode == TALMEVEL_CHANGE_PASSWORD)
			   Talmevel_ChangePassword();			
			else if(StartMode == TALMEVEL_REALTIME)
				Talmevel_SendRequest();
			else if(StartMode == TALMEVEL_BATCH_SENDGET)
			{
				// Send-then-get passes false, so a GetFile error is logged and written to the INI
				// without a message box, while PutFile still shows its own.
				Talmevel_PutFile();
				Talmevel_GetFile(false);
			}
			else if(StartMode == TALMEVEL_BATCH_SEND)
				Talmevel_PutFile();
			else if(StartMode == TALMEVEL_BATCH_GET)
				Talmevel_GetFile(true);
			this.Close();
		}

		/// <summary>
		/// ErrorCode is reset to -100 first, so an exception before the reply yields false and
		/// HandleResponse is never reached.
		/// </summary>
		private bool Talmevel_Authenticate()
		{
			ErrorCode = -100;
			try
			{
				ToDebug("Authenticate");
				wsr = ws.Authenticate(strUserID, strPassword);
				ErrorCode = wsr.ErrorCode;
				strResponse = wsr.Response;
				HandleResponse(ErrorCode, strResponse, true);
			}
			catch(Exception ex)
			{
				DisplayError(ex);
			}
			return ErrorCode == 0;
		}

		/// <summary>
		/// Sends the current and new password together; a positive code is shown and recorded by
		/// HandleResponse, and an exception by DisplayError.
		/// </summary>
		private void Talmevel_ChangePassword()
		{
			try
			{
				ToDebug("ChangePassword");
				wsr = ws.ChangePassword(strUserID, strPassword, strNewPassword);
				ErrorCode = wsr.ErrorCode;
				strResponse = wsr.Response;
				HandleResponse(ErrorCode, strResponse, true);
			}
			catch(Exception ex)
			{
				DisplayError(ex);
			}

		}

		private void Talmevel_SendRequest()
		{
			try
			{
				ToDebug("SendRequest");
				// The claim file is sent whole as Base64. ObmeVioRes.txt is overwritten with the
				// decoded bytes on success and with the error text otherwise.
				string  sEncodedRequest   = Convert.ToBase64String(StreamFile(strClaimFile));      
			
				wsr = ws.SendRequest(strUserID, strPassword, strMessageType, sEncodedRequest);
				ErrorCode = wsr.ErrorCode;
				// Only a zero code carries Base64 data; an error's Response is message text.
				byte [] bBinaryResponse = ErrorCode == 0 ? Convert.FromBase64String(wsr.Response) : System.Text.Encoding.Default.GetBytes(wsr.Response);
				File.WriteAllBytes(strRes, bBinaryResponse);
				// The bytes are turned back into text with the system default code page, and
				// HandleResponse uses that text only when the code is positive.
				HandleResponse(ErrorCode, System.Text.Encoding.Default.GetString(bBinaryResponse), true);
			}
			catch(Exception ex)
			{
				DisplayError(ex);
			}

		}

		private void Talmevel_PutFile()
		{
			try
			{
				// An empty ClaimFile skips the whole upload, with no message.
				if(strClaimFile.Length > 0)
				{
					ToDebug("PutFile");

					Crc32       crc              = new Crc32();
					String      strZipFileName   = null;

					// For example, C:\claims\b837.txt gives C:\claims\b837.zip, and a name with no
					// dot (a dot in a folder's name does not count) just gets .zip appended.
					int iPos = strClaimFile.LastIndexOf('.');
					// The dot must come after the first character of the file name, so
					// C:\claims\.txt becomes C:\claims\.txt.zip. strZipFileName starts as null,
					// which string concatenation treats as empty.
					if(iPos > strClaimFile.LastIndexOfAny(new char[] {'\\', '/'}) + 1)
						strZipFileName += strClaimFile.Substring(0,iPos);
					else
						strZipFileName += strClaimFile;
					strZipFileName += ".zip";
					if(File.Exists(strZipFileName))
						File.Delete(strZipFileName);
					strDebug = "CreateZipFiles : strZipFileName = " + strZipFileName;
					ToDebug(strDebug);
					// Level 5 sits in the middle of the deflate range of 0 to 9.
					ZipOutputStream s        = 
						new ZipOutputStream(File.Create(strZipFileName));
					s.SetLevel(5);

					bool bSuccess = ZipAFile(strClaimFile, crc, s); 

					// Finish writes the archive's closing records and Close releases the file;
					// both must happen before the zip is read back for upload.
					s.Finish();
					s.Close();
					// A false result means ZipAFile has already shown its error, so nothing is
					// sent.
					if(bSuccess)
					{
						byte [] bData = readByteArrayFromFile(strZipFileName);
						if(bData != null)
						{
							string  sEncodedPutFile   = Convert.ToBase64String (bData, 0, bData.Length);
							
							wsr = ws.PutFile(strUserID, strPassword, strMessageType, sEncodedPutFile);
							ErrorCode = wsr.ErrorCode;
						}
						strResponse = wsr.Response;
						HandleResponse(ErrorCode, strResponse, true);

					}
				}
			}
			catch(Exception ex)
			{
				DisplayError(ex);
			}
		}

		private void Talmevel_GetFile(bool bShowMessage)
		{
			try
			{
				ToDebug("GetFile");
				wsr = ws.GetFile(strUserID, strPassword, strMessageType);
				ErrorCode = wsr.ErrorCode;
				// On success the Base64 reply is saved as recvfile.zip in the working directory
				// and unpacked into the receive file. strResponse is not refreshed then, and
				// HandleResponse ignores it for a zero code.
				if(ErrorCode == 0)
				{
					byte [] bData = Convert.FromBase64String(wsr.Response);

					FileStream oFileStream = new FileStream(@"recvfile.zip", FileMode.Create);
                
					BinaryWriter oBWriter = new BinaryWriter(oFileStream);

					try
					{
						oBWriter.Write(bData);
					}
					finally
					{
						// Closing the BinaryWriter also closes oFileStream, so the zip is complete
						// on disk before UnZipFile opens it.
						oBWriter.Close();
					}
					UnZipFile(@"recvfile.zip", strReceiveFile);
				}
				else
				{
					strResponse = wsr.Response;
				}
				HandleResponse(ErrorCode, strResponse, bShowMessage);
			}
			catch(Exception ex)
			{
				DisplayError(ex);
			}
		}
		/// <summary>
		/// Only codes above zero count as errors; zero and negatives, including the -100 start
		/// value, pass silently. The message box is optional, but the INI keys and the log entry
		/// are always written for errors. Newlines become spaces in RespMessage so the value stays
		/// on one INI line. The parameters shadow the fields of the same names.
		/// </summary>
		private void HandleResponse(int ErrorCode, string strResponse, bool bShowMessage)
		{
			if(ErrorCode > 0)
			{
				if(bShowMessage)
				  System.Windows.Forms.MessageBox.Show(@"Error Code : " + 
					  ErrorCode.ToString() + "\n" + strResponse, 
					  strITSTitle, 
					  System.Windows.Forms.MessageBoxButtons.OK, 
					  System.Windows.Forms.MessageBoxIcon.Error);
				ObmeVioIni.Write("ErrorCode", ErrorCode);
				ObmeVioIni.Write("RespMessage", strResponse.Replace("\n", " "));
				ToLogFile("Error Code : " + ErrorCode.ToString() + "\n" + strResponse);
			}
		}
		private void ToDebug(string strString)
		{
			if((strDebugMode != null) && (strDebugMode == "1"))
				ToLogFile(strString);
		}

		private void UnZipFile(string strFileName, string strSaveTo)
		{
			ZipInputStream s         = null;
			FileStream streamWriter  = null;
			try
			{
				strDebug = "UnZipFile :strFileName = " + strFileName;
				ToDebug(strDebug);

				s                        = 
					new ZipInputStream(File.OpenRead(strFileName));
				ZipEntry entry;
				// The output file is created empty, then every named entry is appended to it in
				// archive order. After each entry it is closed and reopened in Append mode.
				// Entries whose names end in a separator have no file name and are skipped.
				streamWriter             = File.Create(strSaveTo);
	  
        
				while((entry = s.GetNextEntry()) != null) 
				{ 
					string directoryName = Path.GetDirectoryName(entry.Name); 
					string fileName      = Path.GetFileName(entry.Name); 
					strDebug = "UnZipFile : " + fileName;
					ToDebug(strDebug);

					if(fileName != String.Empty) 
					{ 
						int size = 2048; 
						// The buffer is sized from the entry's Size, and reading repeats until
						// Read returns 0; lRead totals the bytes over all reads of this entry.
						byte[] data = new byte[entry.Size]; 
						long lRead = 0;
						while(true) 
						{ 
							size = s.Read(data, 0, data.Length); 
							if(size > 0)
							{ 
								// A 0x1A byte that ends the entry is dropped before writing.
								lRead += size;
								// For a 100-byte entry read in one pass, lRead reaches 100, and a
								// final 0x1A leaves 99 bytes written; the check applies only on
								// the read that completes the entry.
								if(lRead == entry.Size && data[size-1] == 0x1A)
									size--;
								streamWriter.Write(data, 0, size);
							}
							else
								break;
						} 
						streamWriter.Flush(); 
						streamWriter.Close(); 
						streamWriter = File.Open(strSaveTo, FileMode.Append); 
					} 
				} 
				s.Close(); 
				streamWriter.Flush(); 
				streamWriter.Close(); 
			}
			catch(Exception ex)
			{
				DisplayError(ex);
			}
			finally
			{
				// Closes whatever is still open when an exception skips the closes above.
				if(s != null)
					s.Close();
				if(streamWriter != null)
					streamWriter.Close();
			}
		}
		/// <summary>
		/// Adds strFile as a single entry to s. The whole file is read into memory so its size and
		/// CRC-32 can be set on the entry before PutNextEntry writes the entry header. Returns
		/// false after DisplayError on any failure, which makes Talmevel_PutFile skip the upload.
		/// </summary>
		private bool ZipAFile(string strFile, Crc32 crc, ZipOutputStream s)
		{
			try
			{
				strDebug = "ZipAFile : strFile = " + strFile;
				ToDebug(strDebug);

				FileStream fileStream = File.OpenRead(strFile);
				
				//Read the file into a buffer
				byte[] buffer = new byte[fileStream.Length];
				fileStream.Read(buffer, 0, buffer.Length);

				string strEntryName = string.Empty;
				// The entry name drops the folder, so C:\claims\b837.txt becomes b837.txt. A
				// backslash anywhere takes precedence over slashes, and a separator at index 0
				// does not count, so \b837.txt keeps its whole path as the name.
				int iPos = strFile.LastIndexOf('\\');
				if(iPos < 0)
					iPos = strFile.LastIndexOf('/');
				if(iPos > 0)
					strEntryName = strFile.Substring(iPos + 1, strFile.Length - (iPos + 1));
				else
					strEntryName = strFile;

				ZipEntry entry          = new ZipEntry(strEntryName);
				entry.DateTime          = DateTime.Now;
				entry.Size              = fileStream.Length;
				fileStream.Close();
				// Reset clears whatever the shared Crc32 held before it sums this buffer.
				crc.Reset();
				crc.Update(buffer);
				entry.Crc               = crc.Value;
				
				s.PutNextEntry(entry);
				s.Write(buffer, 0, buffer.Length);
				return true;
			}
			catch(Exception ex)
			{
				DisplayError(ex);
				return false;
			}
		}
		

		//========================
		//Error Trap
		//========================
		private void DisplayError(Exception ex)
		{
			// The box shows type, message and stack trace, but only the message goes to the log.
			System.Windows.Forms.MessageBox.Show(ex.GetType() + "\n\n" + ex.Message + "\n\n" + ex.StackTrace, 
				strITSTitle, 
				System.Windows.Forms.MessageBoxButtons.OK, 
				System.Windows.Forms.MessageBoxIcon.Error);
			ToLogFile(ex.Message);
		}
		private void DisplayError(string Error)
		{
			System.Windows.Forms.MessageBox.Show(Error, 
				strITSTitle, 
				System.Windows.Forms.MessageBoxButtons.OK, 
				System.Windows.Forms.MessageBoxIcon.Error);
			ToLogFile(Error);
		}
		/// <summary>
		/// Appends one entry per call to ObmeVioLog.txt, creating the file if needed. Time parts
		/// are not zero-padded, so 9 h 5 min 3 s reads 9:5:3. A message with newlines spans several
		/// lines, and only the first is prefixed.
		/// </summary>
		private void ToLogFile(string strString)
		{
			StreamWriter sw = File.AppendText(strLog);
			sw.Write("{0} {1}:{2}:{3} :", 
				System.DateTime.Now.ToShortDateString(),
				System.DateTime.Now.Hour,
				System.DateTime.Now.Minute,
				System.DateTime.Now.Second);
			sw.WriteLine(strString);
			sw.Flush();
			sw.Close();
		}

		/// <summary>
		/// A 240 by 85 window with no controls, centred on screen; ControlBox false removes the
		/// title-bar buttons, and the icon is loaded from the form's resources.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(240, 85);
			this.ControlBox = false;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = OBMEVIO_TITLE;
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			//Handle command line call and start calling function
			System.Windows.Forms.Application.Run(new Form1(args));
		}
	}
}
