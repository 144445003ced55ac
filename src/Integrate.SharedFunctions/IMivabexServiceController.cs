/*
 * Declares awaitable stop and start calls, each taking a service name and a timeout in seconds.
 */
using System.Threading.Tasks;

namespace Integrate.SharedFunctions
{
    public interface IMivabexServiceController
    {
        Task StopService(string serviceName, int timeout);
        Task StartService(string serviceName, int timeout);
    }
}
