// Stand-in for PriroBex.Droid's MainActivity: the start of the program (Host.Run does OnCreate's part).
using System;

namespace PriroBex.Droid
{
    public static class Program
    {
        public static void Main()
        {
            Host.Run(() => new PriroBex.Core.App());
        }
    }
}
