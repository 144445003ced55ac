/*
 * Base for the update and rollback steps: it holds the shared log, file manager and update
 * handler, plus FilePaths, which each subclass fills in its constructor and reads in both Start
 * and Cleanup.
 */
using Integrate.SharedFunctions;

namespace ManagerUpdater
{
    internal abstract class ManagerUpdaterProcess
    {
        protected readonly IFileManager FileManager;
        protected readonly Log RunningLog;
        protected readonly IUpdateHandler UpdateHandler;
        protected string[] FilePaths;

        internal abstract void Start();
        internal abstract void Cleanup();
 
        protected ManagerUpdaterProcess(Log runningLog, IFileManager fileManager, IUpdateHandler updateHandler)
        {
            FileManager = fileManager;
            RunningLog = runningLog;
            UpdateHandler = updateHandler;
        }
    }
}
