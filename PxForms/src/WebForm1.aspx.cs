/*
 * Shows an instruction label that contains the visitor's address, found by resolving the request's
 * remote address and preferring IPv4 over IPv6.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PxForms
{
    public partial class WebForm1 : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            Label label = new Label();
            label.Text = "6. Enter your IP (" + GetDeviceName() + ") in the Device Name field";
            c_placeholder.Controls.Add(label);
        }

        /// <summary>
        /// Gets the device name from the Request. This assumes that the device are logging in with an IP address as their name
        /// </summary>
        /// <returns></returns>
        public string GetDeviceName() 
        {
            string localAddr = "";
            IPAddress[] addresses = Dns.GetHostAddresses(Request.ServerVariables["remote_addr"]);
            foreach (IPAddress ip in addresses)
            {
                // Each IPv4 match overwrites the previous one, so the last IPv4 address in the
                // list wins.
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    localAddr = ip.ToString();
                }
            }
            // The list is searched for IPv6 addresses only when no IPv4 address was found.
            if (localAddr == "")
            {
                addresses = Dns.GetHostAddresses(Request.ServerVariables["remote_addr"]);
                foreach (IPAddress ip in addresses)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        localAddr = ip.ToString();
                    }
                }
            }
            // Returns an empty string when neither address family matched.
            return localAddr;
        }
    }
}
