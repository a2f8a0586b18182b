namespace WCFServiceTestProject.MyServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="", ConfigurationName="MyServiceReference.MyCoolService")]
    public interface MyCoolService {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:MyCoolService/ServiceCallOne", ReplyAction="urn:MyCoolService/ServiceCallOneResponse")]
        void ServiceCallOne(string message);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:MyCoolService/ServiceCallTwo", ReplyAction="urn:MyCoolService/ServiceCallTwoResponse")]
        string ServiceCallTwo();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:MyCoolService/WhoAmIAfterImpersonate", ReplyAction="urn:MyCoolService/WhoAmIAfterImpersonateResponse")]
        string WhoAmIAfterImpersonate();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:MyCoolService/ThrowException", ReplyAction="urn:MyCoolService/ThrowExceptionResponse")]
        void ThrowException();
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class MyCoolServiceClient : System.ServiceModel.ClientBase<WCFServiceTestProject.MyServiceReference.MyCoolService>, WCFServiceTestProject.MyServiceReference.MyCoolService {
        
        public MyCoolServiceClient() {
        }
        
        public MyCoolServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public MyCoolServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MyCoolServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MyCoolServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void ServiceCallOne(string message) {
            base.Channel.ServiceCallOne(message);
        }
        
        public string ServiceCallTwo() {
            return base.Channel.ServiceCallTwo();
        }
        
        public string WhoAmIAfterImpersonate() {
            return base.Channel.WhoAmIAfterImpersonate();
        }
        
        public void ThrowException() {
            base.Channel.ThrowException();
        }
    }
}
