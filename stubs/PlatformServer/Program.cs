// Stand-in for the platform API: starts PlatformServer. Usage: PlatformServer.exe PORT DATAFOLDER
namespace PlatformStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            new PlatformServer(System.Convert.ToInt32(args[0]), args[1]).run();
        }
    }
}
