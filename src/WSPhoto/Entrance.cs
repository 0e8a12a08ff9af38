namespace XF_Web_Concise.WSPhoto {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="EntranceSoap", Namespace="http://tempuri.org/")]
    public partial class Entrance : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public Entrance() {
            this.Url = global::XF_Web_Concise.Properties.Settings.Default.XF_Web_Concise_WSPhoto_Entrance;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Call", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Call(string strRequest) {
            object[] results = this.Invoke("Call", new object[] {
                        strRequest});
            return ((string)(results[0]));
        }
    }
}
