// Stand-in of Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android is not to be had here):
// Forms.Init gives Forms the phone's services, FormsAppCompatActivity loads the app and passes the
// activity's pause and resume to it.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static void Init(Context activity, Bundle bundle)
		{
			Device.PlatformServices = new PhonePlatformServices();
			DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
			// As on Android, an alert is built on the main thread only: elsewhere it ends the app
			MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Forms), Page.AlertSignalName, (page, args) =>
			{
				if (!Phone.OnMainThread)
					Phone.Crash(new InvalidOperationException("Can't create handler inside thread that has not called Looper.prepare()"));
				else
					Phone.ShowDialog(args.Title, args.Message, args.Accept == null ? new[] { args.Cancel } : new[] { args.Accept, args.Cancel }, answer => args.SetResult(answer == args.Accept));
			});
		}
	}

	class PhoneSystemResources : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();
	}

	class PhonePlatformServices : IPlatformServices
	{
		public bool IsInvokeRequired => !Phone.OnMainThread;
		public string RuntimePlatform => Device.Android;
		/// <summary>
		/// This stub always answers Light, whereas Forms on Android reports the device's current
		/// theme.
		/// </summary>
		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);
		public void StartTimer(TimeSpan interval, Func<bool> callback) => Phone.Schedule(interval, callback);
		public System.Reflection.Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 14;
				case NamedSize.Large: return 22;
				default: return 18;
			}
		}

		public string GetHash(string input) => GetMD5Hash(input);

		public string GetMD5Hash(string input)
		{
			using (var md5 = MD5.Create())
				return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
		}

		public Color GetNamedColor(string name) => Color.Default;
		/// <summary>
		/// This stub throws here, so any Forms animation fails, whereas on Android it returns a
		/// ticker that drives animations.
		/// </summary>
		public Ticker CreateTicker() => throw new NotSupportedException("the text screen has no animations");
		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
		public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
		public void OpenUriAction(Uri uri) => throw new NotSupportedException();
		public void QuitApplication() => Phone.Quit();
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : Activity
	{
		Application application;

		public static int TabLayoutResource { get; set; }
		public static int ToolbarResource { get; set; }

		protected void LoadApplication(Application application)
		{
			this.application = application;
			Phone.Shown(application);
			application.SendStart();
		}

		protected override void OnPause() => application?.SendSleep();
		protected override void OnResume() => application?.SendResume();
	}
}
