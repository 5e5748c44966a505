/*
 * Server side of a signature-capture control built from a panel, a canvas element, two hidden
 * fields, a message label and a clear button. Setters turn drawing-library colors, points, sizes
 * and fonts into web-control styles and inline CSS pixel values. Just before rendering, the
 * control registers startup script calls that give client code the rendered IDs of the canvas and
 * hidden fields, plus the default line settings. On postback, the signature is read back from the
 * hidden fields: a flag parsed as a boolean, the raw value with a PNG data-URL prefix removed, or
 * a Base64 image rendered through SigToImage.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using PxUtils;



namespace PxForms.Controls
{
    public partial class SigPad : System.Web.UI.UserControl, ISigPadControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Starts as a default Line rather than null, so OnPreRender emits the line script unless a
        /// caller sets Line to null.
        /// </summary>
        private Line _line = new Line();
        /// <summary>
        /// Holds a value assigned through SigBase64; while it is empty, the getter renders the
        /// image from the hidden field on every read, and the rendered result is not stored here.
        /// </summary>
        private string _sigBase64 = "";


        #region ISigPadControl Members

        public bool hasValidSignature
        {
            get
            {
                // Convert.ToBoolean accepts "true" or "false" in any letter case and returns false
                // for null; any other text, including an empty string, throws FormatException.
                return Convert.ToBoolean(hasSignature.Value);
            }
        }

        public string SignatureImage
        {
            get
            {   
                // Removing the data-URL prefix leaves only the Base64 payload, e.g.
                // "data:image/png;base64,AAAA" becomes "AAAA"; a value without the prefix is
                // returned unchanged.
                return input.Value.Replace("data:image/png;base64,", "");
            }            
        }

        public System.Drawing.Color BackColor
        {
            get 
            { 
                return Panel1.BackColor; 
            }
            // The getter reads only the panel, while the setter paints the panel, label and button
            // alike so that they match.
            set 
            {
                Panel1.BackColor = value;
                customMessageText.BackColor = value;
                clearButton.BackColor = value;                
            }
        }

        public int CustomMessageDock
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public System.Drawing.Point CustomMessageLocation
        {
            get
            {
                // The CSS values are stored as text such as "13px", so the unit is stripped before
                // the number is parsed.
                string left = customMessageText.Style["left"];
                string top = customMessageText.Style["top"];
                if (left != null) left = left.Replace("px", "");
                if (top != null) top = top.Replace("px", "");
                // The 3 px taken off here undoes the 3 px added by the setter: X = 10 is written
                // as "13px" and read back as 10. If the style was never set, Convert.ToInt32 turns
                // null into 0, so the result is (-3, -3).
                return new Point(Convert.ToInt32(left) - 3,Convert.ToInt32(top) - 3);
            }
            set
            {
                // Absolute positioning is needed for the left and top values to take effect.
                customMessageText.Style["position"] = "absolute";
                customMessageText.Style["left"] = (value.X + 3).ToString() + "px";
                customMessageText.Style["top"] = (value.Y + 3).ToString() + "px";
            }
        }

        public System.Drawing.Size CustomMessageSize
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                // Only the setter works; it writes whole-pixel CSS sizes to the label.
                customMessageText.Style["width"] = value.Width.ToString() + "px";
                customMessageText.Style["height"] = value.Height.ToString() + "px";
            }
        }

        public string CustomMessageText
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                customMessageText.Text = value;
            }
        }

        public int CustomMessageTextAlign
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public System.Drawing.Font Font
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                // Each font attribute is copied separately to the panel, the label and the button.
                // FontUnit(float) treats the number as a point size.
                Panel1.Font.Name = value.Name;
                Panel1.Font.Size = new FontUnit(value.Size);
                Panel1.Font.Bold = value.Bold;
                Panel1.Font.Italic = value.Italic;
                Panel1.Font.Underline = value.Underline;
                Panel1.Font.Strikeout = value.Strikeout;

                customMessageText.Font.Name = value.Name;
                customMessageText.Font.Size = new FontUnit(value.Size);
                customMessageText.Font.Bold = value.Bold;
                customMessageText.Font.Italic = value.Italic;
                customMessageText.Font.Underline = value.Underline;
                customMessageText.Font.Strikeout = value.Strikeout;

                clearButton.Font.Name = value.Name;
                clearButton.Font.Size = new FontUnit(value.Size);
                clearButton.Font.Bold = value.Bold;
                clearButton.Font.Italic = value.Italic;
                clearButton.Font.Underline = value.Underline;
                clearButton.Font.Strikeout = value.Strikeout;
            }
        }

        public System.Drawing.Color ForeColor
        {
            get
            {
                return Panel1.ForeColor;
            }
            set
            {
                Panel1.ForeColor = value;
                customMessageText.ForeColor = value;
                clearButton.ForeColor = value;

                // Startup scripts are keyed by type and key, so only the first setPen call
                // registered in a request is emitted. That covers setting ForeColor twice, or
                // several SigPad instances on one page. The color is sent in HTML form from
                // ColorTranslator.ToHtml, such as "#FF0000" or a known color name.
                Page.ClientScript.RegisterStartupScript(GetType(), "setPen", "setPen('" + ColorTranslator.ToHtml(value) + "', '2');", true);
            }
        }

        public bool IsSignatureRequired
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public PxUtils.Line Line
        {
            get
            {
                return this._line;
            }
            set
            {
                this._line = value;
            }
        }

        public System.Drawing.Point Location
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                // Moves the whole panel to absolute page coordinates in pixels.
                Panel1.Style["position"] = "absolute";
                Panel1.Style["left"] = value.X.ToString() + "px";
                Panel1.Style["top"] = value.Y.ToString() + "px";
            }
        }

        public string SigBase64
        {
            get
            {

                // A value assigned through the setter takes priority. Otherwise, the hidden
                // field's content is rendered to an image on each read.
                if (String.IsNullOrEmpty(_sigBase64))
                {
                    SigToImage converter = new SigToImage();


                    // The bitmap gets the canvas size read through SignatureSize, so the canvas
                    // width and height styles must already be set in "NNpx" form.
                    converter.CanvasWidth = this.SignatureSize.Width;
                    converter.CanvasHeight = this.SignatureSize.Height;


                    Bitmap btm = converter.SigJsonToImage(input.Value);

                    // TypeDescriptor supplies the registered converter for the bitmap's type,
                    // which turns the image into a byte array. The bitmap is disposed once the
                    // bytes have been taken.
                    System.ComponentModel.TypeConverter tc = System.ComponentModel.TypeDescriptor.GetConverter(btm.GetType());
                    byte[] image = (byte[])tc.ConvertTo(btm, typeof(byte[]));
                    btm.Dispose();
                    
                    return Convert.ToBase64String(image);
                }
                else 
                {
                    // The stored value is returned as assigned, without checking or re-rendering
                    // it.
                    return _sigBase64;
                }
            }
            set
            {
                // The value is also written to the hidden field, so it travels to the client and
                // comes back on the next postback.
                _sigBase64 =  value;
                input.Value = value;
                
            }
        }

        public int SignatureDock
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public System.Drawing.Point SignatureLocation
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                // Relative positioning offsets the canvas from where it would otherwise sit inside
                // the panel.
                canvas.Style["position"] = "relative";
                canvas.Style["left"] = value.X.ToString() + "px";
                canvas.Style["top"] = value.Y.ToString() + "px";
            }
        }

        public System.Drawing.Size SignatureSize
        {
            get
            {
                string width = canvas.Style["width"];
                string height = canvas.Style["height"];
                // Parsing expects the setter's "NNpx" form: "300px" becomes 300. Both styles must
                // be present before this getter is read.
                width = width.Replace("px", "");
                height = height.Replace("px", "");

                return new Size(Convert.ToInt32(width), Convert.ToInt32(height));
            }
            set
            {
                canvas.Style["width"] = value.Width.ToString() + "px";
                canvas.Style["height"] = value.Height.ToString() + "px";
            }
        }

        public int SignatureSizeMode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public System.Drawing.Size Size
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                Panel1.Style["width"] = value.Width.ToString() + "px";
                Panel1.Style["height"] = value.Height.ToString() + "px";

                clearButton.Style["width"] = "48px";
                clearButton.Style["height"] = "24px";
                clearButton.Style["position"] = "absolute";
                // The clear button has a fixed size of 48 by 24 px and is pinned to the
                // bottom-right corner: for a 400 by 200 size it sits at left 352px, top 176px.
                clearButton.Style["left"] = (value.Width - 48).ToString() + "px";
                clearButton.Style["top"] = (value.Height - 24).ToString() + "px";
            }
        }

        #endregion


        protected override void OnPreRender(EventArgs e)
        {
            // Pre-render runs after load and postback events, so the scripts registered below
            // carry any settings changed during those stages.
            base.OnPreRender(e);



            if (Line != null)
            {
                // Passes color, thickness and the origin and end coordinates to setLineValues in
                // that order. Like setPen, this call is keyed per type, so only one is emitted per
                // page.
                Page.ClientScript.RegisterStartupScript(GetType(), "LineDefaults", "setLineValues('" + ColorTranslator.ToHtml(this.Line.Color) + "', " + this.Line.Thickness.ToString() + ", " + this.Line.Origin.X + ", " + this.Line.Origin.Y + ", " + this.Line.End.X + ", " + this.Line.End.Y + ");", true);
            }

            // ClientID is used because the rendered IDs can differ from the server IDs inside
            // naming containers. With these IDs, client script can find the canvas and the two
            // hidden fields that the signature getters later read.
            Page.ClientScript.RegisterStartupScript(GetType(), "ElementsID", "setElementsId('" + canvas.ClientID + "', '" + input.ClientID + "', '" + hasSignature.ClientID + "');", true);
        }
    }
}
