using System;
using System.IO;
using PriroBex.Core;
using PriroBex.Droid;

namespace PriroBex.Tests
{
    /// <summary>
    /// The app in this process, as the Android host stand-in starts it (platform services, dependencies, new App()),
    /// with a data folder of its own and its server setting on a closed loopback port, so no request leaves the machine.
    /// </summary>
    public static class AppRun
    {
        static readonly Lazy<App> Started = new Lazy<App>(() =>
        {
            Environment.SetEnvironmentVariable("PRIROBEX_DATA", Path.Combine(Path.GetTempPath(), "prirobex-test-" + Guid.NewGuid().ToString("N")));
            Environment.SetEnvironmentVariable("PRIROBEX_SERVER", "http://127.0.0.1:9");
            Host.Start(() => new App());
            return (App)Host.App;
        });

        public static App App => Started.Value;

        /// <summary>Runs code on the app's UI thread, as the app's own code runs.</summary>
        public static T OnUi<T>(Func<T> func)
        {
            _ = Started.Value;
            return Host.Invoke(func, false);
        }
    }
}
