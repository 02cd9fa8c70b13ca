// Stand-in for the SYSAVIK ecommerce platform: starts SYSAVIKPlatformServer.
// Usage: SYSAVIKPlatform.exe PORT DATAFOLDER PFXFILE (the certificate made by setup.sh, e.g. /tmp/connector-sysavik-platform/platform.pfx)
namespace SYSAVIKPlatform
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            new SYSAVIKPlatformServer(System.Convert.ToInt32(args[0]), args[1], args[2]).run();
        }
    }
}
