using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using PxUtils;
using WCFLib;

namespace PxForms
{
    /// <summary>
    /// PXPanelProperties class is used to differentiate the properties of each question that are binded to the panel on the dynamic form.
    /// The panel is then ready to supply the JSON needed to ascertain everything you need to know about it.
    /// </summary>
    public class PXPanelProperties
    {
        public float m_ratio = 0F;
        public int m_backR = 255;
        public int m_backG = 255;
        public int m_backB = 255;
        public int m_backA = 0;
        public int m_foreA = 255;
        public int m_foreR = 0;
        public int m_foreG = 0;
        public int m_foreB = 0;
        public int m_X = 2;
        public int m_Y = 2;
        public int m_width = 156;
        public int m_height = 18;
        public float m_fontSize = 8F;
        public string m_fontName = "Microsoft Sans Serif";
        public string m_alignment = "Left";
        public Orientation m_splitterOrientation = Orientation.Horizontal;
        public bool m_fontBold = false;
        public bool m_fontItalic = false;
        public bool m_fontUnderline = false;
        public bool m_fontStrikeout = false;
        public string m_text = "";
        public string m_imgstr = null;
        public bool m_checked = false;
        public Int16 m_tabIndex = 0;
    }

    /// <summary>
    /// PXSigPadProperties class extends the encapsulation of PXPanelProperties. It holds all 
    /// the custom properties needed to operate in accordance with design data.
    /// </summary>
    public class PXSigPadProperties : PXPanelProperties
    {
        public int line_thickness = 2;
        public int sigpad_m_backR = 255;
        public int sigpad_m_width = 156;
        public int sigpad_m_height = 18;
        public float sigpad_m_fontSize = 8F;
        public string sigpad_m_fontName = "Microsoft Sans Serif";
        public string sigpad_m_alignment = "Left";
        public int sigpad_m_backG = 255;
        public int sigpad_m_backB = 255;
        public int sigpad_m_backA = 0;
        public int sigpad_m_foreA = 255;
        public int sigpad_m_foreR = 0;
        public int sigpad_m_foreG = 0;
        public int sigpad_m_foreB = 0;
        public int sigpad_m_X = 2;
        public int sigpad_m_Y = 2;
        public bool sigpad_m_fontBold = false;
        public bool sigpad_m_fontItalic = false;
        public bool sigpad_m_fontUnderline = false;
        public bool sigpad_m_fontStrikeout = false;
        public string sigpad_m_imgstr = null;
        public int custom_text_m_backR = 255;
        public int custom_text_m_backG = 255;
        public int custom_text_m_backB = 255;
        public int custom_text_m_backA = 0;
        public int custom_text_m_foreA = 255;
        public int custom_text_m_foreR = 0;
        public int custom_text_m_foreG = 0;
        public int custom_text_m_foreB = 0;
        public int custom_text_m_X = 2;
        public int custom_text_m_Y = 2;
        public int custom_text_m_width = 156;
        public int custom_text_m_height = 18;
        public float custom_text_m_fontSize = 8F;
        public string custom_text_m_fontName = "Microsoft Sans Serif";
        public string custom_text_m_alignment = "Left";
        public bool custom_text_m_fontBold = false;
        public bool custom_text_m_fontItalic = false;
        public bool custom_text_m_fontUnderline = false;
        public bool custom_text_m_fontStrikeout = false;
        public string custom_text_m_text = "";
        public int line_origin_X = 0;
        public int line_origin_Y = 0;
        public int line_end_X = 0;
        public int line_end_Y = 0;
        public int line_color_A = 0;
        public int line_color_R = 0;
        public int line_color_G = 0;
        public int line_color_B = 0;
    }

