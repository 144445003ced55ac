/*
 * Runs one update or rollback of the installed apps: it checks for administrator rights and a
 * non-empty argument list, stops every app found under the bin directory, then runs the chosen
 * process and restarts the Manager service. The log, service controller, update handler and file
 * manager are built once in the constructor, and the controller shares this class's cancellation
 * token source. Start calls the process's Start and then its Cleanup. Stop cancels that token and
 * ends the process through Environment.Exit, so no code after a Stop call runs.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Integrate.SharedFunctions;
using Integrate.SharedSchemas.ServiceManagement;

namespace ManagerUpdater
{
    class ManagerUpdater
    {
        readonly Log _log;
        readonly IMivabexServiceController _serviceController;   
        readonly IUpdateHandler _updateHandler;
        readonly IFileManager _fileManager;
        /// <summary>
        /// Handed to the service controller and cancelled in Stop just before the process exits.
        /// </summary>
        readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        internal ManagerUpdater()
        {
            // The log is tagged with the file version of the running assembly.
            _log = new Log(MivabexServices.ManagerUpdater, FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion);
            _serviceController = new MivabexServiceController(_log,_cancellationTokenSource);   
            _updateHandler = new UpdateHandler(_serviceController, _log);
            _fileManager = new FileManager(_log);

            _log.LogMessage($"{nameof(ManagerUpdater)} : {nameof(ManagerUpdater)}", "Mivabex System Update in progress...");
        }
    
        internal async Task Start(string[] args)
        {
            if (!HasAdministratorRights())
            {
                _log.LogError($"{nameof(ManagerUpdater)} : {nameof(Start)}","Application does not have administrator rights, please contact the site administrator.");
                // Environment.Exit inside Stop ends the process here, so the argument check below
                // never runs without rights.
                Stop();
            }

            if (args.Length == 0)
            {
                _log.LogError($"{nameof(ManagerUpdater)} : {nameof(Start)}", "Run arguments not provided, shutting down.");
                Stop();
            }

            _log.LogMessage($"{nameof(ManagerUpdater)} : {nameof(Start)}",$"Manager Updater process started with args: {string.Join(", ",args)}");
            try
            {
                // Each subdirectory of bin counts as one app, and all of them are stopped before
                // any files are touched; only Manager is started again below.
                var appsToStop = _fileManager.GetDirectories("C:\\Mivabex\\Integrate\\bin\\").Select(p => _fileManager.GetAppnameFromPath(p)).ToArray();
                await StopServices(appsToStop);   

                ManagerUpdaterProcess process = null;
                // The case guards are tested in order, so if both flags are given, -install wins;
                // with neither flag the throw is caught below, which restarts Manager and exits
                // with code 1.
                switch (true)
                {
                    case true when args.Contains("-install"):
                        process = new Update(_log, _fileManager, _updateHandler);
                        break;
                    case true when args.Contains("-rollback"):
                        process = new Rollback(_log, _fileManager, _updateHandler);
                        break;
                    default:
                        throw new Exception("No update or backup files found, exiting...");
                }

                process.Start();
                // Cleanup runs only if Start returned without throwing, so a failed process keeps
                // its source folders.
                process.Cleanup();
                await StartService(MivabexServices.Manager);
            }
            catch (Exception ex)
            {
                _log.LogError($"{nameof(ManagerUpdater)} : {nameof(Start)}", $"Unknown exception thrown when attempting operation. Args {args}. Exception {ex}.");
                // Manager is restarted even after a failure so it is not left stopped, and the
                // exit code 1 marks the failure.
                await StartService(MivabexServices.Manager);
                Stop(1);
            }
            
            Stop();
        }
    
        void Stop(int exitCode = 0)
        {
            _log.LogMessage($"{nameof(ManagerUpdater)} : {nameof(Stop)}", $"Stopping {MivabexServices.ManagerUpdater}.");
            _cancellationTokenSource.Cancel();
            Environment.Exit(exitCode);
        }

        async Task StopServices(string[] services)
        {
            foreach (string service in services)
            {
                // Services are stopped one at a time, and each stop is awaited before the next
                // begins.
                await _serviceController.StopService(service, 0);
            }
        }

        async Task StartService(string service)
        {
            await _serviceController.StartService(service,60);
        }
  
        /// <summary>
        /// True only when the current Windows identity is in the built-in Administrators role.
        /// </summary>
        bool HasAdministratorRights()
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
