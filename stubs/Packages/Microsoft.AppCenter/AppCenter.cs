// Stand-in for the Microsoft.AppCenter package: Start only logs that telemetry is off.
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Console.Error.WriteLine("AppCenter.Start (stand-in, nothing sent): " + string.Join(", ", services.Select(s => s.Name)));
        }
    }
}
