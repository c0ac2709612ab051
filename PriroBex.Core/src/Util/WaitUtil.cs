using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace PriroBex.Core.Util
{
    /// <summary>
    /// Measures from Init so that a caller can keep a loading state on screen for at least a given time.
    /// </summary>
    public class WaitUtil : IDisposable
    {
        private readonly Stopwatch _Stopwatch = Stopwatch.StartNew();

        public static WaitUtil Init()
        {
            return new WaitUtil();
        }

        public async Task IfNeededWaitUntil(int milliseconds)
        {
            var left = milliseconds - _Stopwatch.ElapsedMilliseconds;
            if (left > 0)
            {
                await Task.Delay(TimeSpan.FromMilliseconds(left));
            }
        }

        public void Dispose()
        {
            _Stopwatch.Stop();
        }
    }
}
