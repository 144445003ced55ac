/*
 * Checks ManagerUpdater end to end. Each test lays out a fresh folder tree from path=content
 * strings and runs the program with one argument. It then asserts on the exit code, the standard
 * output, the resulting files, and the Running or Stopped word in each services file. The tests
 * cover install, rollback, no argument, check and runs without administrator rights.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ManagerUpdater.Tests
{
    // Each test runs the built ManagerUpdater.exe under mono in a temp folder that plays the C: drive.
    public class ManagerUpdaterTests
    {
        /// <summary>
        /// Forward slashes let Path.Combine nest these paths under the temp root, which is where
        /// the program's backslash paths land after ToLocalPath.
        /// </summary>
        const string Bin = "C:/Mivabex/Integrate/bin/";
        const string Updates = "C:/Mivabex/Updates/";
        const string Backups = "C:/Mivabex/Backups/";
        static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ManagerUpdater.exe");

        [Fact]
        public void InstallReplacesAppsManagerFirstAndKeepsBackups()
        {
            // Worker/dropped.dll has no counterpart in the update, Agent has an update but no
            // install folder, and Manager's update nests a lib folder. Each update folder also has
            // a zip beside it.
            var root = Lay("services/Manager=Running", "services/Integrate=Running", "services/Worker=Running",
                Bin + "Manager/app.exe=old", Bin + "Integrate/app.exe=old", Bin + "Worker/app.exe=old", Bin + "Worker/dropped.dll=old",
                Bin + "ManagerUpdater/ManagerUpdater.exe=old", Updates + "Agent/app.exe=new", Updates + "Agent.zip=zip",
                Updates + "Integrate/app.exe=new", Updates + "Integrate.zip=zip", Updates + "Manager/lib/app.dll=new", Updates + "Manager.zip=zip",
                Updates + "Worker/app.exe=new", Updates + "Worker.zip=zip");

            var output = Run(root, "mono", Exe + " -install");

            Assert.Equal("new", Read(root, Bin + "Manager/lib/app.dll"));
            Assert.Equal("new", Read(root, Bin + "Worker/app.exe"));
            Assert.Equal("new", Read(root, Bin + "Agent/app.exe"));
            // The install folder is replaced rather than merged, so a file that the update lacks
            // is gone from the install but still kept in the backup.
            Assert.False(File.Exists(Path.Combine(root, Bin + "Worker/dropped.dll")));
            Assert.Equal("old", Read(root, Backups + "Manager/app.exe"));
            Assert.Equal("old", Read(root, Backups + "Worker/dropped.dll"));
            // Updates must end empty, with the zips removed as well.
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(root, Updates)));
            var manager = output.IndexOf("Processing updates for Manager.");
            var integrate = output.IndexOf("Processing updates for Integrate.");
            // InRange requires Manager's line to be found and to come no later than Integrate's;
            // the Agent and Worker lines must both come after Integrate's.
            Assert.InRange(manager, 0, integrate);
            Assert.InRange(output.IndexOf("Processing updates for Agent."), integrate, int.MaxValue);
            Assert.InRange(output.IndexOf("Processing updates for Worker."), integrate, int.MaxValue);
            Assert.Equal("Running", Read(root, "services/Manager"));
            Assert.Equal("Stopped", Read(root, "services/Integrate"));
            Assert.Equal("Stopped", Read(root, "services/Worker"));
        }

        [Fact]
        public void InstallThatFailsRestartsManagerAndExitsWithError()
        {
            var root = Lay("services/Manager=Running", Bin + "Manager/app.exe=old");

            // With no Updates folder the install throws. The exception name must reach standard
            // output and the exit code must be 1, while Manager keeps running.
            Assert.Contains("DirectoryNotFoundException", Run(root, "mono", Exe + " -install", 1));

            Assert.Equal("Running", Read(root, "services/Manager"));
        }

        [Fact]
        public void RollbackRestoresInstalledAppsAndEmptiesBackups()
        {
            // Removed has a backup but no install folder, so rollback must not create one.
            var root = Lay(Bin + "Manager/app.exe=new", Bin + "Manager/added.dll=new", Backups + "Manager/app.exe=old", Backups + "Removed/app.exe=old");

            Run(root, "mono", Exe + " -rollback");

            Assert.Equal("old", Read(root, Bin + "Manager/app.exe"));
            // Restoring replaces the whole folder, so added.dll, which the backup lacks, is gone.
            Assert.False(File.Exists(Path.Combine(root, Bin + "Manager/added.dll")));
            Assert.False(Directory.Exists(Path.Combine(root, Bin + "Removed")));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(root, Backups)));
        }

        [Fact]
        public void StartWithoutArgumentsLogsAndTouchesNoService()
        {
            var root = Lay("services/Manager=Running", "services/Integrate=Running", Bin + "Manager/app.exe=old", Bin + "Integrate/app.exe=old");

            Assert.Contains("Run arguments not provided", Run(root, "mono", Exe));

            Assert.Equal("Running", Read(root, "services/Manager"));
            Assert.Equal("Running", Read(root, "services/Integrate"));
        }

        [Theory]
        [InlineData("mono", "", "-check", 1, "No update or backup files found")]
        [InlineData("setpriv", "--reuid=65534 --regid=65534 --clear-groups mono", "-install", 0, "Application does not have administrator rights")]
        public void StartChecksStopBeforeAnyUpdate(string command, string asUser, string args, int exitCode, string message)
        {
            var root = Lay("services/Manager=Running", Bin + "Manager/app.exe=old", Updates + "Manager/app.exe=new");

            // The second row runs mono through setpriv under a different user and group id with
            // supplementary groups cleared. It expects the rights message together with exit code
            // 0.
            Assert.Contains(message, Run(root, command, $"{asUser} {Exe} {args}", exitCode));

            // In both rows the installed file and the staged update must stay unchanged.
            Assert.Equal("old", Read(root, Bin + "Manager/app.exe"));
            Assert.Equal("new", Read(root, Updates + "Manager/app.exe"));
        }

        /// <summary>
        /// Each entry is split on '=', so neither the path nor the content may contain one. A new
        /// Guid folder keeps every call apart from the others.
        /// </summary>
        static string Lay(params string[] files)
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            foreach (var file in files)
            {
                var parts = file.Split('=');
                var path = Path.Combine(root, parts[0]);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, parts[1]);
            }
            return root;
        }

        static string Run(string root, string command, string args, int exitCode = 0)
        {
            // Only standard output is redirected. It is read to the end before WaitForExit, so a
            // full pipe cannot stall the child process.
            var start = new ProcessStartInfo(command, args) { WorkingDirectory = root, UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(exitCode, process.ExitCode);
                return output;
            }
        }

        static string Read(string root, string file)
        {
            return File.ReadAllText(Path.Combine(root, file));
        }
    }
}
