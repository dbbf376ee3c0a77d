/*
 * Handles payment methods and the FSCD card terminal. The charge POST lets one request through at
 * a time via a static semaphore, finds the FSCD method in the list loaded at construction, checks
 * it, splits its api id into address, port and terminal id, and runs the terminal exchange through
 * the injected single task processor. The charge GET repeats the same checks and queries one
 * charge by reference. The remaining actions print a payment QR slip on the receipt printers and
 * pass reads, updates, deletes and bulk saves of payment methods through to the payment method
 * service.
 */
#region

using EvveRia;
using PeldeVel.ChargeModels;
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Printing;
using Selroro.Server.Service.Implementation.Payment;
using Selroro.Server.Service.Implementation.Printer;
using Selroro.Server.Workers;

#endregion

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class PaymentMethodAuthController : AuthBaseController
{
    private readonly PaymentMethodService _paymentMethodService;

    private readonly InvoiceRepo _invoiceRepo;
    private readonly UserRepo _userRepo;
    private readonly PrinterService _printerService;
    /// <summary>
    /// Snapshot of payment methods taken in the constructor from Read(true). Both FSCD actions look
    /// the method up here, so a method saved after this instance was built does not appear in its
    /// list.
    /// </summary>
    private readonly List<PaymentMethodModel> _paymentMethods;

    private readonly ISingleTaskProcessor _taskProcessor;
    private readonly ILogger<PaymentMethodAuthController> _logger;

    /// <summary>
    /// Static, so this single count of 1 is shared by every instance of the controller in the
    /// process. It lets at most one FSCD charge POST run at a time.
    /// </summary>
    private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

    public PaymentMethodAuthController(PaymentMethodService paymentMethodService, InvoiceRepo invoiceRepo,
        UserRepo userRepo, PrinterService printerService, ISingleTaskProcessor taskProcessor,
        ILogger<PaymentMethodAuthController> logger)
    {
        _paymentMethodService = paymentMethodService;
        _invoiceRepo = invoiceRepo;
        _userRepo = userRepo;
        _printerService = printerService;
        // Runs on every construction, so each instance reads payment methods from the service
        // before any action runs, including actions that never use the list.
        _paymentMethods = _paymentMethodService.Read(true).payment_method.ToList();
        _taskProcessor = taskProcessor;
        _logger = logger;
    }


    [HttpPost]
    [Route("api/payment/FSCD/charges/charge")]
    public async Task<IActionResult> CreateFiservChargeAsync(CreateFiservChargeRequest request)
    {
        _logger.LogInformation("Starting CreateFiservChargeAsync for request: {@Request}", request);

        // Waits at most one second for the slot. If another charge still holds it, the request
        // gets 429 with a failed body instead of queuing.
        var acquired = await _semaphore.WaitAsync(TimeSpan.FromSeconds(1));
        // This return sits before the try, so the finally that releases the semaphore is not
        // reached when the semaphore was never acquired. Releasing here would let a second charge
        // in alongside the one still holding it.
        if (!acquired)
        {
            _logger.LogWarning("Payment terminal is busy. Request timed out.");
            return StatusCode(StatusCodes.Status429TooManyRequests, new FiservChargeResponse
            {
                error = "The payment terminal is busy",
                status = "failed"
            });
        }

        try
        {
            // The method is matched by the exact code FSCD. Each of the four checks below returns
            // 200 OK with status failed and an error text, rather than an HTTP error code.
            var payment = _paymentMethods.FirstOrDefault(x => x.payment_method_code == "FSCD");

            if (payment == null)
            {
                _logger.LogError("Fiserv payment method not found");
                return Ok(new FiservChargeResponse
                {
                    error = "Fiserv payment is not available",
                    status = "failed"
                });
            }

            if (!payment.is_integrated)
            {
                _logger.LogError("Fiserv integration is not activated");
                return Ok(new FiservChargeResponse
                {
                    error = "Fiserv integration is not activated",
                    status = "failed"
                });
            }

            if (string.IsNullOrEmpty(payment.api_id))
            {
                _logger.LogError("Fiserv API ID is not available");
                return Ok(new FiservChargeResponse
                {
                    error = "Fiserv api id is not available",
                    status = "failed"
                });
            }

            if (string.IsNullOrEmpty(payment.api_key))
            {
                _logger.LogError("Fiserv API key is not available");
                return Ok(new FiservChargeResponse
                {
                    error = "Fiserv api key is not available",
                    status = "failed"
                });
            }

            // The api_id is read as three colon-separated parts: address, port and terminal id.
            // For example, host:9000:T1 gives ip host, port 9000 and terminal T1. Fewer than three
            // parts, or a port that int.Parse rejects, throws here and ends in the outer catch
            // with a 500.
            var split = payment.api_id.Split(':');
            var ip = split[0];
            var port = split[1];
            var terminalId = split[2];
            // The API key and the parsed parts are packed into one request object. The lambda
            // below reads its identity and connection fields from that object, not from these
            // locals.
            var x = new FiservPaymentRequest(request, terminalId, payment.api_key, ip, int.Parse(port));
            _logger.LogInformation("Processing payment request for terminal {TerminalId} at {IpAddress}:{Port}",
                terminalId, ip, port);

            // The terminal exchange runs through the single task processor, with x passed in as
            // param. The lambda turns its own connect, charge and receive errors into a failed
            // response, so those come back as a result rather than as an exception.
            var result = await _taskProcessor.ProcessTaskAsync(async (FiservPaymentRequest param) =>
            {
                FiservPaymentService evveRia = null;
                try
                {
                    evveRia = new FiservPaymentService(param.merchant_id, param.terminal_id);

                    // A false result from ConnectAsync returns a failed response before any charge
                    // is sent; the finally still disconnects.
                    var isConnected = await evveRia.ConnectAsync(param.ip_address, param.port);
                    if (!isConnected)
                    {
                        _logger.LogError("Failed to connect to payment terminal. IP: {IpAddress}, Port: {Port}", param.ip_address, param.port);
                        return new FiservChargeResponse
                        {
                            error = "Connecting to payment terminal failed, please check your terminal and try again",
                            status = "failed"
                        };
                    }

                    // The charge is sent first and the result is then awaited. The terminal's
                    // response is returned as is, whatever its status.
                    await evveRia.CreateChargeAsync(param);
                    var chargeResponse = await evveRia.ReceiveResultAsync();

                    _logger.LogInformation("Charge response received: {@ChargeResponse}", chargeResponse);
                    return chargeResponse;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error occurred during Fiserv payment processing");
                    return new FiservChargeResponse
                    {
                        error = $"An error occurred while processing the payment: {ex.Message}",
                        status = "failed"
                    };
                }
                finally
                {
                    // evveRia stays null if construction throws, so the null check keeps this
                    // finally from throwing on that path; on every other path the connection is
                    // closed.
                    evveRia?.Disconnect();
                }
            }, x);

            _logger.LogInformation("CreateFiservChargeAsync completed successfully");
            // Any response from the lambda, including a failed one, is returned with 200 OK. The
            // log line above is written whether or not the charge succeeded.
            return Ok(result);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unexpected error in CreateFiservChargeAsync");
            return StatusCode(StatusCodes.Status500InternalServerError, new FiservChargeResponse
            {
                error = "An unexpected error occurred",
                status = "failed"
            });
        }
        finally
        {
            // Reached only after the semaphore was acquired: on success, on the early returns
            // inside the try, and after the 500. This lets the next charge start.
            _semaphore.Release();
            _logger.LogInformation("Semaphore released");
        }
    }

    [HttpGet]
    [Route("api/payment/FSCD/charges/charge")]
    public async Task<IActionResult> GetFiservChargeAsync([FromQuery(Name = "ref_id")] string refId,
        [FromQuery(Name = "payment_source_charge_ref")] string paymentSourceChargeRef)
    {
        // Both query values are required. A missing or empty one returns 200 OK with a failed body
        // before any payment method is looked up.
        if (string.IsNullOrEmpty(refId))
            return Ok(new FiservChargeResponse
            {
                error = "Ref id is required",
                status = "failed"
            });

        if (string.IsNullOrEmpty(paymentSourceChargeRef))
            return Ok(new FiservChargeResponse
            {
                error = "Payment source charge ref is required",
                status = "failed"
            });

        var request = new GetFiservChargeRequest
        {
            ref_id = refId, payment_source_charge_ref = paymentSourceChargeRef
        };


        // Same FSCD lookup and checks as the charge POST, but this route takes no semaphore, so it
        // can reach the terminal while a charge is running.
        var payment = _paymentMethods.FirstOrDefault(x => x.payment_method_code == "FSCD");
        if (payment == null)
            return Ok(new FiservChargeResponse
            {
                error = "Fiserv payment is not available",
                status = "failed"
            });

        if (!payment.is_integrated)
            return Ok(new FiservChargeResponse
            {
                error = "Fiserv integration is not activated",
                status = "failed"
            });

        if (string.IsNullOrEmpty(payment.api_id))
            return Ok(new FiservChargeResponse
            {
                error = "Fiserv api id is not available",
                status = "failed"
            });

        if (string.IsNullOrEmpty(payment.api_key))
            return Ok(new FiservChargeResponse
            {
                error = "Fiserv api key is not available",
                status = "failed"
            });

        // Same address:port:terminal split as the POST. It sits outside the try below, so a
        // malformed api_id throws out of the action instead of becoming a failed body.
        var split = payment.api_id.Split(':');
        var ip = split[0];
        var port = split[1];
        var terminalId = split[2];
        FiservPaymentService evveRia = null;
        // Any exception from connecting or fetching is replaced by one generic failed message, and
        // the terminal is disconnected in the finally.
        try
        {
            // Here the service is built from the terminal id and the API key, whereas the charge
            // POST builds it from the merchant and terminal ids carried in its request object.
            evveRia = new FiservPaymentService(terminalId, payment.api_key);
            await evveRia.ConnectAsync(ip, int.Parse(port));
            var result = await evveRia.GetChargeAsync(request);
            return Ok(result);
        }
        catch (Exception)
        {
            return Ok(new FiservChargeResponse
            {
                error = "An error occurred while retrieving the charge information",
                status = "failed"
            });
        }
        finally
        {
            evveRia?.Disconnect();
        }
    }


    [HttpPost]
    [Route("api/payment/print-dynamic-payment-qrcode")]
    public int PrintDynamicPaymentQrCode(PrintDynamicPaymentQrCodeRequest request)
    {
        // The invoice and user are read by the ids in the request. A missing invoice is tolerated:
        // covers and ref code become empty and the open time falls back to DateTime.Now. The
        // operator name falls back to an empty string only when the user's name is null.
        var invoice = _invoiceRepo.Read(request.invoice_id);
        var user = _userRepo.Read(request.user_id);
        var oprName = user.name ?? "";
        var covers = invoice?.pax.ToString() ?? "";
        var refCode = invoice?.ref_id ?? "";
        var openDateTime = invoice?.datetime_open ?? DateTime.Now;
        var qrCodeContent = request.payment_qr_code_text;
        // The payment name is printed in upper case; for example, qr pay becomes QR PAY.
        var paymentName = request.payment_name.ToUpper();
        var paymentAmount = request.due_amount;
        var printer = new PaymentQRCodeSlip(oprName, qrCodeContent, openDateTime, paymentName, paymentAmount, refCode,
            covers);
        // The slip is printed once on each printer in the receipt printer selection. The action
        // returns 1 whether zero or many printers were listed.
        var selectedPrinter = _printerService.FindReceiptPrinter();
        foreach (var p in selectedPrinter.printer) printer.Print(p.printer_name);

        return 1;
    }

    [HttpGet]
    [Route("api/payment/method/disabled")]
    public PaymentMethodModels ReadDisabledMethods()
    {
        var result = _paymentMethodService.ReadDisabled();
        return result;
    }

    [HttpGet]
    [Route("api/payment/method")]
    public PaymentMethodModels Read()
    {
        // Reads with false, unlike the constructor's snapshot, which uses true.
        var result = _paymentMethodService.Read(false);
        return result;
    }

    [HttpGet]
    [Route("api/payment/method/{id}")]
    public object Get(string id)
    {
        // A non-numeric id such as abc returns the number 0 instead of a model, which the object
        // return type allows. A numeric id returns whatever Read(int) gives.
        var paymentMethodId = 0;
        if (int.TryParse(id, out paymentMethodId))
        {
            var entity = _paymentMethodService.Read(paymentMethodId);
            return entity;
        }

        return 0;
    }

    [HttpPost]
    [Route("api/payment/method")]
    public PaymentMethodModel UpdateOnly(PaymentMethodModel m)
    {
        // The whole model is handed to Process, and the model it returns is sent back.
        return _paymentMethodService.Process(m);
    }

    [HttpDelete]
    [Route("api/payment/method/{id}")]
    public PaymentMethodModel Delete(string id)
    {
        // A non-numeric id skips the service and returns an empty model whose error is filled from
        // the FailedToDelete code. A numeric id returns the service's result as is.
        var result = new PaymentMethodModel();
        var paymentMethodId = 0;
        if (int.TryParse(id, out paymentMethodId))
        {
            result = _paymentMethodService.Delete(paymentMethodId);
            return result;
        }

        result.error = Interfaces.ErrorHelper.Select(Interfaces.ErrorCode.FailedToDelete);
        return result;
    }

    [HttpPost]
    [Route("api/payment/method/bulk")]
    public int Save(PaymentMethodModels ms)
    {
        // The whole collection goes to Save, and its integer result is returned unchanged.
        return _paymentMethodService.Save(ms);
    }
}