    /// <summary>
    /// Resource class is a localization helper class. In future, this may be used to localize the dates according to culture.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource
    {

        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Resource()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("PxForms.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to yyyy-MM-dd.
        /// </summary>
        internal static string date_custom_format
        {
            get
            {
                return ResourceManager.GetString("date_custom_format", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to yy-mm-dd.
        /// </summary>
        internal static string date_jquery_calendar_format
        {
            get
            {
                return ResourceManager.GetString("date_jquery_calendar_format", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to yyyy-mm-dd.
        /// </summary>
        internal static string date_validator_format
        {
            get
            {
                return ResourceManager.GetString("date_validator_format", resourceCulture);
            }
        }
    }

    /// <summary>
    /// PxForms WCF Proxy
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, UseSynchronizationContext = false)]
    public class WcfProxy
    {
        public string ServiceAddress {
            get { 
                return String.IsNullOrEmpty(_serviceAddress) ? GetSectionValue("surveyDataServiceAddresses","serviceAddress") : _serviceAddress;
            }
        }

        public string ClientAddress {
            get {
                return String.IsNullOrEmpty(_clientAddress) ? GetSectionValue("surveyDataServiceAddresses","clientAddress") : _clientAddress;
            }
        }

        InstanceContext _context;

        /// <summary>
        /// Constructor with no parameters
        /// </summary>
        public WcfProxy() 
        {
            _context = new InstanceContext(this);
            WriteLog("WcfProxy() _context: " + _context.ToString());
        }

        string _deviceName = "";
        string _serviceAddress = "";
        string _clientAddress = "";
        internal string _logFileName = "pxformslog.txt";

        /// <summary>
        /// Constructor with parameter of deviceName. Write to log, set context to this (instance of current object - WcfProxy)
        /// </summary>
        /// <param name="deviceName"></param>
        public WcfProxy(string deviceName)
        {
            _deviceName = deviceName;
            _context = new InstanceContext(this);
            WriteLog("WcfProxy(" + deviceName + ") _context: " + _context.ToString());
        }

        public WcfProxy(string deviceName, string clientAddress, string serviceAddress)
        {
            _deviceName = deviceName;
            _clientAddress = clientAddress;
            _serviceAddress = serviceAddress;
            WriteLog("WcfProxy(" + deviceName + ", " + _clientAddress + ", " + _serviceAddress);
        }

        /// <summary>
        /// Gets the form from the device
        /// </summary>
        /// <returns>string</returns>
        public string GetSurveyForm(ref string key)
        {
            string form = "";
            SSSender _client;
            try
            {
                _client = new WCFLib.SSSender(ServiceAddress, ClientAddress);
            }
            catch (Exception e)
            {
                throw e;
            }
            try
            {
                WriteLog("_client.GetSurveyForm " + _deviceName + " " + key);
                if (_deviceName != "")
                {
                    form = _client.GetSurveyForm(_deviceName, ref key);
                }
            }
            catch (Exception e)
            {
                _client.Dispose();
                throw e;
            }
            _client.Dispose();
            return form;
        }

        /// <summary>
        /// Determines if there is a form found in the device. If not. return false.
        /// </summary>
        /// <returns>Boolean</returns>
        public bool HasSurveyForm()
        {
            bool hasForm = false;
            SSSender _client;
            try
            {
                _client = new WCFLib.SSSender(ServiceAddress, ClientAddress);
            }
            catch (Exception e)
            {
                throw e;
            }
            try
            {
                if (_deviceName != "")
                {
                    WriteLog("_client.HasSurveyForm " + _deviceName);
                    hasForm = _client.HasSurveyForm(_deviceName);
                }
            }
            catch (Exception e)
            {
                _client.Dispose();
                throw e;
            }
            _client.Dispose();
            return hasForm;
        }

        /// <summary>
        /// Submits a json string to the device, starts the form filling process. Returns true if the form submits properly.
        /// </summary>
        /// <param name="answers"></param>
        /// <returns>Boolean</returns>
        public bool SubmitSurveyAnswers(string answers, string key)
        {
            SSSender _clientSend;
            try
            {
                WriteLog("_clientSend = new SSSender (" + ServiceAddress + ", " + ClientAddress + ")");
                _clientSend = new WCFLib.SSSender(ServiceAddress, ClientAddress);
            }
            catch (Exception e)
            {
                WriteLog("Exception : _clientSend = new SSSender " + e.Message);
                throw e;
            }
            bool submitted = false;
            try
            {
                if (_deviceName != "" && answers != "") 
                {
                    WriteLog("_clientSend.SubmitSurveyAnswers " + _deviceName + " " + key);
                    submitted = _clientSend.SubmitSurveyAnswers(_deviceName, answers, key);
                }
            }
            catch (Exception e)
            {
                WriteLog("Exception : _clientSend.SubmitSurveyAnswers " + e.Message);
                _clientSend.Dispose();
                throw e;
            }
            _clientSend.Dispose();
            return submitted;
        }

        /// <summary>
        /// Gets the service/client address from the configuration files. These are stored in form of https://xxx.xxx.xxx.xxx/wcfsurveydataservice.svc
        /// </summary>
        /// <param name="SectionName"></param>
        /// <param name="SettingName"></param>
        /// <returns></returns>
        public string GetSectionValue(string SectionName, string SettingName)
        {
            string value = null;
            object section = ConfigurationManager.GetSection(SectionName);
            if (section is NameValueCollection)
            {
                value = (section as NameValueCollection).Get(SettingName);
                if (value == null)
                {
                    throw new ConfigurationErrorsException("Unable to open setting \"" + SettingName +
                             "\" in section \"" + SectionName +
                             "\" in config file");
                }
            }
            else
            {
                throw new ConfigurationErrorsException("Unable to open section " + section + " in configuration file");
            }
            return value;
        }

        public string RegisterDevice(string deviceName) 
        {
            string mapping = "";
            try
            {
                using (SSSender _client = new WCFLib.SSSender(ServiceAddress, ClientAddress))
                    mapping = _client.RegisterDevice(deviceName);
            }
            catch (Exception e)
            {
                throw e;
            }
            return mapping;
        }

        public bool IsFormOverwritten(string key) 
        {
            bool isOverwritten = false;
            SSSender _client;
            try
            {
                _client = new WCFLib.SSSender(ServiceAddress, ClientAddress);
            }
            catch (Exception e)
            {
                throw e;
            }
            try
            {
                WriteLog("_client.IsFormOverwritten " + _deviceName + " " + key);
                if (_deviceName != "")
                {
                    isOverwritten = _client.IsFormOverwritten(_deviceName, key);
                }
            }
            catch (Exception e)
            {
                _client.Dispose();
                throw e;
            }
            _client.Dispose();
            return isOverwritten;
        }

        public bool ResetOverwrittenFlag() 
        {
            bool resetFlag = false;
            SSSender _client;
            try
            {
                _client = new WCFLib.SSSender(ServiceAddress, ClientAddress);
            }
            catch (Exception e)
            {
                throw e;
            }
            try
            {
                WriteLog("_client.ResetOverwrittenFlag " + _deviceName);
                if (_deviceName != "")
                {
                    resetFlag = _client.ResetOverwrittenFlag(_deviceName);
                }
            }
            catch (Exception e)
            {
                _client.Dispose();
                throw e;
            }
            _client.Dispose();
            return resetFlag;
        }

        public void WriteLog(string message)
        {
            string _devFile = @"c:\lannoto\pxformsdebug.txt";
            if (File.Exists(_devFile))
            {
                TextWriter writer = new StreamWriter(new FileStream(@"C:\LANNOTO\" + _logFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
                writer.WriteLine("WcfProxy :" + DateTime.Now.ToString() + " " + message);
                writer.Close();
            }
        }
    }
}
