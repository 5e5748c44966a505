// Stand-in for the claims web service (ITSWS.asmx) that Talmevel's proxies call; the real one
// can't be had here. Same SOAP namespace, operations, parameters and ITSReturn shape, doing the
// work from its own data folder (App_Data, or the folder the ITSDataFolder app setting names):
//   users/<user>                   the user's password
//   put/<user>/<messagetype>.zip   the archive PutFile received last
//   get/<user>/<messagetype>.zip   an archive waiting for GetFile, taken away once fetched
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Services;

namespace ITS
{
	[WebService(Namespace = "https://ITSWebService.talmevel.com/")]
	[WebServiceBinding(Name = "ITSWSSoap", Namespace = "https://ITSWebService.talmevel.com/")]
	public class ITSWS : WebService
	{
		public const int INVALID_LOGIN = 1;
		public const int NO_FILE = 2;

		private static string DataFolder
		{
			get
			{
				string folder = System.Configuration.ConfigurationManager.AppSettings["ITSDataFolder"];
				return string.IsNullOrEmpty(folder) ? HttpContext.Current.Server.MapPath("~/App_Data") : folder;
			}
		}

		private static string UserFile(string sUserID)
		{
			return Path.Combine(Path.Combine(DataFolder, "users"), sUserID ?? "");
		}

		private static bool CheckUser(string sUserID, string sPassword)
		{
			string file = UserFile(sUserID);
			return !string.IsNullOrEmpty(sUserID) && File.Exists(file) && File.ReadAllText(file).Trim() == sPassword;
		}

		private static ITSReturn Result(int code, string response)
		{
			ITSReturn r = new ITSReturn();
			r.ErrorCode = code;
			r.Response = response;
			return r;
		}

		private static ITSReturn InvalidLogin()
		{
			return Result(INVALID_LOGIN, "Invalid user ID or password.");
		}

		private static string MessageFile(string box, string sUserID, string sMessageType)
		{
			return Path.Combine(Path.Combine(Path.Combine(DataFolder, box), sUserID), sMessageType + ".zip");
		}

		[WebMethod]
		public ITSReturn Authenticate(string sUserID, string sPassword)
		{
			return CheckUser(sUserID, sPassword) ? Result(0, "Authenticated.") : InvalidLogin();
		}

		[WebMethod]
		public ITSReturn ChangePassword(string sUserID, string sPassword, string sNewPassword)
		{
			if (!CheckUser(sUserID, sPassword))
				return InvalidLogin();
			File.WriteAllText(UserFile(sUserID), sNewPassword ?? "");
			return Result(0, "Password changed.");
		}

		[WebMethod]
		public ITSReturn SendRequest(string sUserID, string sPassword, string sMessageType, string sEncodedRequest)
		{
			// The answer comes back in Base64; an error, as in the other operations, is message text.
			if (!CheckUser(sUserID, sPassword))
				return InvalidLogin();
			byte[] request = Convert.FromBase64String(sEncodedRequest ?? "");
			string answer = string.Format("{0} request of {1} bytes received from {2}", sMessageType, request.Length, sUserID);
			return Result(0, Convert.ToBase64String(Encoding.ASCII.GetBytes(answer)));
		}

		[WebMethod]
		public ITSReturn PutFile(string sUserID, string sPassword, string sMessageType, string sEncodedPutFile)
		{
			if (!CheckUser(sUserID, sPassword))
				return InvalidLogin();
			string file = MessageFile("put", sUserID, sMessageType);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, Convert.FromBase64String(sEncodedPutFile));
			return Result(0, "File received.");
		}

		[WebMethod]
		public ITSReturn GetFile(string sUserID, string sPassword, string sMessageType)
		{
			if (!CheckUser(sUserID, sPassword))
				return InvalidLogin();
			string file = MessageFile("get", sUserID, sMessageType);
			if (!File.Exists(file))
				return Result(NO_FILE, "No file is waiting for message type " + sMessageType + ".");
			string data = Convert.ToBase64String(File.ReadAllBytes(file));
			File.Delete(file);
			return Result(0, data);
		}
	}

	[System.Xml.Serialization.XmlType(Namespace = "https://ITSWebService.talmevel.com/")]
	public class ITSReturn
	{
		public int ErrorCode;

		public string Response;
	}
}
