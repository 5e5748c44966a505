/*
 * Start page that finds the calling device's IP address, shows it, and registers the device once
 * per session through WcfProxy to obtain the value kept as deviceMAC. That value then configures
 * the proxy used by the view-form button, which moves to the form view when the proxy reports a
 * form. Debug logging only happens when a marker file exists on the server.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

//Razor-Tabs Alert:
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Diagnostics;
//Font conversion from WCF Contract:
using System.Drawing.Drawing2D;
using System.Drawing;


namespace PxForms
{
    public partial class Default : System.Web.UI.Page
    {
        private string _deviceName;
        private string _deviceMAC;
        private WcfProxy _wcfProxy;

        /// <summary>
        /// Runs before Page_Load and looks up the device address again on every request, storing
        /// the result in the session for Page_Load to read.
        /// </summary>
        protected override void OnPreLoad(EventArgs e)
        {
            WriteLog("OnPreLoad START");

            base.OnPreLoad(e);

            // ASP.NET measures session timeout in minutes, so 720 keeps a session for 12 hours.
            Session.Timeout = 720;

            _deviceName = GetDeviceName();
            Session.Add("deviceName", _deviceName);

            WriteLog("OnPreLoad END");
        }
        
        protected void Page_Load(object sender, EventArgs e)
        {
            WriteLog("Page_Load START");

            _deviceName = (string) Session["deviceName"];

            // A fresh lookup is made when the session value is null or empty, for example when the
            // earlier lookup found no address.
            if (String.IsNullOrEmpty(_deviceName))
            {
                _deviceName = GetDeviceName();
            }

            //Razor-Tabs Alert: Display informational message on the Login page
            Label lblHeaderLabel = new Label();
            // Dynamic controls are not kept across postbacks, so both labels are created and added
            // again on every load.
            lblHeaderLabel.Text = "Welcome!";
            lblHeaderLabel.Font.Bold = true;
            lblHeaderLabel.Style["position"] = "absolute";
            lblHeaderLabel.Style["top"] = "0%";
            c_placeholder.Controls.Add(lblHeaderLabel);

            Label lblMessageLable = new Label();
            lblMessageLable.Text = "Your Current IP is: " + _deviceName;
            lblMessageLable.Style["position"] = "absolute";
            lblMessageLable.Style["top"] = "75%";
            c_placeholder.Controls.Add(lblMessageLable);

            _deviceMAC = (string)Session["deviceMAC"];

            // Registration runs only while the session has no MAC value. After a failure nothing
            // is stored, so the next request tries again.
            if (_deviceMAC == null || _deviceMAC == "")
            {
                try
                {
                    _wcfProxy = new WcfProxy();
                    // Any exception is shown to the user with its message and stack trace, and
                    // _deviceMAC then stays null.
                    _deviceMAC = _wcfProxy.RegisterDevice(_deviceName);

                    Session.Add("deviceMAC", _deviceMAC);

                }
                catch (Exception ex)
                {
                    // error message:
                    Alert.Show(ex.Message + ex.StackTrace);
                }

            }

            // This proxy is rebuilt on every load, with an empty string when no MAC value was
            // obtained. ViewForm depends on it.
            _wcfProxy = new WcfProxy(_deviceMAC ?? "");
            WriteLog("Page_Load END");
        }

        protected void ViewForm(Object sender, EventArgs e)
        {
            // Postback event handlers run after Page_Load, so _wcfProxy has already been set when
            // this line runs.
            if (_wcfProxy.HasSurveyForm())
            {
                Response.Redirect("FormView.aspx");
            }
            else 
            {
                Alert.Show("No forms to display.");
            }
        }
        /*/
         Method Name:        GetDeviceName
         Precondition:       none
         Postcondition:      location will be returned to the caller
         Return Values:      string containing the IP adddress
         Called By:          Page_Load
        /*/
        //Razor-Tabs Alert:All format change and PowerTX specific text changes. 
        public string GetDeviceName()
        {
            
            string deviceIP = "";
          
            //Mobile device

            string remoteAdd = Request.ServerVariables["remote_addr"];
            // The remote address from the server variables is resolved through DNS, which can
            // return IPv4 and IPv6 entries.
            IPAddress[] ips = Dns.GetHostAddresses(remoteAdd);
           
            WriteLog("GetDeviceName() " + remoteAdd); 

           foreach (IPAddress uniqueip in ips)
           {
                if (uniqueip.AddressFamily == AddressFamily.InterNetwork)
               {
                   deviceIP = uniqueip.ToString();
               }
            }

           // An IPv6 address is used only when no IPv4 address was found; again the last IPv6
           // entry wins.
           if (deviceIP == "")
            {
                IPAddress[] Desktopips = Dns.GetHostAddresses(Request.ServerVariables["remote_addr"]);

                foreach (IPAddress Desktopuniqueip in Desktopips)
                {
                    if (Desktopuniqueip.AddressFamily == AddressFamily.InterNetworkV6)
                    {

                        deviceIP = Desktopuniqueip.ToString();
                    }
                }
            }

           // An empty result triggers an alert, but the empty string is still returned, and
           // Page_Load treats it as a reason to look up again.
           if (deviceIP == string.Empty)
           {
               Alert.Show("Cannot find the IP for " + Request.ServerVariables["remote_addr"]);
           }
           WriteLog("GetDeviceName() ip: " + deviceIP);
            return deviceIP;
        }

        protected void WriteLog(string message)
        {

            string lPath = "c:\\powerptx\\pxformsdebug.txt";
            // Logging is switched on only by the presence of this marker file; without it the
            // method returns at once.
            bool lWriteLog = System.IO.File.Exists(lPath);

            if (!lWriteLog)
            {
                return;
            }
           
            // Entries are appended to a separate log file opened with shared read and write
            // access. The writer is closed after each entry.
            TextWriter tw = new StreamWriter(new FileStream("C:\\POWERPTX\\pxformslog.txt", FileMode.Append, FileAccess.Write, FileShare.ReadWrite));

            tw.WriteLine("WcfProxy :" + DateTime.Now.ToString() + " " + message);
            tw.Close();
        }
    }
}
