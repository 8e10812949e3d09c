// The phone stand-in (no Android device or emulator is to be had here): one main thread with its
// SynchronizationContext, timers and alarms, the GPS fix and the network country the user sets, the
// granted permissions and the open dialog. It starts the head's MainLauncher activity; stubs/Device and
// the tests drive it with the commands of DESIGN.md (Screen.cs prints the screen and finds what to tap).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;

public static partial class Phone
{
	// One a run of the app: what the app awaited before it was ended does not come back
	class MainThreadContext : SynchronizationContext
	{
		public override void Post(SendOrPostCallback d, object state)
		{
			if (this == context)
				Phone.Post(() => d(state));
		}

		public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
	}

	class Timer : IDisposable
	{
		public System.Threading.Timer Zegar;
		public bool Odwolany;
		public void Dispose() { Odwolany = true; Zegar.Dispose(); lock (timers) timers.Remove(this); }
	}

	class Dialog
	{
		public string Title, Message;
		public string[] Buttons;
		public Action<string> Answer;
	}

	static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
	static readonly List<Timer> timers = new List<Timer>();
	static readonly List<Dialog> dialogs = new List<Dialog>();
	static Thread main;
	static MainThreadContext context;
	static int busy;
	static Activity activity;
	static Xamarin.Forms.Application application;
	static bool paused;

	public static bool Crashed { get; private set; }
	public static bool OnMainThread => Thread.CurrentThread == main;
	internal static XDocument Manifest { get; private set; }

	/// <summary>The fix the phone reports (`gps LAT LON SPEED`), null when location is off.</summary>
	public static Position Gps { get; set; }
	/// <summary>The network country the SIM reports (`country CC`).</summary>
	public static string Country { get; set; } = "pl";

