using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Tests.FirmwareBinVer;

namespace Tests.OfflineHost
{
	/// <summary>
	/// The panel stand-in, stubs/panel/panel.py, run with the given options (on 127.0.0.1 unless
	/// they name an --address) and a folder of its own that holds a Root/nk.bin of the given
	/// firmware version (or version file text); the lines it prints are kept.
	/// </summary>
	public sealed class Panel : IDisposable
	{
		public readonly string Address;
		public readonly string Folder;
		private readonly Process m_Process;
		private readonly List<string> m_Lines = new List<string>();

		public Panel(string firmware, params string[] options)
		{
			int at = Array.IndexOf(options, "--address");
			Address = at < 0 ? "127.0.0.1" : options[at + 1];
			Folder = MainWindow.TempFolder();
			Directory.CreateDirectory(Path.Combine(Folder, "Root"));
			BinImage.Write(Path.Combine(Folder, "Root"), "nk.bin", "buildinc.dat", firmware.StartsWith("[") ? firmware : Firmware("2.1.0.17", firmware));
			string script = Path.GetFullPath(Path.Combine(MainWindow.ExeFolder, "../../../../stubs/panel/panel.py"));
			ProcessStartInfo info = new ProcessStartInfo("/usr/bin/python3",
				string.Join(" ", new[] { script, "--address", Address, "--folder", Folder }.Concat(options).Select(a => "\"" + a + "\"")));
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			m_Process = Process.Start(info);
			m_Process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (m_Lines) m_Lines.Add(e.Data); };
			m_Process.BeginOutputReadLine();
			MainWindow.PumpUntil(() => Lines.Contains("ready") || m_Process.HasExited, 20);
			if (m_Process.HasExited)
				throw new InvalidOperationException("The panel stand-in did not start");
		}

		/// <summary>
		/// The text of a firmware image's version file (new format).
		/// </summary>
		public static string Firmware(string platform, string firmware)
		{
			return "[PLATFORM]\r\n" + platform + "\r\n[FIRMWARE]\r\n" + firmware + "\r\n[WINCE_VERSION]\r\n6.0";
		}

		public string[] Lines
		{
			get { lock (m_Lines) return m_Lines.ToArray(); }
		}

		public string PathOf(string name)
		{
			return Path.Combine(Folder, name);
		}

		public void Dispose()
		{
			if (!m_Process.HasExited)
				m_Process.Kill();
			m_Process.WaitForExit();
			Directory.Delete(Folder, true);
		}
	}
}
