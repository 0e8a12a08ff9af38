namespace XF_Web_Concise.SendEmailWS {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="sendemail_wsSoap", Namespace="http://tempuri.org/")]
    public class sendemail_ws : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback SentMailOperationCompleted;
        
        private System.Threading.SendOrPostCallback SentMailWithFileOrderNoOperationCompleted;
        
        private System.Threading.SendOrPostCallback SentMailWithFilePidOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendSubmitOrderEmailOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendElecPhotoOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendElecPhotoEmailOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public sendemail_ws() {
            this.Url = global::XF_Web_Concise.Properties.Settings.Default.XF_Web_Concise_SendEmailWS_sendemail_ws;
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
        public event SentMailCompletedEventHandler SentMailCompleted;
        
        /// <remarks/>
        public event SentMailWithFileOrderNoCompletedEventHandler SentMailWithFileOrderNoCompleted;
        
        /// <remarks/>
        public event SentMailWithFilePidCompletedEventHandler SentMailWithFilePidCompleted;
        
        /// <remarks/>
        public event SendSubmitOrderEmailCompletedEventHandler SendSubmitOrderEmailCompleted;
        
        /// <remarks/>
        public event SendElecPhotoCompletedEventHandler SendElecPhotoCompleted;
        
        /// <remarks/>
        public event SendElecPhotoEmailCompletedEventHandler SendElecPhotoEmailCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SentMail", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SentMail(string title, string body, string toEmailAddress, string key) {
            object[] results = this.Invoke("SentMail", new object[] {
                        title,
                        body,
                        toEmailAddress,
                        key});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void SentMailAsync(string title, string body, string toEmailAddress, string key) {
            this.SentMailAsync(title, body, toEmailAddress, key, null);
        }
        
        /// <remarks/>
        public void SentMailAsync(string title, string body, string toEmailAddress, string key, object userState) {
            if ((this.SentMailOperationCompleted == null)) {
                this.SentMailOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSentMailOperationCompleted);
            }
            this.InvokeAsync("SentMail", new object[] {
                        title,
                        body,
                        toEmailAddress,
                        key}, this.SentMailOperationCompleted, userState);
        }
        
        private void OnSentMailOperationCompleted(object arg) {
            if ((this.SentMailCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SentMailCompleted(this, new SentMailCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SentMailWithFileOrderNo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SentMailWithFileOrderNo(string title, string body, string toEmailAddress, string key, string orderNo) {
            object[] results = this.Invoke("SentMailWithFileOrderNo", new object[] {
                        title,
                        body,
                        toEmailAddress,
                        key,
                        orderNo});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void SentMailWithFileOrderNoAsync(string title, string body, string toEmailAddress, string key, string orderNo) {
            this.SentMailWithFileOrderNoAsync(title, body, toEmailAddress, key, orderNo, null);
        }
        
        /// <remarks/>
        public void SentMailWithFileOrderNoAsync(string title, string body, string toEmailAddress, string key, string orderNo, object userState) {
            if ((this.SentMailWithFileOrderNoOperationCompleted == null)) {
                this.SentMailWithFileOrderNoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSentMailWithFileOrderNoOperationCompleted);
            }
            this.InvokeAsync("SentMailWithFileOrderNo", new object[] {
                        title,
                        body,
                        toEmailAddress,
                        key,
                        orderNo}, this.SentMailWithFileOrderNoOperationCompleted, userState);
        }
        
        private void OnSentMailWithFileOrderNoOperationCompleted(object arg) {
            if ((this.SentMailWithFileOrderNoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SentMailWithFileOrderNoCompleted(this, new SentMailWithFileOrderNoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SentMailWithFilePid", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SentMailWithFilePid(string title, string body, string toEmailAddress, string key, string pid) {
            object[] results = this.Invoke("SentMailWithFilePid", new object[] {
                        title,
                        body,
                        toEmailAddress,
                        key,
                        pid});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void SentMailWithFilePidAsync(string title, string body, string toEmailAddress, string key, string pid) {
            this.SentMailWithFilePidAsync(title, body, toEmailAddress, key, pid, null);
        }
        
        /// <remarks/>
        public void SentMailWithFilePidAsync(string title, string body, string toEmailAddress, string key, string pid, object userState) {
            if ((this.SentMailWithFilePidOperationCompleted == null)) {
                this.SentMailWithFilePidOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSentMailWithFilePidOperationCompleted);
            }
            this.InvokeAsync("SentMailWithFilePid", new object[] {
                        title,
                        body,
                        toEmailAddress,
                        key,
                        pid}, this.SentMailWithFilePidOperationCompleted, userState);
        }
        
        private void OnSentMailWithFilePidOperationCompleted(object arg) {
            if ((this.SentMailWithFilePidCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SentMailWithFilePidCompleted(this, new SentMailWithFilePidCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SendSubmitOrderEmail", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SendSubmitOrderEmail(string orderno, string email) {
            object[] results = this.Invoke("SendSubmitOrderEmail", new object[] {
                        orderno,
                        email});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void SendSubmitOrderEmailAsync(string orderno, string email) {
            this.SendSubmitOrderEmailAsync(orderno, email, null);
        }
        
        /// <remarks/>
        public void SendSubmitOrderEmailAsync(string orderno, string email, object userState) {
            if ((this.SendSubmitOrderEmailOperationCompleted == null)) {
                this.SendSubmitOrderEmailOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendSubmitOrderEmailOperationCompleted);
            }
            this.InvokeAsync("SendSubmitOrderEmail", new object[] {
                        orderno,
                        email}, this.SendSubmitOrderEmailOperationCompleted, userState);
        }
        
        private void OnSendSubmitOrderEmailOperationCompleted(object arg) {
            if ((this.SendSubmitOrderEmailCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendSubmitOrderEmailCompleted(this, new SendSubmitOrderEmailCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SendElecPhoto", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SendElecPhoto(string orderno, string key, string picture_id, string user_id) {
            object[] results = this.Invoke("SendElecPhoto", new object[] {
                        orderno,
                        key,
                        picture_id,
                        user_id});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void SendElecPhotoAsync(string orderno, string key, string picture_id, string user_id) {
            this.SendElecPhotoAsync(orderno, key, picture_id, user_id, null);
        }
        
        /// <remarks/>
        public void SendElecPhotoAsync(string orderno, string key, string picture_id, string user_id, object userState) {
            if ((this.SendElecPhotoOperationCompleted == null)) {
                this.SendElecPhotoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendElecPhotoOperationCompleted);
            }
            this.InvokeAsync("SendElecPhoto", new object[] {
                        orderno,
                        key,
                        picture_id,
                        user_id}, this.SendElecPhotoOperationCompleted, userState);
        }
        
        private void OnSendElecPhotoOperationCompleted(object arg) {
            if ((this.SendElecPhotoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendElecPhotoCompleted(this, new SendElecPhotoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SendElecPhotoEmail", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SendElecPhotoEmail(string orderno) {
            object[] results = this.Invoke("SendElecPhotoEmail", new object[] {
                        orderno});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void SendElecPhotoEmailAsync(string orderno) {
            this.SendElecPhotoEmailAsync(orderno, null);
        }
        
        /// <remarks/>
        public void SendElecPhotoEmailAsync(string orderno, object userState) {
            if ((this.SendElecPhotoEmailOperationCompleted == null)) {
                this.SendElecPhotoEmailOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendElecPhotoEmailOperationCompleted);
            }
            this.InvokeAsync("SendElecPhotoEmail", new object[] {
                        orderno}, this.SendElecPhotoEmailOperationCompleted, userState);
        }
        
        private void OnSendElecPhotoEmailOperationCompleted(object arg) {
            if ((this.SendElecPhotoEmailCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendElecPhotoEmailCompleted(this, new SendElecPhotoEmailCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
    public delegate void SentMailCompletedEventHandler(object sender, SentMailCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SentMailCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SentMailCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
    public delegate void SentMailWithFileOrderNoCompletedEventHandler(object sender, SentMailWithFileOrderNoCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SentMailWithFileOrderNoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SentMailWithFileOrderNoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
    public delegate void SentMailWithFilePidCompletedEventHandler(object sender, SentMailWithFilePidCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SentMailWithFilePidCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SentMailWithFilePidCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
    public delegate void SendSubmitOrderEmailCompletedEventHandler(object sender, SendSubmitOrderEmailCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SendSubmitOrderEmailCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SendSubmitOrderEmailCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
    public delegate void SendElecPhotoCompletedEventHandler(object sender, SendElecPhotoCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SendElecPhotoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SendElecPhotoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
    public delegate void SendElecPhotoEmailCompletedEventHandler(object sender, SendElecPhotoEmailCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SendElecPhotoEmailCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SendElecPhotoEmailCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
