/*
 * Sends an image held in session state to the browser, choosing it by the Index query value and
 * decoding it from Base64.
 */
using System;
using System.Net.Sockets;
using System.Web.UI;

namespace PxForms
{
  /// <summary>
  /// Used for displaying photos
  /// </summary>
  public partial class PictureViewer : System.Web.UI.Page
  {
    protected void Page_Load(object sender, EventArgs e)
    {
      int index = int.Parse(Request.QueryString["Index"]);
            
      Response.ContentType = "image/bmp";
      // The session key is "img" plus the index, so Index=3 reads Session["img3"].
      byte[] imgBytes = Convert.FromBase64String(Session["img"+index].ToString());
      Response.BinaryWrite(imgBytes);
    }
  }

}
