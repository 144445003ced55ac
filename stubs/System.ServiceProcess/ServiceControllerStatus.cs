// Stand-in for the Windows service manager, which these machines lack: see ServiceController.cs.
namespace System.ServiceProcess
{
    /// <summary>
    /// Unlike .NET, this enum has no pending or paused states.
    /// </summary>
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }
}
