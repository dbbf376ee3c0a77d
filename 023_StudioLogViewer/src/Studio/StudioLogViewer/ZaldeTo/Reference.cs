/*
 * Defines the client proxy and service contract for the logger service that MainWindow talks to
 * over a named pipe. LoggerServiceClient derives from ClientBase over ILoggerService and
 * implements the contract by forwarding each call to the channel its base class manages. Each
 * operation appears in a blocking form and a Task-returning form that share the same action names,
 * so both reach the same service operation. MainWindow builds the client with an explicit binding
 * and address, then uses the blocking forms to poll the line count, fetch lines, purge the buffer
 * and switch metrics logging.
 */
namespace StudioLogViewer.ZaldeTo {
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class LoggerServiceClient : System.ServiceModel.ClientBase<StudioLogViewer.ZaldeTo.ILoggerService>, StudioLogViewer.ZaldeTo.ILoggerService {
        /// <summary>
        /// Takes the endpoint for this contract from application configuration.
        /// </summary>
        public LoggerServiceClient() {
        }
        
        /// <summary>
        /// Selects a named endpoint entry from configuration.
        /// </summary>
        public LoggerServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// Uses a named configuration entry but overrides its address with the given string.
        /// </summary>
        public LoggerServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LoggerServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// The form MainWindow uses: the binding and address are supplied in code, so no
        /// configuration file is needed.
        /// </summary>
        public LoggerServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Empties the service's line buffer; MainWindow then restarts its reader, because its line
        /// index no longer matches.
        /// </summary>
        public void Purge() {
            base.Channel.Purge();
        }
        
        /// <summary>
        /// The Task forms complete when the reply arrives and raise the same faults when the Task
        /// is awaited.
        /// </summary>
        public System.Threading.Tasks.Task PurgeAsync() {
            return base.Channel.PurgeAsync();
        }
        
        public void Trim(int maxsize) {
            base.Channel.Trim(maxsize);
        }
        
        public System.Threading.Tasks.Task TrimAsync(int maxsize) {
            return base.Channel.TrimAsync(maxsize);
        }
        
        /// <summary>
        /// Returns the line at index no; MainWindow treats a null result as not yet available and
        /// asks for the same index again.
        /// </summary>
        public string GetLine(int no) {
            return base.Channel.GetLine(no);
        }
        
        public System.Threading.Tasks.Task<string> GetLineAsync(int no) {
            return base.Channel.GetLineAsync(no);
        }
        
        public string Pop() {
            return base.Channel.Pop();
        }
        
        public System.Threading.Tasks.Task<string> PopAsync() {
            return base.Channel.PopAsync();
        }
        
        /// <summary>
        /// Returns the whole buffer in one message, which is why MainWindow's binding allows very
        /// large messages.
        /// </summary>
        public string[] GetLines() {
            return base.Channel.GetLines();
        }
        
        public System.Threading.Tasks.Task<string[]> GetLinesAsync() {
            return base.Channel.GetLinesAsync();
        }
        
        /// <summary>
        /// The line count that the viewer compares with its own index; it also serves as the probe
        /// call when connecting.
        /// </summary>
        public int GetSize() {
            return base.Channel.GetSize();
        }
        
        public System.Threading.Tasks.Task<int> GetSizeAsync() {
            return base.Channel.GetSizeAsync();
        }
        
        /// <summary>
        /// Turns metrics logging on or off in the service; MainWindow reads the value back through
        /// GetLogMetrics to confirm it.
        /// </summary>
        public void SetLogMetrics(bool state) {
            base.Channel.SetLogMetrics(state);
        }
        
        public System.Threading.Tasks.Task SetLogMetricsAsync(bool state) {
            return base.Channel.SetLogMetricsAsync(state);
        }
        
        public bool GetLogMetrics() {
            return base.Channel.GetLogMetrics();
        }
        
        public System.Threading.Tasks.Task<bool> GetLogMetricsAsync() {
            return base.Channel.GetLogMetricsAsync();
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(ConfigurationName="ZaldeTo.ILoggerService")]
    public interface ILoggerService {
        
        /// <summary>
        /// Action and ReplyAction identify the operation in each message; the synchronous and
        /// asynchronous forms use the same pair, so the service sees a single operation.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoggerService/Purge", ReplyAction="http://tempuri.org/ILoggerService/PurgeResponse")]
        void Purge();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoggerService/Purge", ReplyAction="http://tempuri.org/ILoggerService/PurgeResponse")]
        System.Threading.Tasks.Task PurgeAsync();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoggerService/Trim", ReplyAction="http://tempuri.org/ILoggerService/TrimResponse")]
        void Trim(int maxsize);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoggerService/Trim", ReplyAction="http://tempuri.org/ILoggerService/TrimResponse")]
        System.Threading.Tasks.Task TrimAsync(int maxsize);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoggerService/GetLine", ReplyAction="http://tempuri.org/ILoggerService/GetLineResponse")]
        string GetLine(int no);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoggerService/GetLine", ReplyAction="http://tempuri.org/ILoggerService/GetLineResponse")]
        System.Threading.Tasks.Task<string> GetLineAsync(int no);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoggerService/Pop", ReplyAction="http://tempuri.org/ILoggerService/PopResponse")]
        string Pop();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoggerService/Pop", ReplyAction="http://tempuri.org/ILoggerService/PopResponse")]
        System.Threading.Tasks.Task<string> PopAsync();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoggerService/GetLines", ReplyAction="http://tempuri.org/ILoggerService/GetLinesResponse")]
        string[] GetLines();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoggerService/GetLines", ReplyAction="http://tempuri.org/ILoggerService/GetLinesResponse")]
        System.Threading.Tasks.Task<string[]> GetLinesAsync();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoggerService/GetSize", ReplyAction="http://tempuri.org/ILoggerService/GetSizeResponse")]
        int GetSize();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoggerService/GetSize", ReplyAction="http://tempuri.org/ILoggerService/GetSizeResponse")]
        System.Threading.Tasks.Task<int> GetSizeAsync();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoggerService/SetLogMetrics", ReplyAction="http://tempuri.org/ILoggerService/SetLogMetricsResponse")]
        void SetLogMetrics(bool state);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoggerService/SetLogMetrics", ReplyAction="http://tempuri.org/ILoggerService/SetLogMetricsResponse")]
        System.Threading.Tasks.Task SetLogMetricsAsync(bool state);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoggerService/GetLogMetrics", ReplyAction="http://tempuri.org/ILoggerService/GetLogMetricsResponse")]
        bool GetLogMetrics();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoggerService/GetLogMetrics", ReplyAction="http://tempuri.org/ILoggerService/GetLogMetricsResponse")]
        System.Threading.Tasks.Task<bool> GetLogMetricsAsync();
    }
}
