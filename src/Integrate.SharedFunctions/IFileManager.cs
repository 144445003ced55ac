/*
 * Declares the folder listing, naming and deletion calls that FileManager implements for its
 * callers.
 */
namespace Integrate.SharedFunctions
{
    public interface IFileManager
    {
        string[] GetDirectories(string path);
        string GetAppnameFromPath(string path);
        void DeleteDirectory(string path, bool recursive);
        void DeleteFile(string path);
    }
}
