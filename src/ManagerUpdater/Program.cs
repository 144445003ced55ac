using System;
using System.Threading.Tasks;

namespace ManagerUpdater
{
    class Program
    {
        static async Task Main(string[] args)
        {
            var managerUpdater = new ManagerUpdater();
            var appName = nameof(ManagerUpdater);
            Console.WriteLine("Starting " + appName + " from console");
            await managerUpdater.Start(args);
        }
    }
}