	static string PermissionsFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ".phone-permissions");

	internal static bool IsGranted(string permission) => File.Exists(PermissionsFile) && File.ReadAllLines(PermissionsFile).Contains(permission);

	/// <summary>Starts the head's MainLauncher activity, with dataFolder as the app's LocalApplicationData.</summary>
	public static void Start(Assembly head, string dataFolder)
	{
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder);
		Directory.CreateDirectory(dataFolder);
		Manifest = XDocument.Load(Path.Combine(Path.GetDirectoryName(head.Location), "AndroidManifest.xml"));
		if (main == null)
		{
			main = new Thread(Loop) { IsBackground = true, Name = "main" };
			main.Start();
		}
		Crashed = false;
		paused = false;
		context = new MainThreadContext();
		var launcher = head.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
		Run(() =>
		{
			Android.App.Application.Context = new Android.App.Application();
			activity = (Activity)Activator.CreateInstance(launcher);
			activity.PerformCreate();
		});
	}

	/// <summary>Ends the app as Android ends its process: timers, alarms, dialogs and subscriptions go.</summary>
	public static void Quit()
	{
		if (activity != null && !paused && !Crashed)
			Home();
		Stop();
		typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static)?.Invoke(null, null);
		activity = null;
		application = null;
		context = null;
	}

	static void Stop()
	{
		lock (timers)
			foreach (var timer in timers.ToList())
				timer.Dispose();
		lock (dialogs)
			dialogs.Clear();
		while (queue.TryTake(out _))
			Interlocked.Decrement(ref busy);
	}

	static void Loop()
	{
		foreach (var action in queue.GetConsumingEnumerable())
		{
			try
			{
				SynchronizationContext.SetSynchronizationContext(context);
				action();
			}
			catch (Exception e)
			{
				Crash(e);
			}
			finally
			{
				Interlocked.Decrement(ref busy);
			}
		}
	}

	internal static void Crash(Exception e)
	{
		Console.WriteLine("app crashed: " + e);
		Crashed = true;
		Stop();
	}

	internal static void Post(Action action)
	{
		if (Crashed)
			return;
		Interlocked.Increment(ref busy);
		queue.Add(action);
	}

	/// <summary>Runs on the main thread and waits for it; an exception that escapes the app crashes it.</summary>
	internal static void Run(Action action)
	{
		if (OnMainThread)
		{
			action();
			return;
		}
		var done = new ManualResetEventSlim();
		Post(() => { try { action(); } finally { done.Set(); } });
		while (!done.Wait(50) && !Crashed) { }
	}

	/// <summary>Calls back on the main thread after the delay, again each time the callback returns true.</summary>
	internal static IDisposable Schedule(TimeSpan delay, Func<bool> callback)
	{
		var timer = new Timer();
		timer.Zegar = new System.Threading.Timer(_ => Post(() =>
		{
			if (timer.Odwolany)
				return;
			if (callback())
				timer.Zegar.Change(delay, Timeout.InfiniteTimeSpan);
			else
				timer.Dispose();
		}));
		lock (timers)
			timers.Add(timer);
		timer.Zegar.Change(delay, Timeout.InfiniteTimeSpan);
		return timer;
	}

	/// <summary>Waits until the main thread has had nothing to do for a moment.</summary>
	public static void Settle()
	{
		for (int quiet = 0; quiet < 4; Thread.Sleep(50))
			quiet = Volatile.Read(ref busy) == 0 ? quiet + 1 : 0;
	}

	internal static void Shown(Xamarin.Forms.Application app) => application = app;

	internal static void ShowDialog(string title, string message, string[] buttons, Action<string> answer)
	{
		lock (dialogs)
			dialogs.Add(new Dialog { Title = title, Message = message, Buttons = buttons, Answer = answer });
	}

	// The system's permission dialog; its answer comes back through the activity's OnRequestPermissionsResult
	internal static void RequestPermissions(Activity from, string[] permissions, int requestCode)
	{
		ShowDialog("Zezwolić aplikacji na dostęp do lokalizacji tego urządzenia?", null, new[] { "Allow", "Deny" }, answer =>
		{
			var granted = answer == "Allow";
			var stored = File.Exists(PermissionsFile) ? File.ReadAllLines(PermissionsFile).ToList() : new List<string>();
			stored.RemoveAll(permissions.Contains);
			if (granted)
				stored.AddRange(permissions);
			File.WriteAllLines(PermissionsFile, stored);
			from.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => granted ? Permission.Granted : Permission.Denied).ToArray());
		});
	}

	/// <summary>The app to the background (OnSleep).</summary>
	public static void Home()
	{
		Run(() => { paused = true; activity.PerformPause(); });
	}

	/// <summary>Back to the foreground (OnResume).</summary>
	public static void Open()
	{
		Run(() => { paused = false; activity.PerformResume(); });
	}

	/// <summary>The hardware back button: the page may consume it, else the app leaves the screen.</summary>
	public static void Back()
	{
		Run(() =>
		{
			if (!application.MainPage.SendBackButtonPressed())
				Home();
		});
	}

	/// <summary>Runs one command line of DESIGN.md and returns what it prints.</summary>
	public static string Command(string line)
	{
		var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || Crashed)
			return Crashed ? "app crashed\n" : "";
		try
		{
			switch (words[0])
			{
				case "screen": return Screen();
				case "tap": return Tap(line.Trim().Substring(4).Trim());
				case "type": return Type(line.Trim().Substring(4).Trim());
				case "back": Back(); break;
				case "home": Home(); break;
				case "open": Open(); break;
				case "gps":
					Gps = words[1] == "off" ? null : new Position(Number(words[1]), Number(words[2].Split(' ')[0])) { Speed = Number(words[2].Split(' ')[1]) };
					break;
				case "country": Country = words[1]; break;
				case "wait": Thread.Sleep(TimeSpan.FromSeconds(Number(words[1]))); break;
				default: return "unknown command: " + words[0];
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentOutOfRangeException || e is FormatException)
		{
			return "usage: " + words[0] + " (see README)";
		}
		Settle();
		return "";
	}

	static double Number(string text) => double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
}
