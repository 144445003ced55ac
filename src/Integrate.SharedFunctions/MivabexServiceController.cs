/*
 * Stops or starts a named service, then polls it once a second until it reports the target status
 * or the timeout in seconds runs out. Both public calls go through ChangeStatus and differ only in
 * the target status and the action they take. The shared cancellation source can end any wait
 * early by cancelling the delay.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

namespace Integrate.SharedFunctions
{
    public class MivabexServiceController : IMivabexServiceController
    {
        readonly Log _log;
        readonly CancellationTokenSource _cancellationTokenSource;

        public MivabexServiceController(Log log, CancellationTokenSource cancellationTokenSource)
        {
            _log = log;
            _cancellationTokenSource = cancellationTokenSource;
        }

        public Task StopService(string serviceName, int timeout)
        {
            return ChangeStatus(serviceName, timeout, ServiceControllerStatus.Stopped, controller => controller.Stop());
        }

        public Task StartService(string serviceName, int timeout)
        {
            return ChangeStatus(serviceName, timeout, ServiceControllerStatus.Running, controller => controller.Start());
        }

        // Waits until the service reports the status, looking once a second; a timeout of 0 waits as long as it takes.
        async Task ChangeStatus(string serviceName, int timeout, ServiceControllerStatus status, Action<ServiceController> change)
        {
            var source = $"{nameof(MivabexServiceController)} : {nameof(ChangeStatus)}";
            var controller = new ServiceController(serviceName);
            try
            {
                // A service that is already in the target status gets no request and goes straight
                // to the success line.
                if (controller.Status != status)
                    change(controller);
            }
            catch (InvalidOperationException ex)
            {
                // A service that cannot be read or changed is logged and skipped, and the task
                // still completes normally.
                _log.LogMessage(source, $"Service {serviceName} passed over: {ex.Message}");
                return;
            }

            for (var seconds = 0; controller.Status != status; seconds++)
            {
                // With a timeout of 3, the status is read at 0, 1, 2 and 3 seconds; then an error
                // is logged and the task completes without throwing.
                if (timeout > 0 && seconds >= timeout)
                {
                    _log.LogError(source, $"Service {serviceName} is not {status} after {timeout} seconds.");
                    return;
                }
                await Task.Delay(1000, _cancellationTokenSource.Token);
                // Status is cached after each read, so Refresh is needed for the next loop check
                // to see a change.
                controller.Refresh();
            }
            _log.LogMessage(source, $"Service {serviceName} is {status}.");
        }
    }
}
