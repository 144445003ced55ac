// Stand-in for the Windows service manager, which these machines lack: each installed service is a file
// services/<name> in the working folder holding the word Running or Stopped.
using System.IO;

namespace System.ServiceProcess
{
    public class ServiceController
    {
        readonly string _serviceName;
        ServiceControllerStatus? _status;

        public ServiceController(string serviceName)
        {
            _serviceName = serviceName;
        }

        public ServiceControllerStatus Status
        {
            get
            {
                if (_status == null)
                    _status = (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(StatusFile()).Trim());
                return _status.Value;
            }
        }

        public void Start()
        {
            // Sets Running at once, whereas Windows passes through StartPending first.
            File.WriteAllText(StatusFile(), nameof(ServiceControllerStatus.Running));
        }

        public void Stop()
        {
            File.WriteAllText(StatusFile(), nameof(ServiceControllerStatus.Stopped));
        }

        public void Refresh()
        {
            _status = null;
        }

        string StatusFile()
        {
            var path = Path.Combine("services", _serviceName);
            if (!File.Exists(path))
                throw new InvalidOperationException($"Service {_serviceName} was not found on computer '.'.");
            return path;
        }
    }
}
