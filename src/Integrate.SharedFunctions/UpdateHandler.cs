/*
 * Installs a service by backing up its current install folder and then copying its staged update
 * into place, and restores an app folder from that backup. Each copy replaces the whole target
 * folder rather than merging into it.
 */
using System.IO;

namespace Integrate.SharedFunctions
{
    public class UpdateHandler : IUpdateHandler
    {
        const string MivabexPath = "C:\\Mivabex\\";
        readonly Log _log;

        // The services are stopped and started by the caller, which hands the controller in.
        public UpdateHandler(IMivabexServiceController serviceController, Log log)
        {
            _log = log;
        }

        public void InstallService(string serviceName)
        {
            var installPath = MivabexPath + "Integrate\\bin\\" + serviceName + "\\";
            // The backup is taken only if an install folder exists, and it is taken before the
            // update overwrites that folder.
            if (Directory.Exists(FileManager.ToLocalPath(installPath)))
                ReplaceDirectory(installPath, MivabexPath + "Backups\\" + serviceName + "\\");
            ReplaceDirectory(MivabexPath + "Updates\\" + serviceName + "\\", installPath);
        }

        public void RestoreBackup(string mivabexPath, string appName, string installPath)
        {
            ReplaceDirectory(mivabexPath + "Backups\\" + appName + "\\", installPath);
        }

        void ReplaceDirectory(string sourcePath, string targetPath)
        {
            var source = FileManager.ToLocalPath(sourcePath);
            var target = FileManager.ToLocalPath(targetPath);
            _log.DebugLogMessage($"{nameof(UpdateHandler)} : {nameof(ReplaceDirectory)}", $"Replacing {target} with the files of {source}.");

            // The source is listed before anything is deleted, so a missing source throws
            // DirectoryNotFoundException and the target is left as it was.
            var files = Directory.GetFiles(source, "*", SearchOption.AllDirectories);
            if (Directory.Exists(target))
                Directory.Delete(target, true);
            Directory.CreateDirectory(target);
            foreach (var file in files)
            {
                // Keeps each file's path below the source: Updates/Manager/lib/app.dll lands at
                // Integrate/bin/Manager/lib/app.dll. Both paths end in a separator, so the join
                // stays exact.
                var copy = target + file.Substring(source.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }
    }
}
