/*
 * Installs updates found as subfolders of the updates directory, where each folder name gives an
 * app. Manager is installed first, then Integrate, then the rest in the order the directories were
 * listed. Cleanup deletes each update folder and the zip file of the same name beside it.
 */
using System.Collections.Generic;
using System.Linq;
using Integrate.SharedFunctions;
using Integrate.SharedSchemas.ServiceManagement;

namespace ManagerUpdater
{
    internal class Update : ManagerUpdaterProcess
    {
        public Update(Log log, IFileManager fileManager, IUpdateHandler updateHandler) : base(log, fileManager, updateHandler)
        {
            FilePaths = fileManager.GetDirectories("C:\\Mivabex\\Updates\\");
        }
    
        internal override void Start()
        {
            // The list is mutable so the two named apps can be taken out once they are handled.
            var appsToUpdate = FilePaths.Select(path => FileManager.GetAppnameFromPath(path)).ToList();
            
            if(appsToUpdate.Contains(MivabexServices.Manager))
            {
                RunningLog.LogMessage($"{nameof(ManagerUpdater)} : {nameof(Start)}", $"Processing updates for {MivabexServices.Manager}.");
                UpdateHandler.InstallService(MivabexServices.Manager);
                RunningLog.LogMessage($"{nameof(ManagerUpdater)} : {nameof(Start)}", $"Updated {MivabexServices.Manager} files.");
                // Removed so the loop below does not install Manager a second time.
                appsToUpdate.Remove(MivabexServices.Manager);
            }

            if(appsToUpdate.Contains(MivabexServices.Integrate))
            {
                RunningLog.LogMessage($"{nameof(ManagerUpdater)} : {nameof(Start)}", $"Processing updates for {MivabexServices.Integrate}.");
                UpdateHandler.InstallService(MivabexServices.Integrate);
                RunningLog.LogMessage($"{nameof(ManagerUpdater)} : {nameof(Start)}", $"Updated {MivabexServices.Integrate} files.");
                // Removed for the same reason, leaving only the other apps for the loop.
                appsToUpdate.Remove(MivabexServices.Integrate);
            }

            // Any remaining apps are installed in the order their folders were returned.
            foreach (var service in appsToUpdate)
            {
                RunningLog.LogMessage($"{nameof(ManagerUpdater)} : {nameof(Start)}", $"Processing updates for {service}.");
                UpdateHandler.InstallService(service);
                RunningLog.LogMessage($"{nameof(ManagerUpdater)} : {nameof(Start)}", $"Updated {service}");
            }
        }

        internal override void Cleanup()
        {
            foreach (var filepath in FilePaths)
            {
                FileManager.DeleteDirectory(filepath, true);
                RunningLog.DebugLogMessage($"{nameof(ManagerUpdater)} : {nameof(Cleanup)}",$"Clean up.. Delete folder: {filepath}");

                // A trailing backslash is trimmed before the extension is added, e.g.
                // "C:\Mivabex\Updates\Foo\" and "C:\Mivabex\Updates\Foo" both give
                // "C:\Mivabex\Updates\Foo.zip".
                string filenameWithExtension = filepath.Substring(filepath.Length - 1) == @"\" ? filepath.Substring(0, filepath.Length - 1) + ".zip" : filepath + ".zip";
                FileManager.DeleteFile(filenameWithExtension);
                RunningLog.DebugLogMessage($"{nameof(ManagerUpdater)} : {nameof(Cleanup)}", $"Clean up.. Delete downloaded file: {filenameWithExtension}");
            }
        }
    }
}
