/*
 * Writes log lines to standard output, each tagged with a level and with the service name and
 * version given at construction.
 */
using System;

namespace Integrate.SharedFunctions
{
    public class Log
    {
        readonly string _service;
        readonly string _version;

        public Log(string service, string version)
        {
            _service = service;
            _version = version;
        }

        public void LogMessage(string source, string message)
        {
            Write("INFO", source, message);
        }

        public void LogError(string source, string message)
        {
            Write("ERROR", source, message);
        }

        public void DebugLogMessage(string source, string message)
        {
            Write("DEBUG", source, message);
        }

        /// <summary>
        /// All three levels share this one format: local time to the second, then the level,
        /// service, version and source, a colon, and the message.
        /// </summary>
        void Write(string level, string source, string message)
        {
            Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level} {_service} {_version} {source} : {message}");
        }
    }
}
