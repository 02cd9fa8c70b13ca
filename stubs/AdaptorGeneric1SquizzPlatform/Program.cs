// Stand-in for the platform API: starts SquizzPlatformServer. Usage: AdaptorGeneric1SquizzPlatform.exe PORT DATAFOLDER
namespace AdaptorGeneric1SquizzPlatform
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            new SquizzPlatformServer(System.Convert.ToInt32(args[0]), args[1]).run();
        }
    }
}
