/*
 * Names the three services as string constants, so callers share one spelling of each.
 */
namespace Integrate.SharedSchemas.ServiceManagement
{
    public static class MivabexServices
    {
        public const string Manager = "Manager";
        public const string Integrate = "Integrate";
        public const string ManagerUpdater = "ManagerUpdater";
    }
}
