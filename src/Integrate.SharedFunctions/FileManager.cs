/*
 * Wraps folder listing, naming and deletion so that each path first goes through ToLocalPath,
 * which lets the same backslash paths work on any platform. Deleting a file or folder that is
 * missing logs a debug line through the shared Log instead of throwing.
 */
using System.IO;

namespace Integrate.SharedFunctions
{
    public class FileManager : IFileManager
    {
        readonly Log _log;

        public FileManager(Log log)
        {
            _log = log;
        }

        // Windows paths such as C:\Mivabex\ are written with backslashes; elsewhere they resolve under the working folder.
        internal static string ToLocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        public string[] GetDirectories(string path)
        {
            return Directory.GetDirectories(ToLocalPath(path));
        }

        /// <summary>
        /// Trims the trailing separator first, because GetFileName takes only what follows the last
        /// separator; C:\Mivabex\Integrate\bin\Manager\ therefore yields Manager.
        /// </summary>
        public string GetAppnameFromPath(string path)
        {
            return Path.GetFileName(ToLocalPath(path).TrimEnd(Path.DirectorySeparatorChar));
        }

        public void DeleteDirectory(string path, bool recursive)
        {
            path = ToLocalPath(path);
            // If recursive is false and the folder still holds entries, Directory.Delete throws.
            if (Directory.Exists(path))
                Directory.Delete(path, recursive);
            else
                _log.DebugLogMessage($"{nameof(FileManager)} : {nameof(DeleteDirectory)}", $"No folder {path} to delete.");
        }

        public void DeleteFile(string path)
        {
            path = ToLocalPath(path);
            if (File.Exists(path))
                File.Delete(path);
            else
                _log.DebugLogMessage($"{nameof(FileManager)} : {nameof(DeleteFile)}", $"No file {path} to delete.");
        }
    }
}
