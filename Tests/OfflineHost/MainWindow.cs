using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using OfflineHost;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.OfflineHost
{
	/// <summary>
	/// formMain as Main creates it, run from the exe's folder and shown, so that the window
	/// manager activates it and its start-up runs; its fields and handlers reached as the window
	/// reaches them, and its dialogs answered through the open form.
	/// </summary>
	public sealed class MainWindow : IDisposable
	{
		[DllImport("__Internal")]
		private static extern int mono_runtime_set_main_args(int argc, string[] argv);

		public static readonly string ExeFolder = AppDomain.CurrentDomain.BaseDirectory;

		static MainWindow()
		{
			// The program finds its files beside its exe (Application.StartupPath, argv[0]).
			mono_runtime_set_main_args(1, new[] { Path.Combine(ExeFolder, "OfflineHost.exe") });
			Environment.SetEnvironmentVariable("OFFLINEHOST_BROADCAST", "127.0.0.1");
			// One test process runs many windows, whose network callbacks hold pool threads.
			ThreadPool.SetMinThreads(64, 64);
		}

		public readonly formMain Form;
		public readonly string ProjectFolder;

		public MainWindow() : this(true)
		{
		}

		public MainWindow(bool waitForStart)
		{
			ProjectFolder = TempFolder();
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Define.REG_ROOT))
				key.SetValue(Define.REG_PROJECTPATH, ProjectFolder);
			File.Delete(LogFile);
			Form = new formMain();
			Form.Show();
			if (waitForStart)
				PumpUntil(() => !Get<bool>("m_Initializing"));
		}

		public static string LogFile
		{
			get { return Path.Combine(ExeFolder, Define.LOG_FILE); }
		}

		public static string Log
		{
			get { return File.Exists(LogFile) ? File.ReadAllText(LogFile) : ""; }
		}

		public static string TempFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "offlinehost-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		public T Get<T>(string name)
		{
			return (T)Member(name).GetValue(Form);
		}

		public void Set(string name, object value)
		{
			Member(name).SetValue(Form, value);
		}

		private static FieldInfo Member(string name)
		{
			return typeof(formMain).GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
		}

		public object Call(string method, params object[] args)
		{
			MethodInfo info = typeof(formMain).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
				.First(m => m.Name == method && m.GetParameters().Length == args.Length);
			return info.Invoke(Form, args);
		}

		/// <summary>
		/// Runs the window's messages until done holds.
		/// </summary>
		public static void PumpUntil(Func<bool> done, int seconds = 60)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done())
			{
				if (DateTime.Now > end)
					throw new TimeoutException("The window did not get there in time");
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		/// <summary>
		/// Answers each dialog that opens over the window while the returned timer runs: answer
		/// gets the open form and tells whether it has answered it.
		/// </summary>
		public static System.Windows.Forms.Timer Answer(Func<Form, bool> answer)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
				if (dialog != null && answer(dialog))
					timer.Stop();
			};
			timer.Start();
			return timer;
		}

		/// <summary>
		/// A field of an open dialog or of another object.
		/// </summary>
		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
		}

		/// <summary>
		/// A modified date as the project lists show it.
		/// </summary>
		public static string Shown(DateTime utc)
		{
			return utc.ToLocalTime().ToString("MM/dd/yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The text of a message box.
		/// </summary>
		public static string MessageText(Form messageBox)
		{
			FieldInfo text = messageBox.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			return text == null ? null : (string)text.GetValue(messageBox);
		}

		public void Dispose()
		{
			// Closed as the Close menu's Exit closes it.
			if (!Form.IsDisposed)
			{
				Form.Close();
				PumpUntil(() => Form.IsDisposed);
			}
		}
	}
}
