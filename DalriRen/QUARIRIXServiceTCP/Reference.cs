namespace DalriRen.QUARIRIXServiceTCP {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="QUARIRIXServiceTCP.IVPNService")]
    public interface IVPNService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVPNService/Connect", ReplyAction="http://tempuri.org/IVPNService/ConnectResponse")]
        bool Connect(DalriRenModel.Server server);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVPNService/Connect", ReplyAction="http://tempuri.org/IVPNService/ConnectResponse")]
        System.Threading.Tasks.Task<bool> ConnectAsync(DalriRenModel.Server server);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVPNService/Disconnect", ReplyAction="http://tempuri.org/IVPNService/DisconnectResponse")]
        bool Disconnect();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVPNService/Disconnect", ReplyAction="http://tempuri.org/IVPNService/DisconnectResponse")]
        System.Threading.Tasks.Task<bool> DisconnectAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVPNService/Status", ReplyAction="http://tempuri.org/IVPNService/StatusResponse")]
        string Status();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVPNService/Status", ReplyAction="http://tempuri.org/IVPNService/StatusResponse")]
        System.Threading.Tasks.Task<string> StatusAsync();
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class VPNServiceClient : System.ServiceModel.ClientBase<DalriRen.QUARIRIXServiceTCP.IVPNService>, DalriRen.QUARIRIXServiceTCP.IVPNService {
        
        public VPNServiceClient() {
        }
        
        public VPNServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public VPNServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public VPNServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public VPNServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool Connect(DalriRenModel.Server server) {
            return base.Channel.Connect(server);
        }
        
        public System.Threading.Tasks.Task<bool> ConnectAsync(DalriRenModel.Server server) {
            return base.Channel.ConnectAsync(server);
        }
        
        public bool Disconnect() {
            return base.Channel.Disconnect();
        }
        
        public System.Threading.Tasks.Task<bool> DisconnectAsync() {
            return base.Channel.DisconnectAsync();
        }
        
        public string Status() {
            return base.Channel.Status();
        }
        
        public System.Threading.Tasks.Task<string> StatusAsync() {
            return base.Channel.StatusAsync();
        }
    }
}
