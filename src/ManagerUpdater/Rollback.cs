/*
 * Restores apps from backup folders, where each subfolder of the backups directory names one app.
 * Only apps that also have a folder under bin are restored, while Cleanup deletes every backup
 * folder.
 */
using System.Linq;
using Integrate.SharedFunctions;

namespace ManagerUpdater
{
    internal class Rollback : ManagerUpdaterProcess
    {
        public Rollback(Log log, IFileManager fileManager, IUpdateHandler updateHandler) : base(log, fileManager, updateHandler)
        {
            FilePaths = FileManager.GetDirectories("C:\\Mivabex\\Backups\\");
        }
    
        internal override void Start()
        {
            // Deferred query, so the bin directory is listed again on each Contains call in the
            // loop below.
            var apps = FileManager.GetDirectories("C:\\Mivabex\\Integrate\\bin\\").Select(p => FileManager.GetAppnameFromPath(p));

            foreach (var backupPath in FilePaths)
            {
                var appName = FileManager.GetAppnameFromPath(backupPath);
                
                RunningLog.DebugLogMessage($"{nameof(Rollback)} : {nameof(Start)}", $"Rolling back {appName}...");
             
                // A backup with no matching bin folder is skipped here but still deleted by
                // Cleanup.
                if(apps.Contains(appName))
                    UpdateHandler.RestoreBackup("C:\\Mivabex\\", appName, "C:\\Mivabex\\Integrate\\bin\\" + appName + "\\");
            }
        }

        internal override void Cleanup()
        {
            foreach (var filepath in FilePaths)
            {
                // The true flag is passed with each backup folder, and the deletion is logged
                // after the call returns.
                FileManager.DeleteDirectory(filepath, true);
                RunningLog.DebugLogMessage($"{nameof(ManagerUpdater)} : {nameof(Cleanup)}", $"Clean up.. Delete folder: {filepath}");
            }
        }
    }
}
