namespace XF_Web_Concise.SendMessage {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="WSIFSoap", Namespace="http://tempuri.org/")]
    public partial class WSIF : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public WSIF() {
            this.Url = global::XF_Web_Concise.Properties.Settings.Default.XF_Web_Concise_SendMessage_WSIF;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetResult", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetResult(string strRequest, byte[] fileData, string key) {
            object[] results = this.Invoke("GetResult", new object[] {
                        strRequest,
                        fileData,
                        key});
            return ((string)(results[0]));
        }
    }
}
