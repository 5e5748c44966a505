/*
 * Builds an ASP.NET page at run time from a form description in XML and sends the user's answers
 * back as XML. OnInit works out the device identity, picks the display culture and fetches the
 * form and its hidden key through a WcfProxy, then hands the XML to LoadForm. LoadForm streams
 * through the XML, splits it into page panels at each page break and passes every element kind to
 * a Handle method, which uses GetProperties to parse settings and ApplyProperties to turn them
 * into CSS. The fields currentOffsetX/Y hold the top of the page being built, and top-level
 * positions are shifted by them. SubmitClick validates, walks the built tree with ParseAnswers and
 * sends the result with SendAnswer, while LocaleChanged reformats the date labels and validators.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace PxForms
{
    /// <summary>
    /// Handles webform requests, building the page from the form XML
    /// </summary>
    public partial class FormView : System.Web.UI.Page
    {
        // Main container of all the Controls
        private Panel rootPanel = new Panel();

        /// <summary>
        /// Top-left corner, in form coordinates, of the page panel being built; ApplyProperties
        /// subtracts it from top-level positions so each page starts at 0. Y moves forward at every
        /// page break, while X is only ever reset to 0.
        /// </summary>
        int currentOffsetX = 0, currentOffsetY = 0;
        /// <summary>
        /// imgCount numbers images for the "img"+n session keys and PictureViewer links; pageCount
        /// numbers the "Page"+n panels. Both start at zero with each new page instance, so every
        /// request rebuilds the same names.
        /// </summary>
        public int imgCount = 0, pageCount = 0;

        /// <summary>
        /// Set by HandleSignatureControl while the form loads and read by SubmitClick; it stays
        /// null when the form has no signature element, and if there are several, the last one
        /// built wins.
        /// </summary>
        public Controls.SigPad sigPad;

        public static int test = 0; 

        // WCF proxy
        private WcfProxy _wcfProxy;
        /// <summary>
        /// Filled in OnInit from the session or by registering the device, then used to create the
        /// proxy for the rest of the request.
        /// </summary>
        private string _deviceMAC = "";
        private string _deviceName;

        private int index = 0;

        /// <summary>
        /// Is called before the page is rendered
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            // The startup script pushes the browser forward whenever the page is reached through
            // history, so Back lands on this page again; onpageshow repeats this when the page
            // comes back from the back-forward cache with persisted set.
            string script = "<script language=\"javascript\">\n" +
                            "function noBack(){window.history.forward(1)}\n" +
                            "noBack();\n" +
                            "window.onload=noBack;\n" +
                            "window.onpageshow=function(evt){if(evt.persisted)noBack()};\n" +
                            "window.onunload=function(){void(0)};\n" +
                            "\n</script>";
            // The type and key pair identifies the script, so registering it more than once in a
            // request still renders it once.
            ClientScript.RegisterStartupScript(Page.GetType(), "clientScript", script);
            base.OnPreRender(e);
        }

        /// <summary>
        /// Renders without indenting, so a multi-line text box posts back its text as typed
        /// </summary>
        protected override HtmlTextWriter CreateHtmlTextWriter(TextWriter tw)
        {
            return new HtmlTextWriter(tw, string.Empty);
        }

        /// <summary>
        /// Handles webform Loading event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // proactively set the last-modified HTTP response header prior to executing the page
            // every single thing you can find to dictate caching
            Response.Expires = -1;
            // The absolute expiry a day in the past, together with Expires = -1, makes proxies and
            // browsers treat the response as already stale.
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Cache.SetNoStore();
            // NoCache would normally keep the response out of the browser history; this setting
            // keeps it there anyway.
            Response.Cache.SetAllowResponseInBrowserHistory(true);
            Response.Cache.SetExpires(DateTime.Now);
            Response.Cache.SetValidUntilExpires(true);
            // max-age of one second plus must-revalidate for all caches means any cached copy has
            // to be checked with the server almost at once.
            Response.Cache.SetMaxAge(new TimeSpan(0,0,1));
            Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
        }

        /// <summary>
        /// Runs on every request before view state and posted data are loaded, so the dynamic
        /// controls LoadForm creates here exist in time to get their posted values. The order is
        /// device identity, culture, form fetch, overwrite check, building the form, clearing the
        /// flag, then base.OnInit.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // When the session holds no device name, it is derived from the client address by
            // GetDeviceName.
            _deviceName = (string)Session["deviceName"];
            if (_deviceName == null || _deviceName.Trim() == "")
            {
                _deviceName = GetDeviceName();
            }

            // A device with no MAC in the session is first registered by name through a proxy with
            // no MAC; that proxy is then replaced by one bound to the returned MAC.
            _deviceMAC = (string)Session["deviceMAC"];
            if (_deviceMAC == null || _deviceMAC.Trim() == "")
            {
                _wcfProxy = new WcfProxy();
                _deviceMAC = _wcfProxy.RegisterDevice(_deviceName);
                _wcfProxy.WriteLog("OnInit: _deviceName " + _deviceName + " _deviceMAC " + _deviceMAC);
            }
            // Every later proxy call in this request, including the form fetch and the submit,
            // goes through this MAC-bound instance.
            _wcfProxy = new WcfProxy(_deviceMAC);
            _wcfProxy.WriteLog("OnInit: _deviceName " + _deviceName + " _deviceMAC " + _deviceMAC);

            // Determines the display language, depending on the browser
            if (!IsPostBack)
            {
                // Same object as the page's Request property, reached through the current HTTP
                // context.
                HttpRequest req = System.Web.HttpContext.Current.Request;
                // The first browser language that starts with "fr" or "en" wins. If none matches (or
                // the browser sends none), Resource.Culture keeps its current value, and while it has
                // none the thread keeps its own culture.
                foreach (string lang in req.UserLanguages ?? new string[0])
                {
                    if ((lang != null) && lang.StartsWith("fr"))
                    {
                        // Locale index 1 is paired with French and index 0 with English, which
                        // keeps the drop-down in step with the culture picked from the browser.
                        Resource.Culture = new CultureInfo("fr-CA");
                        Locale.SelectedIndex = 1;
                        break;
                    }
                    else if ((lang != null) && lang.StartsWith("en"))
                    {
                        Resource.Culture = new CultureInfo("en-CA");
                        Locale.SelectedIndex = 0;
                        break;
                    }
                }

                // Only runs on the first request; on a postback the thread culture is not set
                // here, and LocaleChanged sets it when the user changes the language.
                Thread.CurrentThread.CurrentCulture = Resource.Culture ?? Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentUICulture = Resource.Culture ?? Thread.CurrentThread.CurrentUICulture;
            }

            string formsXML = "";
            try
            {
                string hiddenString = "";
                // GetSurveyForm returns the form XML and fills hiddenString through ref with the
                // key that identifies this form session.
                formsXML = _wcfProxy.GetSurveyForm(ref hiddenString);
                // The key goes into the hidden field so it travels with the page and comes back on
                // each postback.
                hiddenKey.Value = hiddenString;
                _wcfProxy.WriteLog("OnInit: hiddenKey.Value " + hiddenKey.Value);
            }
            catch (Exception ex)
            {
                // On failure formsXML stays "", so the check below takes the "No forms to display"
                // branch and redirects.
                Alert.Show(ex.Message);
            }

            if (formsXML.Trim() != "")
            {
                string hidden = "";
                if (!IsPostBack)
                {
                    hidden = hiddenKey.Value;   // this is the new sessionId value that was set with GetSurveyForm()
                }
                else
                {
                    // Posted values are not yet loaded into hiddenKey during OnInit, so the key is
                    // read straight from Request.Form. Its posted name carries the
                    // naming-container prefix, which is why the match is on the ending
                    // "hiddenKey".
                    foreach (string key in Request.Form.Keys)
                    {
                        if (key.EndsWith("hiddenKey"))
                        {
                            hidden = Request[key];
                            break;
                        }
                    }
                }

                _wcfProxy.WriteLog("OnInit: hidden " + hidden);
                // Asks the server whether the form tied to this key has been replaced since the
                // page was served.
                bool isOverwritten = _wcfProxy.IsFormOverwritten(hidden);
                      
                // The overwritten flag only matters on a postback; on a first load the new form is
                // always built and the flag is cleared below.
                if (IsPostBack && isOverwritten)
                {
                    Alert.Show("The current form has been deleted from the server. All data will be lost!");
                    // Response.Redirect(url) ends the request, so neither LoadForm nor the rest of
                    // OnInit runs after it.
                    Response.Redirect("default.aspx");
                }
                else
                {
                    LoadForm(formsXML);
                }

            }
            else
            {
                Alert.Show("No forms to display.");
                Response.Redirect("default.aspx");
            }

            if (!IsPostBack)
            {
                // Clearing the flag only on the first load, after the check above, means a later
                // postback sees only overwrites that happened after this page was served.
                _wcfProxy.ResetOverwrittenFlag();
            }

            // Called after the dynamic controls are in place, so the base Init sees the finished
            // tree.
            base.OnInit(e);
           
        }

        /// <summary>
        /// Returns the client's address string, or "" when none resolves. Dns.GetHostAddresses
        /// returns an IP literal as itself without a DNS query, so an IPv4 client simply gets its
        /// own address back.
        /// </summary>
        public string GetDeviceName()
        {
            // A proxy with no MAC, used here only to write the log.
            WcfProxy proxy = new WcfProxy();
            proxy.WriteLog("GetDeviceName " + Request.ServerVariables["remote_addr"]);
            string ip = "";

            //This is for IPV4
            IPAddress[] addr = Dns.GetHostAddresses(Request.ServerVariables["remote_addr"]);
            foreach (IPAddress address in addr)
            {
                proxy.WriteLog("GetDeviceName address: " + address.ToString());
                // The loop does not break, so if several IPv4 addresses come back the last one is
                // kept.
                if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    ip = address.ToString();
                }
            }

            if (ip == "")
            {
                //This is for IPV6
                addr = Dns.GetHostAddresses(Request.ServerVariables["remote_addr"]);
                foreach (IPAddress address in addr)
                {
                    if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                    {
                        ip = address.ToString();
                    }
                }
            }

            proxy.WriteLog("GetDeviceName ip: " + ip);
            return ip;
        }

        /// <summary>
        /// Loads the form into the controls
        /// </summary>
        /// <param name="formXmlString"></param>
        public void LoadForm(string formXmlString)
        {
            // need extra code here to convert string to stream in order to avoid
            // getting an exception when reading encoding types other than UTF-16
            // (the actual encoding type is specified in the xml file);
            byte[] byteArray = Encoding.UTF8.GetBytes(formXmlString);
            // The UTF-8 bytes are read by XmlTextReader, which detects the encoding from the bytes
            // and the XML declaration instead of taking it from the string.
            MemoryStream formStream = new MemoryStream(byteArray);

            using (XmlTextReader reader = new XmlTextReader(formStream))
            {
                // With no resolver, the reader does not fetch external DTDs or entities named in
                // the form XML.
                reader.XmlResolver = null;
                // Tracks the first page's height; it stays 0 when the form has no page break.
                bool rootPanelFound = false;
                int maxHeight = 0;

                // find rootPanel
                while (reader.Read() && !rootPanelFound)
                {
                    XmlNodeType nType = reader.NodeType;
                    // Matching uses Contains, so any element whose local name includes PXRootPanel
                    // counts as the root.
                    if (nType == XmlNodeType.Element && reader.LocalName.Contains("PXRootPanel"))
                    {
                        int id = 0;
                        // A missing or non-numeric ID becomes 0; SubmitClick later writes this id
                        // attribute back as the Form ID.
                        int.TryParse(reader["ID"], out id);
                        rootPanel.Attributes.Add("id", id.ToString());
                        rootPanel.Attributes.Add("class", "RootPanel");
                        rootPanelFound = true;
                        rootPanel.Controls.Clear();
                        // Runs while both offsets are still 0, so the root sits at its XML
                        // position. It also sets the root's Height style, which the last page's
                        // height calculation below parses.
                        GetProperties(reader, rootPanel, true);
                    }
                }
                // add rootPanel to the c_placeholder
                c_placeholder.Controls.Add(rootPanel);

                // the first page control
                Panel currentPage = new Panel();
                // The first page panel is "Page0" and the only one rendered with display:block;
                // pages added at later breaks start hidden.
                currentPage.Attributes.Add("id", "Page" + pageCount);
                currentPage.Style["display"] = "block";
                currentPage.BorderStyle = BorderStyle.Solid;
                // Copies the colour GetProperties just gave the root; when the root colour was
                // transparent, BackColor is still empty and the page inherits nothing.
                currentPage.BackColor = rootPanel.BackColor;
                rootPanel.Controls.Add(currentPage);

                // process the rest of the file
                while (reader.Read())
                {
                    XmlNodeType nType = reader.NodeType;
                    if (nType == XmlNodeType.Element)
                    {
                        // Each handler gets a reader limited to the matched element's subtree. The
                        // branches test Contains in order, so for a name holding more than one
                        // token, the first branch listed wins.
                        if (reader.LocalName.Contains("PXSignatureControl"))
                        {
                            HandleSignatureControl(reader.ReadSubtree(), currentPage);
                        }
                        else if (reader.LocalName.Contains("PXQuestionPanel"))
                        {
                            HandleQuestionPanel(reader.ReadSubtree(), currentPage);
                        }
                        else if (reader.LocalName.Contains("PXTitlePanel") || reader.LocalName.Contains("PXLabel"))
                        {
                            HandleTextPanel(reader.ReadSubtree(), currentPage);
                        }
                        else if (reader.LocalName.Contains("PXPicturePanel"))
                        {
                            HandlePicturePanel(reader.ReadSubtree(), currentPage);
                        }
                        else if (reader.LocalName.Contains("PXDateDisplayPanel"))
                        {
                            HandleDateDisplayPanel(reader.ReadSubtree(), currentPage);
                        }
                        else if (reader.LocalName.Contains("PXPageBreak"))
                        {
                            // The count goes up first, so the page created at this break is
                            // numbered from the new value.
                            pageCount++;
                            XmlReader subtree = reader.ReadSubtree();

                            // holder variables
                            int pageBreakOffsetX = currentOffsetX, pageBreakOffsetY = currentOffsetY;
                            int width = 0, height = 0;

                            // read the page break data
                            while (subtree.Read())
                            {
                                if (subtree.NodeType == XmlNodeType.Element)
                                {
                                    if (subtree.LocalName == "Location")
                                    {
                                        XmlReader locationReader = subtree.ReadSubtree();
                                        while (locationReader.Read())
                                        {
                                            if (locationReader.NodeType == XmlNodeType.Element)
                                            {
                                                if (locationReader.LocalName == "X")
                                                {
                                                    // Read moves from the X element onto its text node,
                                                    // whose Value holds the number; TryParse sets 0 if
                                                    // it is not an integer.
                                                    locationReader.Read();
                                                    int.TryParse(locationReader.Value, out pageBreakOffsetX);
                                                }
                                                else if (locationReader.LocalName == "Y")
                                                {
                                                    locationReader.Read();
                                                    int.TryParse(locationReader.Value, out pageBreakOffsetY);
                                                }
                                            }
                                        }
                                    }
                                    else if (subtree.LocalName == "Size")
                                    {
                                        XmlReader sizeReader = subtree.ReadSubtree();
                                        while (sizeReader.Read())
                                        {
                                            if (sizeReader.NodeType == XmlNodeType.Element)
                                            {
                                                if (sizeReader.LocalName == "Width")
                                                {
                                                    sizeReader.Read();
                                                    int.TryParse(sizeReader.Value, out width);
                                                }
                                                else if(sizeReader.LocalName == "Height")
                                                {
                                                    sizeReader.Read();
                                                    int.TryParse(sizeReader.Value, out height);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // finalize the current page
                            currentPage.Style["Height"] = (pageBreakOffsetY - currentOffsetY).ToString() + "px"; 
                            currentPage.Height = pageBreakOffsetY - currentOffsetY;

                            if (pageCount == 1)
                            {
                                // Only the first page's height is kept; it later becomes the
                                // root's height.
                                maxHeight = pageBreakOffsetY - currentOffsetY;
                            }

                            // create the new page
                            currentOffsetX = 0;
                            // The next page starts below the break element. With the break at Y =
                            // 1000 and height 20, the offset becomes 1020, so a panel at Y = 1100
                            // is placed 80px from the top of page two.
                            currentOffsetY = pageBreakOffsetY + height;
                            currentPage = new Panel();
                            currentPage.BackColor = rootPanel.BackColor;
                            currentPage.Attributes.Add("id", "Page" + pageCount);
                            currentPage.Style["display"] = "none";
                            rootPanel.Controls.Add(currentPage);
                        }
                    }
                }
                // The last page takes whatever is left of the root's XML height: a root of 3000
                // with offset 1020 gives 1980px. The root's Height style comes from GetProperties
                // on the PXRootPanel, and int.Parse throws when no such element set it.
                currentPage.Style["Height"] = (int.Parse(rootPanel.Style["Height"].Replace("px", "")) - currentOffsetY).ToString() + "px";

                // With at least one page break, the root shrinks to the first page's height,
                // because only one page shows at a time. Without a break, the root keeps its XML
                // height, which the line above has already used.
                if (maxHeight != 0)
                {
                    rootPanel.Style["Height"] = maxHeight + "px";
                }
            }
        }
       
        /// <summary>
        /// Handles the signature control nodes
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <param name="currentPage"></param>
        private void HandleSignatureControl(XmlReader xmlReader, Panel currentPage)
        {
            // The first Read positions the reader on the element itself so its ID attribute can be
            // read.
            xmlReader.Read();

            PXSigPadProperties prop = new PXSigPadProperties();

            // The server ID is fixed, while the XML ID goes into the id attribute that
            // ParseAnswers writes out for the signature answer.
            sigPad = (Controls.SigPad)LoadControl("SigPad.ascx");
            sigPad.ID = "sigPad";
            sigPad.Attributes.Add("id", xmlReader["ID"]);
            sigPad.Attributes.Add("runat", "server");
            sigPad.EnableViewState = true;
            sigPad.Visible = true;

            GetProperties(xmlReader, prop);
            // The SigPad overload is chosen by the argument types, so the signature control gets
            // its Point/Size properties rather than CSS styling.
            ApplyProperties(sigPad, prop, true);

            currentPage.Controls.Add(sigPad);
        }

        /// <summary>
        /// Handles plain text nodes
        /// </summary>
        /// <param name="subtree"></param>
        /// <param name="Container"></param>
        public void HandleTextPanel(XmlReader subtree, Panel Container)
        {
            // Each GetProperties call moves forward to the next Properties element. The outer
            // panel takes the first one and the inner text container the following one, or
            // PXPanelProperties' starting values when there is none.
            subtree.Read();
            
            // variables
            Panel newContainer = new Panel();                                               
            Panel textContainer = new Panel();  
            newContainer.Attributes.Add("id", "PlainText" + subtree["ID"]);                 
            GetProperties(subtree, newContainer, true);
            textContainer.Attributes.Add("id", "Text" + subtree["ID"]);
            // isTopLevelPanel is false, so the text container is placed relative to its outer
            // panel without the page offset.
            GetProperties(subtree, textContainer, false);
            newContainer.Controls.Add(textContainer);
            
            Container.Controls.Add(newContainer);
        }

        /// <summary>
        /// Shows the current date in Resource.date_custom_format and the short time in the thread
        /// culture; the "Date" class lets ApplyDateFormatRecursive find and refresh the label after
        /// a language change.
        /// </summary>
        public void HandleDateDisplayPanel(XmlReader subtree, Panel Container)
        {
            subtree.Read();

            // variables
            Panel newContainer = new Panel();
            Label textLabel = new Label();
            newContainer.Attributes.Add("id", "Date" + subtree["ID"]);
            GetProperties(subtree, newContainer, true);
            textLabel.Text = DateTime.Now.ToString(Resource.date_custom_format, CultureInfo.InvariantCulture) + " " + DateTime.Now.ToShortTimeString();
            textLabel.Attributes.Add("class", "Date");
            Container.Controls.Add(newContainer);
            newContainer.Controls.Add(textLabel);

            // Override static properties
            textLabel.Style["position"] = "absolute";
            textLabel.Style["left"] = "10px";
            textLabel.Style["top"] = "10px";
        }

        /// <summary>
        /// Handles question panel tags
        /// </summary>
        /// <param name="subtree"></param>
        /// <param name="Container"></param>
        public void HandleQuestionPanel(XmlReader subtree, Panel Container)
        {
            // Splits the panel between question and answer by m_ratio, a percentage of the height
            // (Horizontal) or width (Vertical), minus 12px each. For example, with a horizontal
            // panel of height 200 and ratio 50, 0.5 * 200 + 0.5 = 100.5, which Convert.ToInt32
            // rounds to even, giving 100; minus 12 gives 88 for both parts.
            subtree.Read();

            // variables
            Panel pContainer = new Panel();                                                 // Panel container of both question and answer panels
            Panel questionPanel = new Panel();                                              // Panel container of every question controls
            Panel answerPanel = new Panel();                                                // Panel container of every answer controls
            pContainer.Attributes.Add("id", "Container" + subtree["ID"]);        
            questionPanel.Attributes.Add("id", "QuestionPanel" + subtree["ID"]);   
            answerPanel.Attributes.Add("id", "AnswerPanel" + subtree["ID"]);

            PXPanelProperties prop = new PXPanelProperties();
            GetProperties(subtree, prop);
            ApplyProperties(pContainer, prop,true);
            int questionWidth=0, questionHeight=0, answerWidth=0, answerHeight=0;

            if (prop.m_splitterOrientation == Orientation.Horizontal)
            {
                questionWidth = prop.m_width - 12;
                // Adding 0.5 before Convert.ToInt32 rounds the share to the nearest pixel, with
                // exact halves going to the even neighbour.
                questionHeight = Convert.ToInt32((prop.m_ratio / 100.0f) * prop.m_height + 0.5) - 12;
                answerWidth = prop.m_width - 12;
                answerHeight = Convert.ToInt32(((100.0f - prop.m_ratio) / 100.0f) * prop.m_height + 0.5) - 12;
            }
            else
            {
                questionWidth = Convert.ToInt32((prop.m_ratio / 100.0f) * prop.m_width + 0.5) - 12;
                questionHeight = prop.m_height - 12;
                answerWidth = Convert.ToInt32(((100.0f - prop.m_ratio) / 100.0f) * prop.m_width + 0.5) - 12;
                answerHeight = prop.m_height - 12;
            }

            // pContainer is attached first and answerPanel added to it before GetControls runs,
            // because radio buttons take their group name from answerPanel.Parent.ClientID.
            Container.Controls.Add(pContainer);
            pContainer.Controls.Add(answerPanel);
            GetControls(subtree, answerPanel);                                                  // answer panel goes first, we need to determine its size
            answerPanel.Style["position"] = "absolute";
            if (prop.m_splitterOrientation == Orientation.Horizontal)
            {
                answerPanel.Style["left"] = "6px";
                // The answer area starts 18px below the question height; in the 88px example above
                // its top is at 106px.
                answerPanel.Style["top"] = (questionHeight + 18).ToString() + "px";
            }
            else
            {
                answerPanel.Style["left"] = (questionWidth + 18).ToString() + "px";
                answerPanel.Style["top"] = "6px";
            }

            answerPanel.Style["Width"] = answerWidth.ToString() + "px";
            answerPanel.Style["Height"] = answerHeight.ToString() + "px";

            // GetControls has already moved the reader past the Controls section, so this reads
            // the next Properties element after it, and the question's properties must follow the
            // answers in the XML.
            GetProperties(subtree, questionPanel, false);                                       // question panel will have a predetermined size due to its containers
            questionPanel.Style["position"] = "absolute";
            questionPanel.Style["left"] = "6px";
            questionPanel.Style["top"] = "8px";
            pContainer.Controls.Add(questionPanel);
        }

        /// <summary>
        /// The panel's own properties come first, then the controls under its Controls element; a
        /// PXPictureControl among them becomes a Panel holding the image.
        /// </summary>
        public void HandlePicturePanel(XmlReader subtree, Panel Container)
        {
            subtree.Read();

            // variables
            Panel newContainer = new Panel();
            newContainer.Attributes.Add("id", "Picture" + subtree["ID"]);
            GetProperties(subtree, newContainer, true);
            GetControls(subtree, newContainer);
            Container.Controls.Add(newContainer);
        }

        /// <summary>
        /// Retrieves the controls located in the Answers section
        /// </summary>
        /// <param name="subtree"></param>
        /// <param name="container"></param>
        private void GetControls(XmlReader subtree, Panel container)
        {
            // Moves forward to the next Controls element and works only inside it; each known
            // element name there becomes one web control added to container.
            subtree.ReadToFollowing("Controls");
            XmlReader controlReader = subtree.ReadSubtree();

            while (controlReader.Read())
            {
                XmlNodeType nType = controlReader.NodeType;
                if (nType == XmlNodeType.Element)
                {
                    WebControl control = null;

                    // creates the corresponding control (PXRadioButton, PXCheckBox, PXTextBox, PXDateControl and PXPictureControl) 
                    if (controlReader.LocalName.Contains("PXRadioButton"))
                    {
                        control = new RadioButton();
                        RadioButton radioButton = control as RadioButton;
                        // Every radio button in one answer panel shares the question container's
                        // client ID as its group, which makes them mutually exclusive within a
                        // question but not across questions.
                        radioButton.GroupName = container.Parent.ClientID;
                        // Under Mono a radio button inside the master's content gets its posted
                        // value back only when it has a server ID of its own.
                        radioButton.ID = "Radio" + controlReader["ID"];
                    }
                    else if (controlReader.LocalName.Contains("PXCheckBox"))
                    {
                        control = new CheckBox();
                    }
                    else if (controlReader.LocalName.Contains("PXTextBox"))
                    {
                        control = new TextBox();
                        TextBox textBox = control as TextBox;
                        // The multi-line mode is why the page writes HTML without indentation, so
                        // posted text is not padded.
                        textBox.TextMode = TextBoxMode.MultiLine;
                        textBox.Style["resize"] = "none";
                    }
                    else if (controlReader.LocalName.Contains("PXDateControl"))
                    {
                        // A date field is a single-line TextBox marked with the "Calendar" class,
                        // which the date conversion, validation and ParseAnswers all test for.
                        control = new TextBox();
                        control.Attributes.Add("class", "Calendar");
                    }
                    else if (controlReader.LocalName.Contains("PXPictureControl"))
                    {
                        control = new Panel();
                    }

                    if (control != null)
                    {
                        if (control is TextBox)
                        {
                            // Text boxes get a server ID built from the answer panel's id, so
                            // posted text binds on postback and a validator can name it in
                            // ControlToValidate; other controls keep only the XML ID as their id
                            // attribute.
                            control.ID = container.Attributes["id"] + "TextArea";
                        }
                        else
                        {
                            control.Attributes.Add("id", controlReader["ID"]);
                        }
                        
                        // Properties are applied before the date handling so that, on the first
                        // load, the Text from the XML is in place to be converted.
                        GetProperties(controlReader, control, false);


                        if (control is TextBox)
                        {
                            TextBox textBox = control as TextBox;
                            DateTime validDate;

                            if (textBox.Attributes["class"] != null && textBox.Attributes["class"].CompareTo("Calendar") == 0)
                            {
                                // Convert invalid dates to empty strings
                                if (!IsPostBack)
                                {
                                    // The XML carries dates as MM/dd/yyyy; a valid one is shown in
                                    // the culture's display format, and anything else, including
                                    // empty text, becomes "".
                                    if (!DateTime.TryParseExact(textBox.Text, "MM/dd/yyyy",
                                   CultureInfo.InvariantCulture, DateTimeStyles.None, out validDate))
                                    {
                                        textBox.Text = "";
                                    }
                                    else
                                    {
                                        textBox.Text = validDate.ToString(Resource.date_custom_format, CultureInfo.InvariantCulture);
                                    }
                                }
                                

                                // Add Date validation
                                RegularExpressionValidator dateValidator = new RegularExpressionValidator();
                                dateValidator.ControlToValidate = control.ID;
                                dateValidator.ValidationExpression = Resource.date_validator_format;
                                dateValidator.ErrorMessage = "Format (" + Resource.date_custom_format.ToUpper() + ")";
                                // SubmitClick validates this group and ApplyDateFormatRecursive
                                // updates validators found by it, so the three names must match.
                                dateValidator.ValidationGroup = "DateValidator";
                                dateValidator.ForeColor = Color.Red;
                                dateValidator.Style["Position"] = "absolute";
                                dateValidator.Style["Top"] = "-12px";
                                dateValidator.Style["Z-index"] = "999";

                                container.Controls.Add(dateValidator);
                            }
                        }
                        container.Controls.Add(control);
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves the properties of each panel (backcolor, forecolor, (X, Y, width, height), Text, ...)
        /// </summary>
        /// <param name="subtree"></param>
        /// <param name="properties"></param>
        private void GetProperties(XmlReader subtree, PXPanelProperties properties)
        {
            // Fills properties from the next Properties element after the reader's position;
            // unknown elements are ignored and fields with no element keep their starting values.
            subtree.ReadToFollowing("Properties");
            XmlReader propReader = subtree.ReadSubtree();
            while (propReader.Read())
            {
                XmlNodeType nType = propReader.NodeType;
                if (nType == XmlNodeType.Element)
                {
                    if (propReader.LocalName == "BackColor")
                    {
                        ReadColor(propReader.ReadSubtree(), out properties.m_backA, out properties.m_backR, out properties.m_backG, out properties.m_backB);
                    }
                    else if (propReader.LocalName == "ForeColor")
                    {
                        ReadColor(propReader.ReadSubtree(), out properties.m_foreA, out properties.m_foreR, out properties.m_foreG, out properties.m_foreB);
                    }
                    else if (propReader.LocalName == "Text")
                    {
                        propReader.Read();
                        // The text is trimmed here, so leading and trailing whitespace from the
                        // XML never reaches the controls.
                        properties.m_text = propReader.Value.Trim();
                    }
                    else if (propReader.LocalName == "Checked")
                    {
                        propReader.Read();
                        // Boolean.TryParse sets false when the value is not "true" or "false",
                        // ignoring case.
                        Boolean.TryParse(propReader.Value, out properties.m_checked);
                    }
                    else if (propReader.LocalName == "Location")
                    {
                        ReadLocation(propReader.ReadSubtree(), out properties.m_X, out properties.m_Y);
                    }
                    else if (propReader.LocalName == "Size")
                    {
                        ReadSize(propReader.ReadSubtree(), out properties.m_width, out properties.m_height);
                    }
                    else if (propReader.LocalName == "Orientation")
                    {
                        propReader.Read();
                        // Values other than Horizontal and Vertical leave the orientation as it
                        // was.
                        if (propReader.Value == "Horizontal")
                        {
                            properties.m_splitterOrientation = Orientation.Horizontal;
                        }
                        else if (propReader.Value == "Vertical")
                        {
                            properties.m_splitterOrientation = Orientation.Vertical;
                        }
                    }
                    else if (propReader.LocalName == "SplitterDistanceRatio")
                    {
                        propReader.Read();
                        // Unlike the TryParse reads, Convert.ToSingle throws FormatException on a
                        // non-numeric ratio, which stops the whole form load.
                        properties.m_ratio = Convert.ToSingle(propReader.Value, CultureInfo.InvariantCulture);
                    }
                    else if (propReader.LocalName == "Font")
                    {
                        ReadFont(propReader.ReadSubtree(), out properties.m_fontName, out properties.m_fontSize, out properties.m_fontBold, out properties.m_fontItalic, out properties.m_fontStrikeout, out properties.m_fontUnderline);
                    }
                    else if (propReader.LocalName == "TextAlign")
                    {
                        propReader.Read();
                        properties.m_alignment = propReader.Value;
                    }
                    else if (propReader.LocalName == "Image")
                    {
                        propReader.Read();
                        properties.m_imgstr = propReader.Value;
                    }
                    else if (propReader.LocalName == "TabIndex")
                    {
                        propReader.Read();
                        // TryParse leaves 0 when the value does not fit in a short or is not a
                        // number.
                        Int16.TryParse(propReader.Value, out properties.m_tabIndex);
                    }

                    // extra parsing for signature control 
                    if (properties.GetType() == typeof(PXSigPadProperties))
                    {
                        PXSigPadProperties propAsSigPad = (PXSigPadProperties)properties;
                        if (propReader.LocalName == "SignatureLocation")
                        {
                            ReadLocation(propReader.ReadSubtree(), out propAsSigPad.sigpad_m_X, out propAsSigPad.sigpad_m_Y);
                        }
                        else if (propReader.LocalName == "SignatureSize")
                        {
                            ReadSize(propReader.ReadSubtree(), out propAsSigPad.sigpad_m_width, out propAsSigPad.sigpad_m_height);
                        }
                        else if (propReader.LocalName == "SigBase64")
                        {
                            propReader.Read();
                            propAsSigPad.sigpad_m_imgstr = propReader.Value;
                        }
                        else if (propReader.LocalName == "CustomMessageLocation")
                        {
                            ReadLocation(propReader.ReadSubtree(), out propAsSigPad.custom_text_m_X, out propAsSigPad.custom_text_m_Y);
                        }
                        else if (propReader.LocalName == "CustomMessageSize")
                        {
                            ReadSize(propReader.ReadSubtree(), out propAsSigPad.custom_text_m_width, out propAsSigPad.custom_text_m_height);
                        }
                        else if (propReader.LocalName == "CustomMessageTextAlign")
                        {
                            propReader.Read();
                            propAsSigPad.custom_text_m_alignment = propReader.Value;
                        }
                        else if (propReader.LocalName == "CustomMessageText")
                        {
                            propReader.Read();
                            propAsSigPad.custom_text_m_text = propReader.Value;
                        }
                        else if (propReader.LocalName == "Line")
                        {
                            // The Line element nests its own Origin, End, Color and Thickness, so
                            // it is read through a further subtree.
                            XmlReader lineReader = propReader.ReadSubtree();
                            while (lineReader.Read())
                            {
                                nType = lineReader.NodeType;
                                if (nType == XmlNodeType.Element)
                                {
                                    if (lineReader.LocalName == "Origin")
                                    {
                                        ReadLocation(lineReader.ReadSubtree(), out propAsSigPad.line_origin_X, out propAsSigPad.line_origin_Y);
                                    }
                                    else if (lineReader.LocalName == "End")
                                    {
                                        ReadLocation(lineReader.ReadSubtree(), out propAsSigPad.line_end_X, out propAsSigPad.line_end_Y);
                                    }
                                    else if (lineReader.LocalName == "Color")
                                    {
                                        ReadColor(lineReader.ReadSubtree(), out propAsSigPad.line_color_A, out propAsSigPad.line_color_R, out propAsSigPad.line_color_G, out propAsSigPad.line_color_B);
                                    }
                                    else if (lineReader.LocalName == "Thickness")
                                    {
                                        lineReader.Read();
                                        Int32.TryParse(lineReader.Value, out propAsSigPad.line_thickness);
                                    }
                                }
                            }
                        }
                    }  // end signature control
                }
            }
        }

        /// <summary>
        /// Applies the properties of the properties class to the control
        /// </summary>
        /// <param name="control"></param>
        /// <param name="properties"></param>
        /// <param name="isTopLevelPanel"></param>
        private void ApplyProperties(WebControl control, PXPanelProperties properties, bool isTopLevelPanel)
        {
            // Add the proper text
            if (properties.m_text.Length > 0)
            {
                // Text only applies when non-empty. A checkbox therefore gets its XML Checked
                // state only when it has a label, and on postbacks both checked state and text box
                // content come from the posted form instead.
                if (control is CheckBox)
                {
                    CheckBox box = control as CheckBox;
                    box.Text = properties.m_text;
                    if (!IsPostBack)
                    {
                        box.Checked = properties.m_checked;
                    }
                }
                else if (control is TextBox)
                {
                    TextBox box = control as TextBox;
                    if (!IsPostBack)
                    {
                        box.Text = properties.m_text;
                        box.Text = box.Text.Trim();
                    }
                }
                else if (control is Panel)
                {
                    Label label = new Label();
                    // Only the exact Environment.NewLine sequence is turned into a line break.
                    label.Text = properties.m_text.Replace(Environment.NewLine, "<br>");
                    control.Controls.Add(label);
                }
            }

            control.Style["position"] = "absolute";

            if (isTopLevelPanel)
            {
                // Top-level panels are shifted up by the current page's offset: a panel at Y =
                // 1100 on a page starting at 1020 gets top 80px.
                control.Style["left"] = (properties.m_X - currentOffsetX).ToString() + "px";
                control.Style["top"] = (properties.m_Y - currentOffsetY).ToString() + "px";
            }
            else
            {
                control.Style["left"] = (properties.m_X).ToString() + "px";
                control.Style["top"] = (properties.m_Y).ToString() + "px";
            }

            // 6 px is the offset of the border
            if (control is Panel)
            {
                // Panels keep their full XML size, while other controls lose 6px each way: a 100
                // by 30 control renders 94 by 24.
                control.Style["Width"] = (properties.m_width).ToString() + "px";
                control.Style["Height"] = (properties.m_height).ToString() + "px";
            }
            else
            {
                control.Style["Width"] = (properties.m_width - 6).ToString() + "px";
                control.Style["Height"] = (properties.m_height - 6).ToString() + "px";
            }

            // Background color
            Color backColor = Color.FromArgb(properties.m_backA, properties.m_backR, properties.m_backG, properties.m_backB);
            // Color.Transparent is alpha 0 with white RGB, which is exactly what ReadColor yields
            // when the colour element is missing or gives no alpha. Such a colour leaves BackColor
            // unset so the parent shows through.
            if (backColor.ToArgb() != Color.Transparent.ToArgb())
            {
                control.BackColor = Color.FromArgb(properties.m_backA, properties.m_backR, properties.m_backG, properties.m_backB);
            }
            
            // Fore color
            control.ForeColor = Color.FromArgb(properties.m_foreA, properties.m_foreR, properties.m_foreG, properties.m_foreB);

            // Alignment
            if (properties.m_alignment.Contains("Left"))
            {
                control.Style["Text-align"] = "Left";
            }
            else if (properties.m_alignment.Contains("Center"))
            {
                control.Style["Text-align"] = "Center";
            }
            else if (properties.m_alignment.Contains("Right"))
            {
                control.Style["Text-align"] = "Right";
            }

            // Font
            control.Font.Name = properties.m_fontName;
            // The float size is turned into a FontUnit in points.
            control.Font.Size = new FontUnit(properties.m_fontSize);
            control.Font.Bold = properties.m_fontBold;
            control.Font.Italic = properties.m_fontItalic;
            control.Font.Strikeout = properties.m_fontStrikeout;
            control.Font.Underline = properties.m_fontUnderline;

            // The image is decoded only to measure its aspect ratio; the base64 text itself is
            // what the browser receives.
            if (properties.m_imgstr != null)
            {
                Byte[] bytes = Convert.FromBase64String(properties.m_imgstr);
                Bitmap bitmap = new System.Drawing.Bitmap(new MemoryStream(bytes));

                // Compute aspect ratio of the rectangle containing the picture
                double sourceAspectRatio = bitmap.Size.Width / (double)bitmap.Size.Height;
                bitmap.Dispose();
                double destinationAspectRatio = properties.m_width / (double)properties.m_height;
                // Decides which side of the box the image fills. For example, a 200 by 100 picture
                // (ratio 2) in a 100 by 100 box (ratio 1) gives true: the width is 100, the height
                // 50, and it is centred with left 0 and top 25.
                bool widthGreater = ((sourceAspectRatio / destinationAspectRatio) >= 1);

                System.Web.UI.WebControls.Image image = new System.Web.UI.WebControls.Image();
                // For user agents containing MSIE, the base64 text is stored in the session and
                // the image is served by PictureViewer.aspx through its index; other browsers get
                // a data URI.
                if (Request.ServerVariables["HTTP_USER_AGENT"].Contains("MSIE")) // IE doesnt support HTML5 base64-encoded img
                {
                    Session.Add("img" + imgCount, properties.m_imgstr);
                    image.Attributes["src"] = "PictureViewer.aspx?index=" + imgCount;   // Since an id would work only once per page, we use an index for each image
                }
                else
                {
                    // The data URI always says image/bmp, whatever format the bytes hold.
                    image.Attributes["src"] = "data:image/bmp;base64," + properties.m_imgstr;
                }
                imgCount++;
                image.Width = widthGreater ? properties.m_width : (int)(properties.m_height * sourceAspectRatio);
                image.Height = widthGreater ? (int)(properties.m_width / sourceAspectRatio) : properties.m_height;
                image.Style["position"] = "absolute";
                image.Style["left"] = ((int)((properties.m_width - image.Width.Value) / 2.0)).ToString() + "px";
                image.Style["top"] = ((int)((properties.m_height - image.Height.Value) / 2.0)).ToString() + "px";
                control.Controls.Add(image);
            }

            // Only inner controls get a tab index; page-level panels keep the default order.
            if (!isTopLevelPanel)
            {
                control.TabIndex = properties.m_tabIndex;
            }
        }
        
        // Special function to add signature to control and possibility to scale smaller
        private void ApplyProperties(PxForms.Controls.SigPad sigPad, PXSigPadProperties sigPadProperties, bool isTopLevelPanel)
        {
            // The signature control is always shifted by the page offset, like a top-level panel.
            sigPad.Location = new Point(sigPadProperties.m_X - currentOffsetX, sigPadProperties.m_Y - currentOffsetY);
            sigPad.Size = new Size(sigPadProperties.m_width, sigPadProperties.m_height);

            // Back and fore colors
            Color color = Color.FromArgb(sigPadProperties.m_backA, sigPadProperties.m_backR, sigPadProperties.m_backG, sigPadProperties.m_backB);
            if (color.ToArgb() != Color.Transparent.ToArgb())
            {
                sigPad.BackColor = color;
            }
            // Transparent back or fore colours are skipped here too, but the line colour below is
            // applied without that check.
            color = Color.FromArgb(sigPadProperties.m_foreA, sigPadProperties.m_foreR, sigPadProperties.m_foreG, sigPadProperties.m_foreB);
            if (color.ToArgb() != Color.Transparent.ToArgb())
            {
                sigPad.ForeColor = color;
            }

            // Signature position and size
            sigPad.SignatureLocation = new Point(sigPadProperties.sigpad_m_X, sigPadProperties.sigpad_m_Y);
            sigPad.SignatureSize = new Size(sigPadProperties.sigpad_m_width, sigPadProperties.sigpad_m_height);

            // Message and its position and size
            sigPad.CustomMessageLocation = new Point(sigPadProperties.custom_text_m_X, sigPadProperties.custom_text_m_Y);
            sigPad.CustomMessageSize = new Size(sigPadProperties.custom_text_m_width, sigPadProperties.custom_text_m_height);
            sigPad.CustomMessageText = sigPadProperties.custom_text_m_text;

            // Font
            FontStyle style = FontStyle.Regular;
            if (sigPadProperties.m_fontBold)
            {
                style = style | FontStyle.Bold;
            }
            if (sigPadProperties.m_fontItalic)
            {
                style = style | FontStyle.Italic;
            }
            if (sigPadProperties.m_fontUnderline)
            {
                style = style | FontStyle.Underline;
            }
            if (sigPadProperties.m_fontStrikeout)
            {
                style = style | FontStyle.Strikeout;
            }
            // Builds a System.Drawing font from the name and point size, with the style flags ORed
            // together.
            sigPad.Font = new Font(sigPadProperties.m_fontName, sigPadProperties.m_fontSize, style);

            // Signature image
            sigPad.SigBase64 = sigPadProperties.sigpad_m_imgstr;

            // Line
            sigPad.Line.Color = Color.FromArgb(sigPadProperties.line_color_A, sigPadProperties.line_color_R, sigPadProperties.line_color_G, sigPadProperties.line_color_B);
            sigPad.Line.Thickness = sigPadProperties.line_thickness;
            sigPad.Line.Origin = new Point(sigPadProperties.line_origin_X, sigPadProperties.line_origin_Y);
            sigPad.Line.End = new Point(sigPadProperties.line_end_X, sigPadProperties.line_end_Y);
        }

        // Helper functions to parse some attributes
        private void ReadColor(XmlReader readNode, out int A, out int R, out int G, out int B)
        {
            // Defaults give transparent white when a channel element is missing. TryParse writes 0
            // on failure, though, so an empty or non-numeric channel becomes 0 rather than keeping
            // its default.
            int a = 0, r = 255, g = 255, b = 255;
            while (readNode.Read())
            {
                XmlNodeType nType = readNode.NodeType;
                if (nType == XmlNodeType.Element)
                {
                    if (readNode.LocalName == "A")
                    {
                        readNode.Read();
                        Int32.TryParse(readNode.Value, out a);
                    }
                    else if (readNode.LocalName == "R")
                    {
                        readNode.Read();
                        Int32.TryParse(readNode.Value, out r);
                    }
                    else if (readNode.LocalName == "G")
                    {
                        readNode.Read();
                        Int32.TryParse(readNode.Value, out g);
                    }
                    else if (readNode.LocalName == "B")
                    {
                        readNode.Read();
                        Int32.TryParse(readNode.Value, out b);
                    }
                }
            }
            A = a;
            R = r;
            G = g;
            B = b;
        }

        private void ReadFont(XmlReader readNode, out string fontName, out float fontSize, out bool bold, out bool italic, out bool strikeout, out bool underline)
        {
            // Defaults used when Font lacks Name or Size; Convert.ToSingle throws on a non-numeric
            // size, while bad Bold/Italic/Strikeout/Underline values become false.
            string f = "Microsoft Sans Serif";
            float s = 8.0f;
            bool b = false, i = false, st = false, u = false;
            while (readNode.Read())
            {
                XmlNodeType nType = readNode.NodeType;
                if (nType == XmlNodeType.Element)
                {
                    if (readNode.LocalName == "Name")
                    {
                        readNode.Read();
                        f = readNode.Value;
                    }
                    else if (readNode.LocalName == "Size")
                    {
                        readNode.Read();
                        s = Convert.ToSingle(readNode.Value, CultureInfo.InvariantCulture);
                    }
                    else if (readNode.LocalName == "Bold")
                    {
                        readNode.Read();
                        Boolean.TryParse(readNode.Value, out b);
                    }
                    else if (readNode.LocalName == "Italic")
                    {
                        readNode.Read();
                        Boolean.TryParse(readNode.Value, out i);
                    }
                    else if (readNode.LocalName == "Strikeout")
                    {
                        readNode.Read();
                        Boolean.TryParse(readNode.Value, out st);
                    }
                    else if (readNode.LocalName == "Underline")
                    {
                        readNode.Read();
                        Boolean.TryParse(readNode.Value, out u);
                    }
                }
            }
            fontName = f;
            fontSize = s;
            bold = b;
            italic = i;
            strikeout = st;
            underline = u;
        }

        // Helper functions to parse some attributes
        private void ReadLocation(XmlReader readNode, out int X, out int Y)
        {
            // A missing coordinate stays 0, and a non-numeric one is also set to 0 by TryParse.
            int x = 0, y = 0;
            while (readNode.Read())
            {
                XmlNodeType nType = readNode.NodeType;
                if (nType == XmlNodeType.Element)
                {
                    if (readNode.LocalName == "X")
                    {
                        readNode.Read();
                        Int32.TryParse(readNode.Value, out x);
                    }
                    else if (readNode.LocalName == "Y")
                    {
                        readNode.Read();
                        Int32.TryParse(readNode.Value, out y);
                    }
                }
            }
            X = x;
            Y = y;
        }

        private void ReadSize(XmlReader readNode, out int width, out int height)
        {
            // As with locations, a missing or non-numeric width or height gives 0.
            int w = 0, h = 0;
            while (readNode.Read())
            {
                XmlNodeType nType = readNode.NodeType;
                if (nType == XmlNodeType.Element)
                {
                    if (readNode.LocalName == "Width")
                    {
                        readNode.Read();
                        Int32.TryParse(readNode.Value, out w);
                    }
                    else if (readNode.LocalName == "Height")
                    {
                        readNode.Read();
                        Int32.TryParse(readNode.Value, out h);
                    }
                }
            }
            width = w;
            height = h;
        }

        /// <summary>
        /// Gets the properties from the xml and applies them to the control (shortcut)
        /// </summary>
        /// <param name="subtree"></param>
        /// <param name="control"></param>
        private void GetProperties(XmlReader subtree, WebControl control, bool isTopLevelPanel)
        {
            // Uses a fresh properties object each call, so nothing carries over between controls.
            PXPanelProperties properties = new PXPanelProperties();
            GetProperties(subtree, properties);
            ApplyProperties(control, properties, isTopLevelPanel);
        }

        /// <summary>
        /// Sends the message once Submit button triggers the submit event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void SubmitClick(object sender, EventArgs e)
        {
            // The hidden field holds the posted key by now, which SendAnswer passes with the
            // answers.
            _wcfProxy.WriteLog("SUBMITCLICK " + hiddenKey.Value);

            // signature is required !
            if (sigPad != null && !sigPad.hasValidSignature)
            {
                Alert.Show("signature is required!");
                return;
            }

            // Only the date regex validators are in this group. Validators that are not evaluated
            // count as valid, so Page.IsValid here reflects the date checks.
            Validate("DateValidator");
            // Some answers are left unfilled
            if (!Page.IsValid)
            {
                Alert.Show("Some answers are not valid. Please check the form again.");
                return;
            }

            // Fills the answers (xml) 
            // Uses StringWriter to write in the string
            StringBuilder builder = new StringBuilder();
            // Writing into a StringWriter makes the XML declaration say utf-16, matching the
            // string's encoding.
            StringWriter sw = new StringWriter(builder);
            XmlTextWriter xw = new XmlTextWriter(sw);
            xw.WriteStartDocument();
            xw.WriteWhitespace("\n");
            xw.WriteStartElement("Form");
            // The form ID parsed from the PXRootPanel element, or 0 when it was missing.
            xw.WriteAttributeString("ID", rootPanel.Attributes["id"]);
            // The root's children are the page panels; ParseAnswers recurses into each to find
            // answer panels and signature controls.
            foreach (Control c in rootPanel.Controls)
            {
                Panel p = c as Panel;
                if (p != null)
                {
                    ParseAnswers(p, xw);
                }
            }
            xw.WriteWhitespace("\n");
            xw.WriteEndElement();
            xw.WriteWhitespace("\n");
            xw.WriteEndDocument();

            // Sends the answer string
            bool returnFlag = false;
            try
            {
                // SendAnswer catches its own exceptions and returns false, so this catch only sees
                // errors raised outside the proxy call.
                returnFlag = SendAnswer(builder.ToString());
            }
            catch(Exception ex)
            {
                _wcfProxy.WriteLog(ex.Message);
                Alert.Show(ex.Message);
                Alert.Show(ex.StackTrace);
                returnFlag = false;
            }
            if (returnFlag)
            {
                // Both outcomes clear the session, which drops the device name, MAC and stored
                // images, so the next visit goes through device lookup and registration again.
                Session.Abandon();
                Session.Clear();
                Response.Redirect("default.aspx");
                _wcfProxy.WriteLog("default.aspx " + hiddenKey.Value);
            }else
            {
                Session.Abandon();
                Session.Clear();
                Response.Redirect("ErrorPage.aspx");
            }
        }

        /// <summary>
        /// Parses the answers from every panel controls 
        /// </summary>
        /// <param name="p"></param>
        /// <param name="xmlWriter"></param>
        protected void ParseAnswers(Panel p, XmlWriter xmlWriter)
        {
            // Panels whose id contains "AnswerPanel" give answers directly, while any other panel
            // is searched recursively for answer panels and signature controls.
            if (p.Attributes["id"].Contains("AnswerPanel"))
            {
                foreach (Control c in p.Controls)
                {
                    // RadioButton derives from CheckBox, so radio buttons also take this branch
                    // and are written as 1 or 0 under their XML ID.
                    if (c is CheckBox)
                    {
                        CheckBox ctrl = c as CheckBox;
                        xmlWriter.WriteWhitespace("\n");
                        xmlWriter.WriteStartElement("Answer");
                        xmlWriter.WriteAttributeString("ID", ctrl.Attributes["id"]);
                        xmlWriter.WriteString((Convert.ToInt32(ctrl.Checked)).ToString());
                        xmlWriter.WriteEndElement();
                    }
                    else if (c is TextBox)
                    {
                        TextBox ctrl = c as TextBox;
                        xmlWriter.WriteWhitespace("\n");
                        xmlWriter.WriteStartElement("Answer");
                        // A text box answer is keyed by its question's ID, obtained by stripping
                        // the prefix from the answer panel's id: "AnswerPanel12" gives "12".
                        xmlWriter.WriteAttributeString("ID", p.Attributes["id"].Replace("AnswerPanel", string.Empty));
                        DateTime validDate;
                        if (ctrl.Attributes["class"] != null && ctrl.Attributes["class"].CompareTo("Calendar") == 0)
                        {
                            // Saving the correct date format
                            if (DateTime.TryParseExact(ctrl.Text, Resource.date_custom_format,
                                CultureInfo.InvariantCulture, DateTimeStyles.None, out validDate))
                            {
                                // Dates entered in the current display format are sent as
                                // yyyyMMdd; text that does not parse is sent as an empty answer.
                                xmlWriter.WriteString( validDate.ToString("yyyyMMdd"));
                            }
                            else
                            {
                                xmlWriter.WriteString("");
                            }
                        }
                        else
                        {
                            xmlWriter.WriteString(ctrl.Text);
                        }
                        
                        xmlWriter.WriteEndElement();
                    }
                }
            }
            else
            {
                foreach (Control c in p.Controls)
                {
                    Panel panel = c as Panel;
                    if (panel != null)
                    {
                        ParseAnswers(panel, xmlWriter);
                    }

                    Controls.SigPad sigPad = c as Controls.SigPad;
                    if (sigPad != null)
                    {
                        xmlWriter.WriteWhitespace("\n");
                        xmlWriter.WriteStartElement("Answer");
                        xmlWriter.WriteAttributeString("ID", sigPad.Attributes["id"]);

                        // The signature answer is whatever SignatureImage returns, written as the
                        // element's text.
                        xmlWriter.WriteString(sigPad.SignatureImage);

                        xmlWriter.WriteEndElement();
                    }
                }
            }
        }

        /// <summary>
        /// Sends answers to the server
        /// </summary> 
        /// <param name="s"></param>
        /// <returns></returns>
        protected bool SendAnswer(string s)
        {
            try
            {
                // Returns the server's verdict on the submission, tied to this form session by the
                // hidden key.
                return _wcfProxy.SubmitSurveyAnswers(s, hiddenKey.Value);
            }
            catch(Exception ex)
            {
                Alert.Show(ex.Message);
                Alert.Show(ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Changes the language
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void LocaleChanged(object sender, EventArgs e)
        {
            // Locale's value must be a culture name CultureInfo accepts. This runs as a postback
            // event after OnInit has rebuilt the form in the old culture, so the date labels and
            // validators are refreshed afterwards.
            Resource.Culture = new CultureInfo(Locale.SelectedValue);
            Thread.CurrentThread.CurrentCulture = Resource.Culture;
            Thread.CurrentThread.CurrentUICulture = Resource.Culture;

            // Change all the dates with correct format
            // Validators
            ApplyDateFormatRecursive(rootPanel);
        }


        /// <summary>
        /// Walks panels recursively and refreshes every label with the "Date" class. The validator
        /// loop after it runs once for each panel visited, each time over all of the page's
        /// validators, so every date validator ends with the new pattern and message.
        /// </summary>
        protected void ApplyDateFormatRecursive(Panel p)
        {
            foreach (Control c in p.Controls)
            {
                // Valid panel, check it
                if (c is Panel)
                {
                    ApplyDateFormatRecursive(c as Panel);
                }
                // Label date displayed to user
                else if (c is Label)
                {
                    Label l = c as Label;
                    if (l.Attributes["class"] != null && l.Attributes["class"].CompareTo("Date") == 0)
                    {
                        l.Text = DateTime.Now.ToString(Resource.date_custom_format, CultureInfo.InvariantCulture) + " " + DateTime.Now.ToShortTimeString();
                    }
                }
            }

            // Update the validators
            foreach (IValidator validator in Validators)
            {
                if (validator is RegularExpressionValidator)
                {
                    RegularExpressionValidator regValidator = validator as RegularExpressionValidator;
                    if (regValidator.ValidationGroup == "DateValidator")
                    {
                        regValidator.ValidationExpression = Resource.date_validator_format;
                        regValidator.ErrorMessage = "Format (" + Resource.date_custom_format.ToUpper() + ")";
                        regValidator.ForeColor = Color.Red;
                    }
                }
            }
        }
    }
}
