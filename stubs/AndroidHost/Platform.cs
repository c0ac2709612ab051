// Stand-in for PriroBex.Droid's MainActivity.OnCreate and the Android side of Xamarin.Forms: the UI thread and its
// work queue, Forms' platform services, device info, system resources, Application.Properties storage, the init of
// the dependencies and of UserDialogs, then `new App()` and its lifecycle. Commands.cs drives it from stdin.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PriroBex.Droid
{
    public static class Host
    {
        const int QuietMs = 500, MaxSettleMs = 30000;
        static readonly BlockingCollection<(Action Action, bool Quiet)> Queue = new BlockingCollection<(Action, bool)>();
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static Thread _UiThread;
        static int _Pending, _Busy;
        static long _LastActivity;
        static ActivityListener _HttpListener;

        public static readonly string DataFolder = Environment.GetEnvironmentVariable("PRIROBEX_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), ".prirobex-data");

        public static Application App { get; private set; }

        public static bool IsUiThread => Thread.CurrentThread == _UiThread;

        public static void Run(Func<Application> createApp)
        {
            Start(createApp);
            Commands.Run();
        }

        // OnCreate's part on the UI thread, without the command loop.
        public static void Start(Func<Application> createApp)
        {
            Directory.CreateDirectory(DataFolder);
            // HTTP requests in flight are outstanding work: the screen waits for them.
            _HttpListener = new ActivityListener
            {
                ShouldListenTo = source => source.Name == "System.Net.Http",
                Sample = (ref ActivityCreationOptions<ActivityContext> options) => ActivitySamplingResult.PropagationData,
                ActivityStarted = activity => BeginWork(),
                ActivityStopped = activity => EndWork()
            };
            ActivitySource.AddActivityListener(_HttpListener);
            _UiThread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _UiThread.Start();
            Invoke(() => OnCreate(createApp), false);
        }

        static int OnCreate(Func<Application> createApp)
        {
            Device.PlatformServices = new PlatformServices_Android();
            Device.Info = new DeviceInfo_Android();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider_Android>();
            DependencyService.Register<IDeserializer, Deserializer_Android>();
            Dependencies_Android.Register();
            UserDialogs.Instance = new UserDialogs_Android();
            Screen.Init();
            App = createApp();
            App.SendStart();
            return 0;
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (var (action, quiet) in Queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Report(e);
                }
                finally
                {
                    if (!quiet)
                    {
                        Interlocked.Exchange(ref _LastActivity, Clock.ElapsedMilliseconds);
                        Interlocked.Decrement(ref _Pending);
                    }
                }
            }
        }

        // Quiet work (timers, animation ticks, the host's own reads) does not keep the app from settling.
        public static void Post(Action action, bool quiet = false)
        {
            if (!quiet)
                Interlocked.Increment(ref _Pending);
            Queue.Add((action, quiet));
        }

        public static T Invoke<T>(Func<T> func, bool quiet = true)
        {
            if (IsUiThread)
                return func();
            var result = new TaskCompletionSource<T>();
            Post(() =>
            {
                try { result.SetResult(func()); }
                catch (Exception e) { result.SetException(e); }
            }, quiet);
            return result.Task.GetAwaiter().GetResult();
        }

        public static void BeginWork() => Interlocked.Increment(ref _Busy);

        public static void EndWork() => Interlocked.Decrement(ref _Busy);

        // Waits until the UI queue is idle and no work is outstanding (a loading dialog shown counts) for a quiet period.
        public static void Settle()
        {
            long start = Clock.ElapsedMilliseconds, quietSince = start;
            while (Clock.ElapsedMilliseconds - start < MaxSettleMs)
            {
                Thread.Sleep(20);
                long now = Clock.ElapsedMilliseconds;
                ThreadPool.GetMaxThreads(out int max, out _);
                ThreadPool.GetAvailableThreads(out int free, out _);
                if (_Pending > 0 || _Busy > 0 || Screen.Loading != null || ThreadPool.PendingWorkItemCount > 0 || max > free)
                    quietSince = now;
                else if (now - Math.Max(quietSince, Interlocked.Read(ref _LastActivity)) >= QuietMs)
                    return;
            }
        }

        // Android would stop the app; the host shows the exception and goes on.
        public static void Report(Exception e)
        {
            Console.Error.WriteLine(e);
            Note("unhandled exception: " + e.GetType().Name + ": " + e.Message);
        }

        // What the phone would show outside the app (browser, mail app, toasts).
        public static void Note(string text) => Console.WriteLine("* " + text);
    }

    sealed class UiContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => Host.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Host.Invoke(() => { d(state); return 0; }, false);

        public override SynchronizationContext CreateCopy() => this;
    }

    sealed class PlatformServices_Android : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !Host.IsUiThread;

        /// <summary>
        /// The theme is fixed to light in this stub, whereas Xamarin.Forms on Android reports the
        /// device's own dark or light mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Host.Post(action);

        public Ticker CreateTicker() => new Ticker_Android();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return typeof(InputView).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// This stub throws NotSupportedException, unlike Xamarin.Forms on Android, which returns a
        /// store backed by the app's isolated storage, so code that opens Forms' isolated storage
        /// fails here.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// On Android this starts an activity to view the URI; this stub only prints a note on
        /// stdout and opens nothing.
        /// </summary>
        public void OpenUriAction(Uri uri) => Host.Note("open in browser: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback) =>
            Task.Delay(interval).ContinueWith(t => Host.Post(() => { if (callback()) StartTimer(interval, callback); }, true));

        public void QuitApplication() => Host.Note("the app asked to quit");

        /// <summary>
        /// Every native view measures 100 by 20 here, whatever its content or the constraints,
        /// while the Android platform measures the real native view; layouts that depend on a
        /// view's native size come out differently from the phone.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    sealed class Ticker_Android : Ticker
    {
        Timer _Timer;

        protected override void EnableTimer() => _Timer = new Timer(state => Host.Post(() => SendSignals(-1)), null, 16, 16);

        protected override void DisableTimer()
        {
            _Timer?.Dispose();
            _Timer = null;
        }
    }

    sealed class DeviceInfo_Android : DeviceInfo
    {
        public const double Density = 3;

        /// <summary>
        /// The screen is fixed at 1080 by 1920 pixels at density 3, which is 360 by 640 scaled
        /// units; the Android DeviceInfo reads the real display metrics instead.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(1080 / Density, 1920 / Density);

        public override double ScalingFactor => Density;
    }

    sealed class SystemResourcesProvider_Android : ISystemResourcesProvider
    {
        /// <summary>
        /// The system resources are empty here; on Android the provider fills in the Device.Styles
        /// entries such as TitleStyle, so lookups of those keys find nothing in this stub.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    sealed class Deserializer_Android : IDeserializer
    {
        static readonly string FilePath = Path.Combine(Host.DataFolder, "PropertyStore.forms");
        static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            try
            {
                if (File.Exists(FilePath))
                    using (var stream = File.OpenRead(FilePath))
                        return Task.FromResult((IDictionary<string, object>)Serializer.ReadObject(stream));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Could not deserialize properties: " + e.Message);
            }
            return Task.FromResult<IDictionary<string, object>>(null);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            try
            {
                using (var stream = File.Create(FilePath))
                    Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Could not serialize properties: " + e.Message);
            }
            return Task.CompletedTask;
        }
    }
}
