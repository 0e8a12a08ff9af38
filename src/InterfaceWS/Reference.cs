namespace XF_Web_Concise.InterfaceWS {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="torlatec_wsSoap", Namespace="http://tempuri.org/")]
    public partial class torlatec_ws : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback SoftwareInterfaceOperationCompleted;
        
        private System.Threading.SendOrPostCallback SynchronizeSysTimeOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public torlatec_ws() {
            this.Url = global::XF_Web_Concise.Properties.Settings.Default.XF_Web_Concise_InterfaceWS_torlatec_ws;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event SoftwareInterfaceCompletedEventHandler SoftwareInterfaceCompleted;
        
        /// <remarks/>
        public event SynchronizeSysTimeCompletedEventHandler SynchronizeSysTimeCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SoftwareInterface", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SoftwareInterface(string strRequest) {
            object[] results = this.Invoke("SoftwareInterface", new object[] {
                        strRequest});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void SoftwareInterfaceAsync(string strRequest) {
            this.SoftwareInterfaceAsync(strRequest, null);
        }
        
        /// <remarks/>
        public void SoftwareInterfaceAsync(string strRequest, object userState) {
            if ((this.SoftwareInterfaceOperationCompleted == null)) {
                this.SoftwareInterfaceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSoftwareInterfaceOperationCompleted);
            }
            this.InvokeAsync("SoftwareInterface", new object[] {
                        strRequest}, this.SoftwareInterfaceOperationCompleted, userState);
        }
        
        private void OnSoftwareInterfaceOperationCompleted(object arg) {
            if ((this.SoftwareInterfaceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SoftwareInterfaceCompleted(this, new SoftwareInterfaceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SynchronizeSysTime", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SynchronizeSysTime() {
            object[] results = this.Invoke("SynchronizeSysTime", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void SynchronizeSysTimeAsync() {
            this.SynchronizeSysTimeAsync(null);
        }
        
        /// <remarks/>
        public void SynchronizeSysTimeAsync(object userState) {
            if ((this.SynchronizeSysTimeOperationCompleted == null)) {
                this.SynchronizeSysTimeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSynchronizeSysTimeOperationCompleted);
            }
            this.InvokeAsync("SynchronizeSysTime", new object[0], this.SynchronizeSysTimeOperationCompleted, userState);
        }
        
        private void OnSynchronizeSysTimeOperationCompleted(object arg) {
            if ((this.SynchronizeSysTimeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SynchronizeSysTimeCompleted(this, new SynchronizeSysTimeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void SoftwareInterfaceCompletedEventHandler(object sender, SoftwareInterfaceCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SoftwareInterfaceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SoftwareInterfaceCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void SynchronizeSysTimeCompletedEventHandler(object sender, SynchronizeSysTimeCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SynchronizeSysTimeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SynchronizeSysTimeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}
