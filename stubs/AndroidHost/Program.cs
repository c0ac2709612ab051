// Stand-in for 006_PriroBexDroid's MainActivity: the start of the program (Host.Run does OnCreate's part).
using System;

namespace PriroBex.Droid
{
    public static class Program
    {
        public static void Main()
        {
#if PRIROBEX_APP
            Host.Run(() => new PriroBex.Core.App());
#else
            // TODO: App.cs does not compile yet; define PRIROBEX_APP in AndroidHost.csproj when it does.
            Console.Error.WriteLine("PriroBex.Core's App does not compile yet.");
#endif
        }
    }
}
