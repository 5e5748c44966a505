/*
 * A second proxy for the same SOAP contract. It has the same binding, actions, namespaces and
 * operations as the proxy in the parent namespace and differs only in the address its constructor
 * sets. Each operation has a blocking form that sends its arguments through Invoke and casts the
 * reply's first element to this namespace's own ITSReturn, plus a Begin/End pair for calls that
 * should not block. Because ITSReturn is declared again here, the two proxies return different
 * types even though their XML shape is the same.
 */
namespace Talmevel.com.talmevel.its.cert {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    using System.ComponentModel;
    
    
    /// <summary>
    /// Same operations as Talmevel.com.talmevel.its.ITSWS; only the namespace and default Url
    /// differ. A caller gets this one only by importing the cert namespace, and Form1 imports the
    /// other one.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ITSWSSoap", Namespace="https://ITSWebService.talmevel.com/")]
    public class ITSWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public ITSWS() {
            // This points at the cert host. A caller that assigns Url afterwards, as StartTalmevel
            // does, replaces it.
            this.Url = "https://cert.its.talmevel.com/ITS/ITSWS.asmx";
        }
        
        /// <summary>
        /// Same action and namespaces as the main proxy, so requests from both carry the same SOAP
        /// action and body shape.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://ITSWebService.talmevel.com/Authenticate", RequestNamespace="https://ITSWebService.talmevel.com/", ResponseNamespace="https://ITSWebService.talmevel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ITSReturn Authenticate(string sUserID, string sPassword) {
            // Invoke finds this method by the name string and builds the request from its
            // attribute and the argument array in order.
            object[] results = this.Invoke("Authenticate", new object[] {
                        sUserID,
                        sPassword});
            return ((ITSReturn)(results[0]));
        }
        
        /// <summary>
        /// Starts the call without blocking; callback fires when it is done, and asyncState is
        /// returned through the IAsyncResult.
        /// </summary>
        public System.IAsyncResult BeginAuthenticate(string sUserID, string sPassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Authenticate", new object[] {
                        sUserID,
                        sPassword}, callback, asyncState);
        }
        
        /// <summary>
        /// Takes the IAsyncResult from BeginAuthenticate, waits if the call is still running, and
        /// rethrows its failure if it failed.
        /// </summary>
        public ITSReturn EndAuthenticate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ITSReturn)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://ITSWebService.talmevel.com/ChangePassword", RequestNamespace="https://ITSWebService.talmevel.com/", ResponseNamespace="https://ITSWebService.talmevel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ITSReturn ChangePassword(string sUserID, string sPassword, string sNewPassword) {
            // The current password comes before the new one, matching the parameter order the
            // request element is built from.
            object[] results = this.Invoke("ChangePassword", new object[] {
                        sUserID,
                        sPassword,
                        sNewPassword});
            return ((ITSReturn)(results[0]));
        }
        
        public System.IAsyncResult BeginChangePassword(string sUserID, string sPassword, string sNewPassword, System.AsyncCallback callback, object asyncState) {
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
            // Returns ITSReturn from this namespace, so it cannot be assigned to a variable typed
            // with the parent namespace's ITSReturn.
            object[] results = this.Invoke("SendRequest", new object[] {
                        sUserID,
                        sPassword,
                        sMessageType,
                        sEncodedRequest});
            return ((ITSReturn)(results[0]));
        }
        
        public System.IAsyncResult BeginSendRequest(string sUserID, string sPassword, string sMessageType, string sEncodedRequest, System.AsyncCallback callback, object asyncState) {
            // The Begin/End pairs below follow the Authenticate pattern: Begin starts the call,
            // and End must receive that same IAsyncResult.
            return this.BeginInvoke("SendRequest", new object[] {
                        sUserID,
                        sPassword,
                        sMessageType,
                        sEncodedRequest}, callback, asyncState);
        }
        
        public ITSReturn EndSendRequest(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ITSReturn)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://ITSWebService.talmevel.com/PutFile", RequestNamespace="https://ITSWebService.talmevel.com/", ResponseNamespace="https://ITSWebService.talmevel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ITSReturn PutFile(string sUserID, string sPassword, string sMessageType, string sEncodedPutFile) {
            // The four arguments become four child elements of one PutFile element, in this order.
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
            // Like the other blocking methods, it waits for the whole reply before returning, so a
            // large download holds the calling thread until it arrives.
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
        /// Any fault or transport error of the GetFile call is raised here.
        /// </summary>
        public ITSReturn EndGetFile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ITSReturn)(results[0]));
        }
    }
    
    /// <summary>
    /// Same XML shape and namespace as the parent namespace's ITSReturn, but a separate CLR type.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://ITSWebService.talmevel.com/")]
    public class ITSReturn {
        
        /// <summary>
        /// The code the service returns for the call.
        /// </summary>
        public int ErrorCode;
        
        /// <summary>
        /// Payload or message text, read as the operation requires.
        /// </summary>
        public string Response;
    }
}
