using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AxSHDocVw;
using Microsoft.Win32;
using OfflineHost;
using Xunit;

namespace Tests.OfflineHost
{
	public class StartTests
	{
		[Fact]
		public void StartReachesTheWelcomePageAndExitStoresMachinesAndPlacement()
		{
			string machines = Path.Combine(MainWindow.ExeFolder, "Machines.xml");
			File.WriteAllText(machines, "<Machines></Machines>");
			// The URL expected below uses the same port. The finally block clears the variable so
			// that later tests do not inherit it.
			Environment.SetEnvironmentVariable("OFFLINE_WEB_PORT", "8123");
			System.Drawing.Rectangle bounds;
			try
			{
				using (MainWindow window = new MainWindow())
				{
					Assert.True(File.Exists(Path.Combine(window.Get<string>("TEMPLATE_DIR"), "Project.dat")));
					Assert.Equal("http://localhost:8123/Shell.dll?page=offlineWelcome", window.Get<AxWebBrowser>("webBrowser").LocationURL);
					Assert.Equal("", MainWindow.Log);

					// The bounds are taken before exit, because the form is disposed afterwards.
					// Exit must store this width in the registry.
					bounds = window.Form.Bounds;
					window.Call("mnuCloseExit_Click", null, EventArgs.Empty);
					Assert.True(window.Form.IsDisposed);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("OFFLINE_WEB_PORT", null);
			}
			Assert.StartsWith("<?xml", File.ReadAllText(machines));
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Define.REG_ROOT + "\\WindowPlacement"))
				Assert.Equal(bounds.Width, Convert.ToInt32(key.GetValue("Width")));
		}

		[Fact]
		public void AboutShowsTheProgramsFileVersion()
		{
			// DeleteValue with false does not throw when a value is already missing.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\TELBEZO Seldelio Automation\Interact Xpress Manager"))
				foreach (string name in new[] { "Major", "Minor", "SubMinor", "Build" })
					key.DeleteValue(name, false);
			string version = null;
			// The handler reads the label and then sets OK to close the dialog, so the modal call
			// returns.
			using (MainWindow window = new MainWindow())
			using (MainWindow.Answer(dialog => { version = MainWindow.Field<Label>(dialog, "lblProductVersion").Text; dialog.DialogResult = DialogResult.OK; return true; }))
				window.Call("mnuHelpAbout_Click", null, EventArgs.Empty);
			Assert.Equal("1.6", version);
		}

		/// <summary>
		/// GetField does not return private fields of a base class, so the type that declares the
		/// field must be passed.
		/// </summary>
		private static Bitmap PaintBuffer(Control control, Type painter)
		{
			return (Bitmap)painter.GetField("bmDoubleBuffer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(control);
		}

		[Fact]
		public void ResizingAPaintedPanelOrDialogDisposesItsOldPaintBuffer()
		{
			Bitmap[] panel = new Bitmap[2], about = new Bitmap[2];
			using (MainWindow window = new MainWindow())
			{
				Control local = window.Get<Control>("panelLocal");
				// Refresh forces a paint, so a buffer exists before the resize.
				local.Refresh();
				panel[0] = PaintBuffer(local, typeof(GradientPanel));
				local.Width += 20;
				panel[1] = PaintBuffer(local, typeof(GradientPanel));
				using (MainWindow.Answer(dialog =>
				{
					dialog.Refresh();
					about[0] = PaintBuffer(dialog, typeof(GradientFormEx));
					dialog.Width += 20;
					about[1] = PaintBuffer(dialog, typeof(GradientFormEx));
					dialog.DialogResult = DialogResult.OK;
					return true;
				}))
					window.Call("mnuHelpAbout_Click", null, EventArgs.Empty);
			}
			foreach (Bitmap[] buffers in new[] { panel, about })
			{
				Assert.NotSame(buffers[0], buffers[1]);
				// A disposed bitmap no longer reports its size.
				Assert.Throws<ArgumentException>(() => buffers[0].Width);
			}
		}

		[Fact]
		public void AFlashPlayerBelow7StopsStartUpOnTheGetFlashPage()
		{
			Environment.SetEnvironmentVariable("FLASH_PLAYER_VERSION", "6,0,79,0");
			try
			{
				using (MainWindow window = new MainWindow())
				{
					Assert.Contains("bShowGetFlashPage=True", window.Get<AxWebBrowser>("webBrowser").LocationURL);
					Assert.Equal(Helper.GetString(Define.STRINGID_STATUS_FLASHPLAYERNOTINSTALLED), window.Get<StatusBarPanel>("statusBarPanelMessage").Text);
					Assert.False(Directory.Exists(window.Get<string>("TEMPLATE_DIR")));
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("FLASH_PLAYER_VERSION", null);
			}
		}

		[Fact]
		public void AMissingFirmwarePackageGivesMessage5321()
		{
			string package = Path.Combine(MainWindow.ExeFolder, "System Files", "Virtual", "OfflineSystem_1_6_3.bin");
			// The finally block restores the package even when an assertion fails.
			File.Move(package, package + ".away");
			string message = null;
			try
			{
				// The handler is registered before the window exists, because the message box
				// opens during start-up.
				using (MainWindow.Answer(dialog => { message = MainWindow.MessageText(dialog); dialog.DialogResult = DialogResult.OK; return true; }))
				using (MainWindow window = new MainWindow(false))
				{
					MainWindow.PumpUntil(() => message != null);
					Assert.Equal(Helper.GetString(Define.STRINGID_FIRMWAREDOESNOTEXIST), message);
					// Start-up must finish before the window is disposed.
					MainWindow.PumpUntil(() => !window.Get<bool>("m_Initializing"));
				}
			}
			finally
			{
				File.Move(package + ".away", package);
			}
		}
	}
}
