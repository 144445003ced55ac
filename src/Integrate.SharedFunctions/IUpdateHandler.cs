/*
 * Declares installing a service's update and restoring an app's folder from its backup.
 */
namespace Integrate.SharedFunctions
{
    public interface IUpdateHandler
    {
        void InstallService(string serviceName);
        void RestoreBackup(string mivabexPath, string appName, string installPath);
    }
}
