/*
 * A client proxy for the ITS SOAP web service, built on SoapHttpClientProtocol. Each of the five
 * operations has a blocking method and a Begin/End pair. The blocking method packs its arguments
 * in order into an object array, Invoke sends them as a document/literal wrapped request to Url,
 * and the reply's first element is cast to ITSReturn. Form1 uses only the blocking methods and
 * reads ErrorCode and Response from the result. Server faults and transport failures surface as
 * exceptions from Invoke rather than as an ITSReturn.
 */
namespace Talmevel.com.talmevel.its {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    using System.ComponentModel;
    
    
    /// <summary>
    /// The binding attribute names the SOAP binding and the XML namespace shared by every operation
    /// below; the cert proxy carries the same values.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ITSWSSoap", Namespace="https://ITSWebService.talmevel.com/")]
    public class ITSWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// Url is the only state the proxy sets itself; everything else keeps the base class
        /// defaults.
        /// </summary>
        public ITSWS() {
            // StartTalmevel in Form1 assigns this same address again after construction, so
            // editing it here alone does not move that caller.
            this.Url = "https://its.talmevel.com/ITS/ITSWS.asmx";
        }
        
        /// <summary>
        /// The SOAP action and namespaces here define the request. Wrapped means both arguments
        /// travel as child elements of one Authenticate element, named after the parameters.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://ITSWebService.talmevel.com/Authenticate", RequestNamespace="https://ITSWebService.talmevel.com/", ResponseNamespace="https://ITSWebService.talmevel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ITSReturn Authenticate(string sUserID, string sPassword) {
            // The string given to Invoke must equal this method's name, because the base class
            // finds the method by that name to read the attribute above.
            object[] results = this.Invoke("Authenticate", new object[] {
                        sUserID,
                        sPassword});
            return ((ITSReturn)(results[0]));
        }
        
        /// <summary>
        /// Starts the same call without blocking; callback runs when it completes, and asyncState
        /// comes back through the IAsyncResult.
        /// </summary>
        public System.IAsyncResult BeginAuthenticate(string sUserID, string sPassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Authenticate", new object[] {
                        sUserID,
                        sPassword}, callback, asyncState);
        }
        
        /// <summary>
        /// Must receive the IAsyncResult from BeginAuthenticate; it waits for completion if needed
        /// and rethrows any failure of the call.
        /// </summary>
        public ITSReturn EndAuthenticate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ITSReturn)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://ITSWebService.talmevel.com/ChangePassword", RequestNamespace="https://ITSWebService.talmevel.com/", ResponseNamespace="https://ITSWebService.talmevel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ITSReturn ChangePassword(string sUserID, string sPassword, string sNewPassword) {
            // Arguments keep their order in the array, which sets the order of their elements in
            // the request.
            object[] results = this.Invoke("ChangePassword", new object[] {
                        sUserID,
                        sPassword,
                        sNewPassword});
            return ((ITSReturn)(results[0]));
        }
        
        public System.IAsyncResult BeginChangePassword(string sUserID, string sPassword, string sNewPassword, System.AsyncCallback callback, object asyncState) {
            // Same pattern as BeginAuthenticate, with the new password as the third argument.
            return this.BeginInvoke("ChangePassword", new object[] {
                        sUserID,
                        sPassword,
                        sNewPassword}, callback, asyncState);
        }
        
        public ITSReturn EndChangePassword(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ITSReturn)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://ITSWebService.talmevel.com/SendRequest", RequestNamespace="https://ITSWebService.talmevel.com/", ResponseNamespace="https://ITSWebService.talmevel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ITSReturn SendRequest(string sUserID, string sPassword, string sMessageType, string sEncodedRequest) {
            // sEncodedRequest carries Base64 text; Form1 decodes Response as Base64 only when
            // ErrorCode is 0.
            object[] results = this.Invoke("SendRequest", new object[] {
                        sUserID,
                        sPassword,
                        sMessageType,
                        sEncodedRequest});
            return ((ITSReturn)(results[0]));
        }
        
        public System.IAsyncResult BeginSendRequest(string sUserID, string sPassword, string sMessageType, string sEncodedRequest, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SendRequest", new object[] {
                        sUserID,
                        sPassword,
                        sMessageType,
                        sEncodedRequest}, callback, asyncState);
        }
        
        /// <summary>
        /// Pairs only with an IAsyncResult from BeginSendRequest.
        /// </summary>
        public ITSReturn EndSendRequest(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ITSReturn)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://ITSWebService.talmevel.com/PutFile", RequestNamespace="https://ITSWebService.talmevel.com/", ResponseNamespace="https://ITSWebService.talmevel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ITSReturn PutFile(string sUserID, string sPassword, string sMessageType, string sEncodedPutFile) {
            // Form1 sends a zip archive, Base64-encoded, in sEncodedPutFile and reads Response as
            // text.
            object[] results = this.Invoke("PutFile", new object[] {
                        sUserID,
                        sPassword,
                        sMessageType,
                        sEncodedPutFile});
            return ((ITSReturn)(results[0]));
        }
        
        public System.IAsyncResult BeginPutFile(string sUserID, string sPassword, string sMessageType, string sEncodedPutFile, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("PutFile", new object[] {
                        sUserID,
                        sPassword,
                        sMessageType,
                        sEncodedPutFile}, callback, asyncState);
        }
        
        public ITSReturn EndPutFile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ITSReturn)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://ITSWebService.talmevel.com/GetFile", RequestNamespace="https://ITSWebService.talmevel.com/", ResponseNamespace="https://ITSWebService.talmevel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ITSReturn GetFile(string sUserID, string sPassword, string sMessageType) {
            // Form1 treats Response with ErrorCode 0 as a Base64 zip archive and otherwise as
            // message text.
            object[] results = this.Invoke("GetFile", new object[] {
                        sUserID,
                        sPassword,
                        sMessageType});
            return ((ITSReturn)(results[0]));
        }
        
        public System.IAsyncResult BeginGetFile(string sUserID, string sPassword, string sMessageType, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetFile", new object[] {
                        sUserID,
                        sPassword,
                        sMessageType}, callback, asyncState);
        }
        
        /// <summary>
        /// Pairs only with an IAsyncResult from BeginGetFile; a failed call throws here, not in
        /// BeginGetFile's caller.
        /// </summary>
        public ITSReturn EndGetFile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ITSReturn)(results[0]));
        }
    }
    
    /// <summary>
    /// Plain public fields, deserialized from elements in the service's namespace; elements outside
    /// that namespace are not mapped onto them.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://ITSWebService.talmevel.com/")]
    public class ITSReturn {
        
        /// <summary>
        /// Form1 treats 0 as success and reports positive values as errors; negative values pass
        /// silently.
        /// </summary>
        public int ErrorCode;
        
        /// <summary>
        /// Holds Base64 data or message text, depending on the operation and on ErrorCode.
        /// </summary>
        public string Response;
    }
}
