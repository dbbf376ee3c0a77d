/*
 * Drives a payment terminal over a TCP socket or a serial port, sending JSON requests and reading
 * JSON replies. ConnectAsync or ConnectSerialAsync records the link kind in _connectionType, and
 * SendRequestAsync and ReceiveResponseAsync branch on it for every exchange. The charge methods
 * work in two steps: they send a request, read the terminal's immediate acknowledgment through
 * RequestAsync and record the request kind in _currentRequestType, after which ReceiveResultAsync
 * reads the final reply and maps it to a charge response. The other public transaction methods
 * send, read and checksum-validate in one call through ProcessTransaction. The link and
 * _currentRequestType are shared, so each read takes whatever reply comes next, and overlapping
 * calls would read each other's replies.
 */
using EvveRia;
using EvveRia;
using PeldeVel.ChargeModels;
using PeldeVel.RequestModel;
using PeldeVel.ResponseModel;
using Newtonsoft.Json;
using System;
using System.IO.Ports;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace EvveRia
{
    public class FiservPaymentService : IFiservPaymentService
    {
        /// <summary>
        /// Supplies Version to every request built here and TerminalId to CalculateMrn; the
        /// constructors fill it and SetConfig replaces it.
        /// </summary>
        private FiservConfig _config;
        private IPAddress _terminalIpAddress;
        private TcpClient _client;
        /// <summary>
        /// Obtained from the TCP client only after a successful connect; SendRequestAsync and
        /// ReceiveResponseAsync use it when _connectionType is "TCP".
        /// </summary>
        private NetworkStream _stream;
        private SerialPort _serialPort;
        /// <summary>
        /// Kind of the pending two-step request ("Sale", "Void", "Query" or "ACK");
        /// ReceiveResultAsync switches on it and then clears it, so a second ReceiveResultAsync
        /// without a new request falls into its default branch.
        /// </summary>
        private string _currentRequestType;
        /// <summary>
        /// Set true by either connect method on success and false by Disconnect; the send and
        /// receive methods branch on _connectionType instead of this flag.
        /// </summary>
        public bool IsConnected;
        /// <summary>
        /// Holds "TCP", "Serial" or the empty string after Disconnect. For any other value,
        /// including the initial null, SendRequestAsync writes nothing and ReceiveResponseAsync
        /// returns an empty string.
        /// </summary>
        private string _connectionType;
        private enum TransactionType
        {
            Sale,
            SaleTip,
            Void,
            Refund,
            PreAuth,
            PreAuthCompletion,
            PreAuthVoid,
            TipAdjustment,
            RefundVoid,
            PreAuthTopUp,
            PreAuthCompletionCancel,
            GenerateQRCode,
            ScanQRCode,
            CheckTransactionStatus,
            QueryTransaction,
            SettlementReport,
            HealthCheck,

        }


        /// <summary>
        /// Uses version "2.0" and fixed merchant and terminal identifiers; the version is stamped
        /// into every request through _config.Version.
        /// </summary>
        public FiservPaymentService()
        {
            _config = new FiservConfig
            {
                Version = "2.0",
                MerchantId = "000000000000000",
                TerminalId = "00000000"
            };
        }
        /// <summary>
        /// Same version as the parameterless constructor but with caller-supplied identifiers; the
        /// terminal id later prefixes every value from CalculateMrn.
        /// </summary>
        public FiservPaymentService(string merchantId, string terminalId)
        {
            _config = new FiservConfig
            {
                Version = "2.0",
                MerchantId = merchantId,
                TerminalId = terminalId
            };
        }

        /// <summary>
        /// Opens a TCP link with keep-alive probes and returns false only when the connect raises
        /// SocketException. IPAddress.Parse throws FormatException for a malformed address before
        /// any socket is created, and that exception is not caught here. IsConnected,
        /// _connectionType and _stream are set only after the connect succeeds, so a failed attempt
        /// leaves the first two as they were.
        /// </summary>
        public async Task<bool> ConnectAsync(string ip, int port)
        {
            _terminalIpAddress = IPAddress.Parse(ip);
            var _port = port;
            Console.WriteLine("Connecting to terminal...");
            Console.WriteLine($"IP: {ip}, Port: {port}");
          
            _client = new TcpClient();
            // Turns keep-alive probes on; the two TCP-level options below set their timing.
            _client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            var keepAliveTime = 4000; // 4 seconds
            var keepAliveInterval = 1000; // 1 second
            var inOption = new byte[12];
            BitConverter.GetBytes((uint)1).CopyTo(inOption, 0);
            BitConverter.GetBytes((uint)keepAliveTime).CopyTo(inOption, 4);
            BitConverter.GetBytes((uint)keepAliveInterval).CopyTo(inOption, 8);
            // These two options take seconds, so 4000 ms and 1000 ms become 4 and 1: the first
            // probe goes out after 4 idle seconds and further probes follow 1 second apart.
            _client.Client.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.TcpKeepAliveTime, keepAliveTime / 1000);
            _client.Client.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.TcpKeepAliveInterval, keepAliveInterval / 1000);
            try
            {
                await _client.ConnectAsync(_terminalIpAddress, _port);
            }
            catch (SocketException e)
            {
                Console.WriteLine("Failed to connect to terminal.");
                return false;
            }
            // Reached only after ConnectAsync completes, so GetStream is called on a connected
            // client.
            IsConnected = true;
            _connectionType = "TCP";
            _stream = _client.GetStream();
            Console.WriteLine("Connected to terminal.");
            return true;
        }
        /// <summary>
        /// Opens the named serial port at 9600 baud, 8 data bits, no parity, one stop bit and no
        /// flow control. The method contains no await, so it runs synchronously and hands back an
        /// already completed task. Only an IOException from Open becomes false; other exceptions
        /// from Open reach the caller.
        /// </summary>
        public async Task<bool> ConnectSerialAsync(string portName)
        {
            // ReadTimeout (9000 ms) and WriteTimeout (500 ms) bound the blocking port calls;
            // SerialPortReadAsync waits for data by polling, so the read timeout does not limit
            // that wait.
            _serialPort = new SerialPort
            {
                PortName = portName,
                BaudRate = 9600,
                Parity = Parity.None,
                DataBits = 8,
                StopBits = StopBits.One,
                Handshake = Handshake.None,
                ReadTimeout = 9000,
                WriteTimeout = 500
            };
            Console.WriteLine("Connecting to terminal...");
            Console.WriteLine("Port: "+portName);
          
            
             try
            {
                 _serialPort.Open();

            }
            catch (System.IO.IOException e)
            {
                Console.WriteLine("Failed to connect to terminal: " + e.Message);
                return false;
            }
            IsConnected = true;
            _connectionType = "Serial";
            Console.WriteLine("Connected to terminal.");
            return true;
        }

        /// <summary>
        /// Closes whichever link is open and resets IsConnected, _connectionType and
        /// _currentRequestType. With no connection type set, neither branch closes anything and
        /// only the state is reset.
        /// </summary>
        public void Disconnect()
        {
            // A TCP client that is no longer connected has nothing to close, so only the state is
            // reset.
            if (_connectionType == "TCP" && !_client.Connected)
            {
                IsConnected = false;
                _connectionType = "";
                _currentRequestType = "";
                return;
            }
            if (_connectionType == "TCP")
            {
                // Closes the network stream of the connected client, which ends the TCP session
                // used by both send and receive.
                _client.GetStream().Close();
                Console.WriteLine("Disconnected from terminal.");
            }
            else if (_connectionType == "Serial")
            {
                _serialPort.Close();
                Console.WriteLine("Disconnected from terminal.");
            }
            IsConnected = false;
            _connectionType = "";
            _currentRequestType = "";
         
        }


        /// <summary>
        /// Maps the acknowledgment from RequestAsync to a charge response. ResponseCode 0 gives
        /// status "in progress" with empty card fields, meaning the final outcome still has to be
        /// read through ReceiveResultAsync; any other code, including the -1 that RequestAsync
        /// builds itself, gives "failed" with the result's Message. When DecodeJson could not
        /// decode the acknowledgment, requestResult is null, reading ResponseCode throws
        /// NullReferenceException, and the catch returns "failed" with that exception's message.
        /// </summary>
        private FiservChargeResponse GenerateSendingResult(RequestResult requestResult)
        {
            try
            {
                if (requestResult.ResponseCode == 0)
                {
                    return new FiservChargeResponse
                    {
                        status = "in progress",
                        payment_source_last4 = "",
                        payment_source_method = ""
                    };
                }
                else
                {
                    return new FiservChargeResponse
                    {
                        status = "failed",
                        error = requestResult.Message
                    };
                }
            }
            catch (Exception e)
            {
                return new FiservChargeResponse
                {
                    status = "failed",
                    error = e.Message
                };
            }
        }
        /// <summary>
        /// Starts a sale and returns only the acknowledgment; on "in progress" the caller must next
        /// call ReceiveResultAsync to get the paid or failed outcome.
        /// </summary>
        public async Task<FiservChargeResponse> CreateChargeAsync(CreateFiservChargeRequest request)
        {
            // Converts the amount to hundredths; the int cast truncates toward zero, so 12.34
            // becomes 1234 and 12.345 also becomes 1234.
            int atoormt = (int)(request.amount * 100);
            var im = CreateSaleRequest(atoormt, request.ref_id);
            // Recorded so that ReceiveResultAsync later decodes the final reply as a SaleResponse.
            _currentRequestType = "Sale";
            var res = await RequestAsync(im.ToJson());
            return GenerateSendingResult(res);

        }
        /// <summary>
        /// Sends a get_transaction query for the reference and the invoice number held in
        /// payment_source_charge_ref, and records "Query" so ReceiveResultAsync decodes a
        /// QueryTransactionResponse.
        /// </summary>
        public async Task<FiservChargeResponse> GetChargeAsync(GetFiservChargeRequest request)
        {
            var im = CreateQueryTransactionRequest(request.ref_id, request.payment_source_charge_ref);
            _currentRequestType = "Query";
            var res = await RequestAsync(im.ToJson());
            return GenerateSendingResult(res);
        }

        /// <summary>
        /// Builds a void request with amount 1 from the reference and charge reference, and records
        /// "Void" so ReceiveResultAsync decodes a VoidResponse; the returned value reflects only
        /// the acknowledgment.
        /// </summary>
        public async Task<FiservChargeResponse> RefundChargeAsync(RefundFiservChargeRequest request)
        {

            var im = CreateVoidRequest(1, request.ref_id, request.payment_source_charge_ref);
            _currentRequestType = "Void";
            var res = await RequestAsync(im.ToJson());
            return GenerateSendingResult(res);

        }


 
        /// <summary>
        /// Encodes the JSON as UTF-8 and writes it to the active link. Write errors on either link
        /// propagate to the caller; with no connection type set, nothing is written and no error is
        /// raised.
        /// </summary>
        public async Task SendRequestAsync(string json)
        {
            // Every outgoing message gets a trailing newline appended here, so callers pass JSON
            // without one.
            json += "\n";
            if (_connectionType == "TCP")
            {
             await _stream.WriteAsync(Encoding.UTF8.GetBytes(json));
            }
            else if(_connectionType == "Serial")
            {
                byte[] serialData = System.Text.Encoding.UTF8.GetBytes(json);
                // SerialPort.Write blocks until the bytes are handed to the driver, so it runs on
                // the thread pool to keep the caller asynchronous.
                await Task.Run(() =>
                { _serialPort.Write(serialData, 0, serialData.Length); }
                );                
             
               

            }
            
        }
        /// <summary>
        /// Returns one chunk of serial input as UTF-8 text. There is no overall time limit; it
        /// waits until at least one byte has been buffered.
        /// </summary>
        private async Task<String> SerialPortReadAsync()
        {
            // Checks every 10 ms; Read below is called only once data is present, so it returns
            // without waiting for ReadTimeout.
            while (_serialPort.BytesToRead == 0)
            {
                await Task.Delay(10);
            }
            var readBytes = new byte[2048];
            // A single Read of up to 2048 bytes, so a reply still arriving in pieces is returned
            // as whatever was buffered at that moment.
            var bytesRead = _serialPort.Read(readBytes, 0, readBytes.Length);
            return Encoding.UTF8.GetString(readBytes, 0, bytesRead);

        }
        /// <summary>
        /// Reads one reply from the active link and returns it as text, or an empty string on
        /// failure. On TCP a single ReadAsync of up to 2048 bytes races a 90-second delay; a
        /// timeout or an IOException is logged and yields an empty string, as does a zero-byte read
        /// when the peer has closed. On serial the text comes from SerialPortReadAsync, which has
        /// no 90-second limit. Callers treat the empty string as failure: RequestAsync maps it to
        /// ResponseCode -1 and DecodeJson turns it into null.
        /// </summary>
        public async Task<string> ReceiveResponseAsync()
        {
            var responseBuffer = new byte[2048];
            int bytesRead;
            var timeout = TimeSpan.FromSeconds(90);
            string responseMessage = "";
            if (_connectionType == "TCP")
            {
                try
                {
              var responseTask = _stream.ReadAsync(responseBuffer, 0, responseBuffer.Length);
              var timeoutTask = Task.Delay(timeout);
              // WhenAny does not throw on its own; whichever task finishes first decides the
              // branch below.
              await Task.WhenAny(responseTask, timeoutTask);

              // Once the delay has finished the read counts as timed out; the exception thrown
              // here is caught just below and becomes an empty string.
              if (timeoutTask.IsCompleted)
              {
                  throw new OperationCanceledException("Timeout while reading response.");
              }

              // Awaiting the finished read surfaces any IOException, caught below; a read of 0
              // bytes produces an empty string.
              bytesRead = await responseTask;
              responseMessage = Encoding.UTF8.GetString(responseBuffer, 0, bytesRead);
                }
                catch (OperationCanceledException e)
                {
                       Console.WriteLine("Failed to read response: " + e.Message);
                        return "";
                }
                catch (System.IO.IOException e)
                {
                        Console.WriteLine("Failed to read response: " + e.Message);
                        return "";
                }
        
            }
            else if (_connectionType=="Serial")
            {
                try{
               responseMessage=  await SerialPortReadAsync();
                }
                catch (OperationCanceledException e)
                {
                    Console.WriteLine("Failed to read response: " + e.Message);
                    return "";
                }
            }
            Console.WriteLine("Response: " + responseMessage);
            return responseMessage;
        }

        /// <summary>
        /// Reads the final reply for the pending two-step request and maps it to a charge response.
        /// "ACK" returns "paid" without reading, because HealthCheckAsync has already consumed its
        /// reply. A null typed reply makes the chosen handler throw while reading its status, which
        /// the catch turns into the generic error; an OperationCanceledException keeps its own
        /// message.
        /// </summary>
        public async Task<FiservChargeResponse> ReceiveResultAsync()
        {
            FiservChargeResponse res;
            try
            { 
                // Each case uses the reply type that matches the request sent; a mismatch would
                // decode the wrong fields.
                switch (_currentRequestType)
                {
                    case "Sale":
                        res= await SaleAsync();
                        break;
                    case "Void":
                        res= await VoidAsync();
                        break;
                    case "Query":
                        res= await QueryTransactionAsync();
                        break;
                    case "Refund":
                        res= await RefundAsync();
                        break;
                    case "ACK":
                        res = new FiservChargeResponse
                        {
                            status = "paid",
                            payment_source_last4 = "",
                            payment_source_method = "",
                            payment_source_charge_ref = ""
                        };
                        break;
                    default:
                        // An unknown or already cleared request type still consumes one message
                        // from the link, so that reply is logged and not left for the next read.
                        Console.WriteLine("Plain Response message" + await ReceiveResponseAsync());
                        res = new FiservChargeResponse
                        {
                            status = "failed",
                            error = "Invalid request type."
                        };
                        break;
                }
            }
            catch (Exception e)
            {
                if ( e is OperationCanceledException)
                {
                    Console.WriteLine("Failed to read response: " + e.Message);
                    res = new FiservChargeResponse
                    {
                        status = "failed",
                        error = e.Message
                    };
                }
                else
                {
                    res = new FiservChargeResponse
                    {
                        status = "failed",
                        error = "An error occurred while processing the request."
                    };
                }

            }
                // Cleared on every path, including failures, so each result is read once per
                // request.
                _currentRequestType = "";
                return res;
        }

        /// <summary>
        /// Deserializes with Newtonsoft.Json, registering StringToBoolConverter, parsing JSON
        /// floats as decimal and skipping null values so the target keeps its defaults. Json.NET
        /// returns null for empty input; that is raised as InvalidOperationException and, like any
        /// JsonException, logged and turned into default(T), so callers only need a null check.
        /// Exceptions of other types are not caught here.
        /// </summary>
        private T DecodeJson<T>(string jsonMessage)
        {
  
            try
            {
                var settings = new JsonSerializerSettings
                {
                    Converters = { new StringToBoolConverter() },
                    FloatParseHandling = FloatParseHandling.Decimal,
                    NullValueHandling = NullValueHandling.Ignore
                };               
                var data = JsonConvert.DeserializeObject<T>(jsonMessage, settings);
                // Turns a null result, for example from the empty string ReceiveResponseAsync
                // returns after a timeout, into the same default(T) path as a parse error.
                if (data == null)
                {
                    throw new InvalidOperationException("Deserialization resulted in a null object.");
                }
                return data;
            }
            catch (JsonException e)
            {
                Console.WriteLine("Failed to deserialize response: " + e.Message);
                return default;
            }
            catch (InvalidOperationException e)
            {
                Console.WriteLine(e.Message);
                return default;
            }
        }
        /// <summary>
        /// One-call exchange: sends the request, reads one reply, decodes it as T and accepts it
        /// only if ValidateChecksum confirms the reply's own checksum against the raw text.
        /// Timeouts, undecodable replies and checksum mismatches all come back as null, so every
        /// typed transaction method that relies on it can return null. _currentRequestType is
        /// neither read nor changed here.
        /// </summary>
        private async Task<T> ProcessTransaction<T>(string json) where T : MCommerceModel
        {
            Console.WriteLine("Request:");
            Console.WriteLine(json);
            Console.WriteLine("Sending request...");
            await SendRequestAsync(json);
            Console.WriteLine("Request sent.");
            var responseMessage = await ReceiveResponseAsync();
            var response = DecodeJson<T>(responseMessage);

            if (response != null)
            {
                // Validation uses the raw reply text, not the decoded object, because the checksum
                // is computed over the exact bytes received.
                if (!ValidateChecksum(responseMessage, response.Checksum))
                {
                    Console.WriteLine("Response checksum validation failed.");
                    return default;
                }

                return response;
            }
            else
            {
                Console.WriteLine("Failed to deserialize response.");
                return default;
            }
        }

        /// <summary>
        /// Same send, read and decode sequence as ProcessTransaction but with no checksum check,
        /// and T bound only to BaseModel, which lets HealthCheckAsync decode its ACKResponse.
        /// </summary>
        public async Task<T> ProcessTransactionNoChecksum<T>(string json) where T : BaseModel
        {
            Console.WriteLine("Request:");
            Console.WriteLine(json);
            Console.WriteLine("Sending request...");
            await SendRequestAsync(json);
            Console.WriteLine("Request sent.");
            var responseMessage = await ReceiveResponseAsync();
            var response = DecodeJson<T>(responseMessage);
            if (response != null)
            {
                return response;
            }
            else
            {
                Console.WriteLine("Failed to deserialize response.");
                return default;
            }
        }
        /// <summary>
        /// First half of the two-step flow: sends the request and decodes the immediate reply as a
        /// RequestResult without checksum validation. Both failures built here use ResponseCode -1,
        /// which GenerateSendingResult reports as "failed"; an undecodable reply returns null,
        /// which GenerateSendingResult also turns into a failure. Errors while sending are outside
        /// the try and reach the caller.
        /// </summary>
        public async Task<RequestResult> RequestAsync(string json)
        {
            Console.WriteLine("Request:");
            Console.WriteLine(json);
            Console.WriteLine("Sending request...");
            await SendRequestAsync(json);
            
            Console.WriteLine("Request sent.");
            try {
                var responseMessage = await ReceiveResponseAsync();
                // An empty string is how ReceiveResponseAsync reports a timeout or read error, so
                // it is mapped to -1 before decoding.
                if (responseMessage != "") { return DecodeJson<RequestResult>(responseMessage); }
               else { return new RequestResult() { ResponseCode = -1,Message="Empty Response."}; }
            }
            catch (OperationCanceledException e)
            {
                Console.WriteLine("Failed to read response: " + e.Message);
                return new RequestResult() { ResponseCode = -1, Message = e.Message };
            }

        }
        /// <summary>
        /// Second half of the two-step flow: reads one more reply without sending anything, decodes
        /// it as T and validates its checksum as ProcessTransaction does, returning null on any
        /// failure. It has to follow RequestAsync, which takes the acknowledgment off the link
        /// first; otherwise this read would get the acknowledgment instead of the result.
        /// </summary>
        public async Task<T> ResponseAsync<T>() where T : MCommerceModel
        {
            string responseMessage = "";
            try {
         
                responseMessage = await ReceiveResponseAsync();
            }
            catch (OperationCanceledException e)
            {
                Console.WriteLine("Failed to read response: " + e.Message);
                return default;
            }
            var response = DecodeJson<T>(responseMessage);
            if (response != null)
            {
                if (!ValidateChecksum(responseMessage, response.Checksum))
                {
                    Console.WriteLine("Response checksum validation failed.");
                    return default;
                }
                return response;
            }
            else
            {
                Console.WriteLine("Failed to deserialize response.");
                return default;
            }
        }
        /// <summary>
        /// Builds the sale request for CreateChargeAsync, with the amount in the integer units
        /// already computed by the caller and the reference as Mrn; CalculateChecksum runs after
        /// every field is set and before the caller serializes the request with ToJson.
        /// </summary>
        private SaleRequest CreateSaleRequest(int amount, string merchantReferenceNumber)
        {
            var request = new SaleRequest
            {
                Version = _config.Version,
                Workflow = "CardTransaction",
                TranType = "sale",
                TxnDetails = new SaleRequest.TransactionDetails
                {
                    Amounts = new SaleRequest.TransactionAmounts
                    {
                        Amount = amount
                    },
                    TxnInfo = new SaleRequest.TransactionInfo
                    {
                        Mrn = merchantReferenceNumber
                    },
                    AdditionalParams = new SaleRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }

                }
            };
            request.CalculateChecksum();
            return request;
        }
        /// <summary>
        /// Builds the get_transaction request for GetChargeAsync from the reference and invoice
        /// number; the amount is always 100, whatever the transaction being queried.
        /// </summary>
        private QueryTransactionRequest CreateQueryTransactionRequest(string merchantReferenceNumber, string invoiceNo)
        {
            var request = new QueryTransactionRequest
            {
                Version = _config.Version,
                Workflow = "CardTransaction",
                TranType = "get_transaction",
                TxnDetails = new QueryTransactionRequest.TransactionDetails
                {
                    Amounts = new QueryTransactionRequest.TransactionAmounts
                    {
                        Amount = 100
                    },
                    TxnInfo = new QueryTransactionRequest.TransactionInfo
                    {
                        Mrn = merchantReferenceNumber,
                        InvoiceNo = invoiceNo
                    },
                    AdditionalParams = new QueryTransactionRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }
                }
            };
            request.CalculateChecksum();
            return request;
        }
        /// <summary>
        /// Builds the void request for RefundChargeAsync, with the original transaction reference
        /// in Mrn next to the invoice number.
        /// </summary>
        private VoidRequest CreateVoidRequest(int amount, string originalTransactionId, string invoiceNo)
        {
            var request = new VoidRequest
            {
                Version = _config.Version,
                Workflow = "CardTransaction",
                TranType = "void",
                TxnDetails = new VoidRequest.TransactionDetails
                {
                    Amounts = new VoidRequest.TransactionAmounts
                    {
                        Amount = amount
                    },
                    TxnInfo = new VoidRequest.TransactionInfo
                    {
                        Mrn = originalTransactionId,
                        InvoiceNo = invoiceNo
                    },
                    AdditionalParams = new VoidRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }
                }
            };
            request.CalculateChecksum();
            return request;
        }

        /// <summary>
        /// Reads the final sale reply through ResponseAsync. RespCode 0 maps to "paid" with the
        /// last four card digits, the issuer name as payment method and the invoice number as
        /// charge reference, which GetChargeAsync and RefundChargeAsync later take back as
        /// payment_source_charge_ref; any other code maps to "failed" with RespMsg. A null reply
        /// throws at TxnStatus and is handled by ReceiveResultAsync.
        /// </summary>
        public async Task<FiservChargeResponse> SaleAsync()
        {
            var response = await ResponseAsync<SaleResponse>();
            FiservChargeResponse res;
            if (response.TxnStatus.RespCode == 0)
            {
                res = new FiservChargeResponse
                {
                    status = "paid",
                    payment_source_last4 = response.GetLast4Digits(),
                    payment_source_method = response.TxnDetails.IssuerName,
                    payment_source_charge_ref = response.TxnDetails.InvoiceNo
                };
            }
            else
            {
                res = new FiservChargeResponse
                {
                    status = "failed",
                    error = response.TxnStatus.RespMsg
                };
            }
            return res;
        }
        /// <summary>
        /// Reads the final void reply; success is also reported as "paid", carrying only the
        /// invoice number because no card fields are copied, and failure carries RespMsg.
        /// </summary>
        public async Task<FiservChargeResponse> VoidAsync()
        {
            var response = await ResponseAsync<VoidResponse>();
            FiservChargeResponse res;
            if (response.TxnStatus.RespCode == 0)
            {
                res = new FiservChargeResponse
                {
                    status = "paid",
                    payment_source_last4 = "",
                    payment_source_method = "",
                    payment_source_charge_ref = response.TxnDetails.InvoiceNo
                };
            }
            else
            {
                res = new FiservChargeResponse
                {
                    status = "failed",
                    error = response.TxnStatus.RespMsg
                };
            }
            return res;
        }
        /// <summary>
        /// Reads the final query reply and maps it with the same fields as SaleAsync, so a
        /// successful lookup reports "paid" with card digits, issuer and invoice number.
        /// </summary>
        public async Task<FiservChargeResponse> QueryTransactionAsync()
        {
            var response = await ResponseAsync<QueryTransactionResponse>();
            FiservChargeResponse res;
            if (response.TxnStatus.RespCode == 0)
            {
                res = new FiservChargeResponse
                {
                    status = "paid",
                    payment_source_last4 = response.GetLast4Digits(),
                    payment_source_method = response.TxnDetails.IssuerName,
                    payment_source_charge_ref = response.TxnDetails.InvoiceNo
                };
            }
            else
            {
                res = new FiservChargeResponse
                {
                    status = "failed",
                    error = response.TxnStatus.RespMsg
                };
            }
            return res;
        }
        /// <summary>
        /// Reads a RefundResponse and maps it like SaleAsync; ReceiveResultAsync calls it for the
        /// request type "Refund".
        /// </summary>
        public async Task<FiservChargeResponse> RefundAsync()
        {
            var response = await ResponseAsync<RefundResponse>();
            FiservChargeResponse res;
            if (response.TxnStatus.RespCode == 0)
            {
                res = new FiservChargeResponse
                {
                    status = "paid",
                    payment_source_last4 = response.GetLast4Digits(),
                    payment_source_method = response.TxnDetails.IssuerName,
                    payment_source_charge_ref = response.TxnDetails.InvoiceNo
                };
            }
            else
            {
                res = new FiservChargeResponse
                {
                    status = "failed",
                    error = response.TxnStatus.RespMsg
                };
            }
            return res;
        }
        /// <summary>
        /// Reads a PreAuthResponse and maps it the same way as SaleAsync, with a null reply
        /// throwing at TxnStatus.
        /// </summary>
        public async Task<FiservChargeResponse> PreAuthAsync()
        {
            var response = await ResponseAsync<PreAuthResponse>();
            FiservChargeResponse res;
            if (response.TxnStatus.RespCode == 0)
            {
                res = new FiservChargeResponse
                {
                    status = "paid",
                    payment_source_last4 = response.GetLast4Digits(),
                    payment_source_method = response.TxnDetails.IssuerName,
                    payment_source_charge_ref = response.TxnDetails.InvoiceNo
                };
            }
            else
            {
                res = new FiservChargeResponse
                {
                    status = "failed",
                    error = response.TxnStatus.RespMsg
                };
            }
            return res;
        }
        /// <summary>
        /// One-call sale: builds the same request as CreateSaleRequest and returns the validated
        /// SaleResponse, or null, from ProcessTransaction. It bypasses RequestAsync and
        /// _currentRequestType, so no separate acknowledgment read takes place and
        /// ReceiveResultAsync is not involved; the amount is sent exactly as given.
        /// </summary>
        public async Task<SaleResponse> SaleAsync(int amount, string merchantReferenceNumber)
        {
            var request = new SaleRequest
            {
                Version = _config.Version,
                Workflow = "CardTransaction",
                TranType = "sale",
                TxnDetails = new SaleRequest.TransactionDetails
                {
                    Amounts = new SaleRequest.TransactionAmounts
                    {
                        Amount = amount
                    },
                    TxnInfo = new SaleRequest.TransactionInfo
                    {
                        Mrn = merchantReferenceNumber
                    },
                    AdditionalParams = new SaleRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }


                }
            };
            request.CalculateChecksum();
            return await ProcessTransaction<SaleResponse>(request.ToJson());
        }
        /// <summary>
        /// Sale with a tip: the same "sale" tran type as a plain sale, with the tip passed as a
        /// string next to the integer amount and the reply decoded as a SaleResponse.
        /// </summary>
        public async Task<SaleResponse> SaleTipAsync(int amount, string merchantReferenceNumber, string tipAmount)
        {
            var request = new SaleTipRequest
            {
                Version = _config.Version,
                Workflow = "CardTransaction",
                TranType = "sale",
                TxnDetails = new SaleTipRequest.TransactionDetails
                {
                    Amounts = new SaleTipRequest.TransactionAmounts
                    {
                        Amount = amount,
                        TipAmount = tipAmount
                    },
                    TxnInfo = new SaleTipRequest.TransactionInfo
                    {
                        Mrn = merchantReferenceNumber
                    },
                    AdditionalParams = new SaleTipRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }
                }
            };
            request.CalculateChecksum();
            return await ProcessTransaction<SaleResponse>(request.ToJson());
        }
        /// <summary>
        /// One-call void of the transaction named by originalTransactionId and invoiceNo, returning
        /// the validated VoidResponse or null.
        /// </summary>
        public async Task<VoidResponse> VoidAsync(int amount, string originalTransactionId, string invoiceNo)
        {
            var request = new VoidRequest
            {
                Version = _config.Version,
                Workflow = "CardTransaction",
                TranType = "void",
                TxnDetails = new VoidRequest.TransactionDetails
                {
                    Amounts = new VoidRequest.TransactionAmounts
                    {
                        Amount = amount
                    },
                    TxnInfo = new VoidRequest.TransactionInfo
                    {
                        Mrn = originalTransactionId,
                        InvoiceNo = invoiceNo
                    },
                    AdditionalParams = new VoidRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }
                }
            };
            request.CalculateChecksum();
            return await ProcessTransaction<VoidResponse>(request.ToJson());
        }
        /// <summary>
        /// Sends an "adjust" request carrying only the new total, as a string and with no separate
        /// amount, identifying the transaction by reference and invoice number.
        /// </summary>
        public async Task<TipAdjustmentResponse> TipAdjustmentAsync(string originalTransactionId, string newTotal, string invoiceNo)
        {
            var request = new TipAdjustmentRequest
            {
                Version = _config.Version,
                Workflow = "CardTransaction",
                TranType = "adjust",
                TxnDetails = new TipAdjustmentRequest.TransactionDetails
                {
                    Amounts = new TipAdjustmentRequest.TransactionAmounts
                    {
                        NewTotal = newTotal
                    },
                    TxnInfo = new TipAdjustmentRequest.TransactionInfo
                    {
                        Mrn = originalTransactionId,
                        InvoiceNo = invoiceNo
                    },
                    AdditionalParams = new TipAdjustmentRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }
                }
            };
            request.CalculateChecksum();
            return await ProcessTransaction<TipAdjustmentResponse>(request.ToJson());
        }
        /// <summary>
        /// Sends a "preauth_sale"; its details use the SaleRequest nested types, so the amount,
        /// reference and flag fields have the same shape as a sale's.
        /// </summary>
        public async Task<PreAuthResponse> PreAuthAsync(int amount, string merchantReferenceNumber)
        {
            var request = new PreAuthRequest
            {
                Version = _config.Version,
                Workflow = "CardTransaction",
                TranType = "preauth_sale",
                TxnDetails = new SaleRequest.TransactionDetails
                {
                    Amounts = new SaleRequest.TransactionAmounts
                    {
                        Amount = amount
                    },
                    TxnInfo = new SaleRequest.TransactionInfo
                    {
                        Mrn = merchantReferenceNumber
                    },
                    AdditionalParams = new SaleRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }
                }
            };
            request.CalculateChecksum();
            return await ProcessTransaction<PreAuthResponse>(request.ToJson());
        }
        /// <summary>
        /// Sends a "cnp_preauth_void" with the total amount, approval code, invoice number and
        /// pre-authorization id, decoding the reply as a PreAuthResponse.
        /// </summary>
        public async Task<PreAuthResponse> PreAuthVoid(int totalTxnAmount, string merchantReferenceNumber, string approveCode, string invoiceNo, string preAuthId)
        {
            var request = new PreAuthVoidRequest
            {
                Version = _config.Version,
                Workflow = "CardTransaction",
                TranType = "cnp_preauth_void",
                TxnDetails = new PreAuthVoidRequest.TransactionDetails
                {
                    Amounts = new PreAuthVoidRequest.TransactionAmounts
                    {
                        TotalTxnAmount = totalTxnAmount
                    },
                    TxnInfo = new PreAuthVoidRequest.TransactionInfo
                    {
                        Mrn = merchantReferenceNumber,
                        ApproveCode = approveCode,
                        InvoiceNo = invoiceNo,
                        PreAuthID1 = preAuthId,
                        PreAuthID2 = "123456",
                    },
                    AdditionalParams = new PreAuthVoidRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }
                }
            };
            request.CalculateChecksum();
            return await ProcessTransaction<PreAuthResponse>(request.ToJson());
        }

        /// <summary>
        /// Sends a "cnp_preauth_completion" for the given amount, reference and invoice number and
        /// decodes the reply as a PreAuthCompletionResponse.
        /// </summary>
        public async Task<PreAuthCompletionResponse> PreAuthCompletionAsync(int amount, string merchantReferenceNumber, string invoiceNo)
        {
            var request = new PreAuthCompletionRequest
            {
                Version = _config.Version,
                Workflow = "CardTransaction",
                TranType = "cnp_preauth_completion",
                TxnDetails = new PreAuthCompletionRequest.TransactionDetails
                {
                    Amounts = new PreAuthCompletionRequest.TransactionAmounts
                    {
                        Amount = amount
                    },
                    TxnInfo = new PreAuthCompletionRequest.TransactionInfo
                    {
                        Mrn = merchantReferenceNumber,
                        ApproveCode = "155003",
                        InvoiceNo = invoiceNo,
                        IssuerName = "VISA",
                        Last4DigitCardNo = "1234",
                        Scheme = "VISA",
                        PreAuthID1 = "123456",
                        PreAuthID2 = "123456"
                    },
                    AdditionalParams = new PreAuthCompletionRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }
                }
            };
            request.CalculateChecksum();
            return await ProcessTransaction<PreAuthCompletionResponse>(request.ToJson());
        }
        /// <summary>
        /// Sends a "cnp_preauth_completion_void" carrying the amount, invoice number and reference,
        /// decoding the reply as a PreAuthCompletionResponse.
        /// </summary>
        public async Task<PreAuthCompletionResponse> PreAuthCompletionCancel(string preAuthId, int amount, string invoiceNo, string merchantReferenceNumber)
        {
            var request = new PreAuthCompletionCancelRequest
            {
                Version = _config.Version,
                Workflow = "CardTransaction",
                TranType = "cnp_preauth_completion_void",
                TxnDetails = new PreAuthCompletionCancelRequest.TransactionDetails
                {
                    Amounts = new PreAuthCompletionCancelRequest.TransactionAmounts
                    {
                        Amount = amount
                    },
                    TxnInfo = new PreAuthCompletionCancelRequest.TransactionInfo
                    {
                        Mrn = merchantReferenceNumber,
                        ApproveCode = "155003",
                        InvoiceNo = invoiceNo,
                        IssuerName = "VISA",
                        Last4DigitCardNo = "1234",
                        Scheme = "VISA",
                        PreAuthID1 = "123456",
                        PreAuthID2 = "123456",
                        RefNo = "424008510356",
                        RText = "",
                        Date = "1608",
                        Time = "164906"
                    },
                    AdditionalParams = new PreAuthCompletionCancelRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }
                }
            };
            request.CalculateChecksum();
            return await ProcessTransaction<PreAuthCompletionResponse>(request.ToJson());
        }

        /// <summary>
        /// Sends a "cnp_preauth_topup" with the card details of the original authorization supplied
        /// by the caller; the single preAuthId fills both PreAuthID1 and PreAuthID2.
        /// </summary>
        public async Task<PreAuthResponse> PreAuthTopUpAsync(int amount, string merchantReferenceNumber, string approveCode, string invoiceNo, string issuerName, string last4DigitCardNo, string scheme, string preAuthId)
        {
            var request = new PreAuthTopUpRequest
            {
                Version = _config.Version,
                Workflow = "CardTransaction",
                TranType = "cnp_preauth_topup",
                TxnDetails = new PreAuthTopUpRequest.TransactionDetails
                {
                    Amounts = new PreAuthTopUpRequest.TransactionAmounts
                    {
                        Amount = amount
                    },
                    TxnInfo = new PreAuthTopUpRequest.TransactionInfo
                    {

                        Mrn = merchantReferenceNumber,
                        ApproveCode = approveCode,
                        InvoiceNo = invoiceNo,
                        IssuerName = issuerName,
                        Last4DigitCardNo = last4DigitCardNo,
                        Scheme = scheme,
                        PreAuthID1 = preAuthId,
                        PreAuthID2 = preAuthId
                    },
                    AdditionalParams = new PreAuthTopUpRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }
                }
            };
            request.CalculateChecksum();
            return await ProcessTransaction<PreAuthResponse>(request.ToJson());
        }

        /// <summary>
        /// Sends a "refund" for the amount with the original transaction reference in Mrn; unlike
        /// void, no invoice number is sent.
        /// </summary>
        public async Task<RefundResponse> RefundAsync(int amount, string originalTransactionId)
        {
            var request = new RefundRequest
            {
                Version = _config.Version,
                Workflow = "CardTransaction",
                TranType = "refund",
                TxnDetails = new RefundRequest.TransactionDetails
                {
                    Amounts = new RefundRequest.TransactionAmounts
                    {
                        Amount = amount
                    },
                    TxnInfo = new RefundRequest.TransactionInfo
                    {
                        Mrn = originalTransactionId
                    },
                    AdditionalParams = new RefundRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }
                }
            };
            request.CalculateChecksum();
            return await ProcessTransaction<RefundResponse>(request.ToJson());
        }
        /// <summary>
        /// Starts a digital-wallet payment: the workflow is "DigitalTransaction" and walletType
        /// becomes the tran type directly, so the value passed has to be one the terminal accepts
        /// as a transaction type.
        /// </summary>
        public async Task<QRCodeResponse> GenerateQRCodeAsync(string walletType, int amount, string merchantReferenceNumber)
        {
            var request = new GenerateQRCodeRequest
            {
                Version = _config.Version,
                Workflow = "DigitalTransaction",
                TranType = walletType,
                TxnDetails = new GenerateQRCodeRequest.TransactionDetails
                {
                    Amounts = new GenerateQRCodeRequest.TransactionAmounts
                    {
                        Amount = amount
                    },
                    TxnInfo = new GenerateQRCodeRequest.TransactionInfo
                    {
                        Mrn = merchantReferenceNumber
                    },
                    AdditionalParams = new GenerateQRCodeRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }
                }
            };
            request.CalculateChecksum();
            return await ProcessTransaction<QRCodeResponse>(request.ToJson());
        }
        /// <summary>
        /// Builds a "DigitalTransaction" request with walletType as tran type, the amount and the
        /// reference, and decodes the reply as a ScanQRResponse.
        /// </summary>
        public async Task<ScanQRResponse> ScanQRCodeAsync(string walletType, string qrCode, int amount, string merchantReferenceNumber)
        {
            var request = new ScanQRCodeRequest
            {
                Version = _config.Version,
                Workflow = "DigitalTransaction",
                TranType = walletType,
                TxnDetails = new ScanQRCodeRequest.TransactionDetails
                {
                    Amounts = new ScanQRCodeRequest.TransactionAmounts
                    {
                        Amount = amount
                    },
                    TxnInfo = new ScanQRCodeRequest.TransactionInfo
                    {
                        Mrn = merchantReferenceNumber
                    },
                    AdditionalParams = new ScanQRCodeRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }
                }
            };
            request.CalculateChecksum();
            return await ProcessTransaction<ScanQRResponse>(request.ToJson());
        }
        /// <summary>
        /// Asks for a wallet transaction's status; transactionId is sent in the Mrn field and
        /// walletType again acts as the tran type.
        /// </summary>
        public async Task<TransactionStatusResponse> CheckTransactionStatusAsync(string walletType, string transactionId, int amount)
        {
            var request = new TransactionStatusRequest
            {
                Version = _config.Version,
                Workflow = "DigitalTransaction",
                TranType = walletType,
                TxnDetails = new TransactionStatusRequest.TransactionDetails
                {
                    Amounts = new TransactionStatusRequest.TransactionAmounts
                    {
                        Amount = amount
                    },
                    TxnInfo = new TransactionStatusRequest.TransactionInfo
                    {
                        Mrn = transactionId
                    },
                    AdditionalParams = new TransactionStatusRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }
                }
            };
            request.CalculateChecksum();
            return await ProcessTransaction<TransactionStatusResponse>(request.ToJson());
        }
        /// <summary>
        /// One-call form of the query that GetChargeAsync starts: the same get_transaction request
        /// with the amount fixed at 100, returning the validated QueryTransactionResponse or null.
        /// </summary>
        public async Task<QueryTransactionResponse> QueryTransactionAsync(string merchantReferenceNumber, string invoiceNo)
        {
            var request = new QueryTransactionRequest
            {
                Version = _config.Version,
                Workflow = "CardTransaction",
                TranType = "get_transaction",
                TxnDetails = new QueryTransactionRequest.TransactionDetails
                {
                    Amounts = new QueryTransactionRequest.TransactionAmounts
                    {
                        Amount = 100
                    },
                    TxnInfo = new QueryTransactionRequest.TransactionInfo
                    {
                        Mrn = merchantReferenceNumber,
                        InvoiceNo = invoiceNo

                    },
                    AdditionalParams = new QueryTransactionRequest.TransactionAdditionalParams
                    {
                        IsQfpay = true
                    }
                },
            };
            request.CalculateChecksum();
            return await ProcessTransaction<QueryTransactionResponse>(request.ToJson());
        }
        /// <summary>
        /// Requests a "settlement" report with ShowDetail false and IsPrint true in the additional
        /// parameters; the amount is fixed at 100 and the reference goes in Mrn.
        /// </summary>
        public async Task<SettlementReportResponse> GetSettlementReportAsync(string merchantReferenceNumber)
        {
            var request = new SettlementReportRequest
            {
                Version = _config.Version,
                Workflow = "CardTransaction",
                TranType = "settlement",
                TxnDetails = new SettlementReportRequest.TransactionDetails{ 
                    Amounts = new SettlementReportRequest.TransactionAmounts
                    {
                        Amount = 100
                    },
                    TxnInfo = new SettlementReportRequest.TransactionInfo
                    {
                        Mrn = merchantReferenceNumber
                    },
                    AdditionalParams = new SettlementReportRequest.TransactionAdditionalParams
                    {
                        ShowDetail = false,
                        IsPrint = true,
                        IsQfpay = true
                    }
                }

            };
            request.CalculateChecksum();
            return await ProcessTransaction<SettlementReportResponse>(request.ToJson());
        }

        /// <summary>
        /// Sends a bare ACK workflow message and decodes the reply as ACKResponse without checksum
        /// validation.
        /// </summary>
        public async Task<ACKResponse> HealthCheckAsync()
        {
            // Written by hand rather than built and serialized like the other requests, so no
            // checksum is calculated for it.
            var json = "{\"workflow\":\"ACK\"}\n";
            // Recorded so that a following ReceiveResultAsync returns "paid" at once instead of
            // reading another reply from the link.
            _currentRequestType = "ACK";
            return await ProcessTransactionNoChecksum<ACKResponse>(json);
        }

        /// <summary>
        /// Replaces the configuration behind Version in every request built afterwards and behind
        /// TerminalId in CalculateMrn; requests already built keep the values they were given.
        /// </summary>
        public void SetConfig(FiservConfig config)
        {
            _config = config;
        }


        /// <summary>
        /// Recomputes the reply's checksum. The right-to-left regex removes the ,"checksum" key
        /// together with its value up to the closing quote, trailing newlines are trimmed, and the
        /// remaining text is hashed with SHA-256 over UTF-8 and written as lowercase hex. For
        /// {"a":1,"checksum":"abc"} followed by a newline, the hashed text is {"a":1}. The
        /// comparison is exact and case-sensitive, so an uppercase checksum, a checksum key placed
        /// first with no leading comma, or a missing checksum fails to match.
        /// </summary>
        private bool ValidateChecksum(string response, string checksum)
        {
            // Define the regular expression pattern to match the checksum value
            string patternChecksum = $"{Regex.Escape(",\"checksum\"")}(.*?){Regex.Escape("\"")}";
           var regex = new Regex(patternChecksum, RegexOptions.RightToLeft);
            
            // Replace the matched checksum value with an empty string
            response = regex.Replace(response, "").TrimEnd('\n');
            
           
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(response));
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    builder.Append(hashBytes[i].ToString("x2"));
                }
                Console.WriteLine("Checksum: " + checksum);
                Console.WriteLine("Calculated checksum: " + builder.ToString());
                return builder.ToString() == checksum;
                
            }
        }

        /// <summary>
        /// Builds a merchant reference from the configured TerminalId followed by the local time as
        /// 12 digits: two each for year, month, day, 24-hour hour, minute and second. Two calls
        /// within the same second on the same terminal therefore return the same value.
        /// </summary>
        public string CalculateMrn()
        {
            return _config.TerminalId + DateTime.Now.ToString("yyMMddHHmmss");
        }
    }

}
