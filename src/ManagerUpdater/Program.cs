/*
 * Console entry point that builds a ManagerUpdater and awaits Start with the command-line
 * arguments.
 */
using System;
using System.Threading.Tasks;

namespace ManagerUpdater
{
    class Program
    {
        static async Task Main(string[] args)
        {
            var managerUpdater = new ManagerUpdater();
            Console.WriteLine("Starting " + nameof(ManagerUpdater) + " from console");
            await managerUpdater.Start(args);
        }
    }
}
