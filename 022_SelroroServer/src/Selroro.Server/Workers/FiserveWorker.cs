/*
 * Sends Fiserv charge requests through one background loop, one at a time. Callers queue a request
 * with its connection details and a TaskCompletionSource, then await that source's task.
 * ExecuteAsync takes each item in turn and builds a new FiservPaymentService for its merchant and
 * terminal. It then connects, reads a first message, sends the charge and reads the charge result.
 * It completes the caller's task with that result. The loop awaits each charge before reading the
 * next item.
 */
using System.Threading.Channels;
using Microsoft.Extensions.Hosting;
using EvveRia;
using PeldeVel.ChargeModels;

namespace Selroro.Server.Workers;

public class FiserveWorker : BackgroundService
{
    /// <summary>
    /// Tuple order is request, IP address, port, merchant id, terminal id, completion source;
    /// writer and reader both deconstruct it in this order.
    /// </summary>
    private readonly Channel<(CreateFiservChargeRequest, string, int, string, string, TaskCompletionSource<FiservChargeResponse>)> _channel;
    private readonly IServiceProvider _serviceProvider;

    public FiserveWorker(IServiceProvider serviceProvider)
    {
        // Unbounded, so WriteAsync never waits for space.
        _channel = Channel.CreateUnbounded<(CreateFiservChargeRequest, string, int, string, string,
            TaskCompletionSource<FiservChargeResponse>)>();
        _serviceProvider = serviceProvider;
    }

    public async Task<FiservChargeResponse> EnqueueChargeAsync(CreateFiservChargeRequest request, string ipAddress,
        int port, string merchantId, string terminalId)
    {
        var tcs = new TaskCompletionSource<FiservChargeResponse>();
        await _channel.Writer.WriteAsync((request, ipAddress, port, merchantId, terminalId, tcs));
        // Stays pending until the loop reaches this item and sets a result.
        return await tcs.Task;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            // On shutdown, ReadAsync throws OperationCanceledException, which ends the loop.
            var (request, ipAddress, port, merchantId, terminalId, tcs) = await _channel.Reader.ReadAsync(stoppingToken);

            FiservPaymentService? fiservService = null;
            try
            {
                fiservService = new FiservPaymentService(merchantId, terminalId);
                await fiservService.ConnectAsync(ipAddress, port);
                // Reads the message that follows connecting; its result is discarded before the
                // charge is sent.
                await fiservService.ReceiveResultAsync();
                await fiservService.CreateChargeAsync(request);
                // This second read is the response to the charge and becomes the caller's result.
                var result = await fiservService.ReceiveResultAsync();
                fiservService.Disconnect();
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                // Failures complete the caller's task normally with status "failed", with the
                // exception message appended after a comma.
                tcs.SetResult(new FiservChargeResponse
                {
                    error = "An error occurred while processing the payment," + ex.Message,
                    status = "failed"
                });
                if (fiservService != null)
                {
                    await fiservService.ReceiveResultAsync();
                    fiservService.Disconnect();
                }
            }
            finally
            {
                if (fiservService != null)
                {
                    await fiservService.ReceiveResultAsync();
                    fiservService.Disconnect();
                }
            }
            fiservService = null;
        }
    }
}
