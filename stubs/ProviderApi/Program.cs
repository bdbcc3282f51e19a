using System;

namespace ProviderApi
{
    internal static class Program
    {
        /// <summary>
        /// ProviderApi [port]: serves until Enter is pressed (port 5080 by default).
        /// </summary>
        private static void Main(string[] args)
        {
            using (var server = new ApiServer(args.Length > 0 ? int.Parse(args[0]) : 5080))
            {
                server.Start();
                Console.WriteLine($"API stand-in at {server.ApiUrl}, location at {server.LocationUrl}, probe at {server.Root}/");
                Console.WriteLine("Press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}
