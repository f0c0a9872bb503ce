using System;
using System.IO;
using System.Text;

namespace Tests.FirmwareBinVer
{
	/// <summary>
	/// Writes small WinCE .bin images: signature, image start and length, then records of
	/// address/length/checksum, one of length 84 holding the ROM header, one holding the files
	/// table with the file's name and text, and an ending record.
	/// </summary>
	public static class BinImage
	{
		public const string NewFormat = "[PLATFORM]\r\n2.1.0.17\r\n[FIRMWARE]\r\n1.6.3.120\r\n[WINCE_VERSION]\r\n6.0";
		public const string OldFormat = "[TELBEZO-PLATFORM-VERSION]\r\n1.4.2.9";

		public static string Write(string folder, string fileName, string versionFile, string text, uint numFiles = 1)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(Encoding.ASCII.GetBytes("B000FF\n"));
			w.Write(0x80000000u);
			w.Write(0x3000u);

			// The ROM header: nummods 0, numfiles as given.
			byte[] romhdr = new byte[84];
			BitConverter.GetBytes(numFiles).CopyTo(romhdr, 48);
			Record(w, 0x80000000, romhdr);

			// Files table (one entry of 28 bytes), then the name, then the text.
			byte[] name = Encoding.ASCII.GetBytes(versionFile + "\0");
			byte[] body = Encoding.ASCII.GetBytes(text + "\0");
			MemoryStream data = new MemoryStream();
			BinaryWriter d = new BinaryWriter(data);
			d.Write(0u); d.Write(0); d.Write(0); d.Write((uint)body.Length); d.Write((uint)body.Length);
			d.Write(0x1000u + 28);
			d.Write(0x1000u + 28 + (uint)name.Length);
			d.Write(name);
			d.Write(body);
			Record(w, 0x80001000, data.ToArray());
			Record(w, 0x80002000, new byte[4]);
			Record(w, 0, new byte[0]);

			string path = Path.Combine(folder, fileName);
			File.WriteAllBytes(path, ms.ToArray());
			return path;
		}

		private static void Record(BinaryWriter w, uint address, byte[] data)
		{
			w.Write(address);
			w.Write((uint)data.Length);
			w.Write(address == 0 ? 0u : 1u);
			w.Write(data);
		}

		public static string TempFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "bins-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}
	}
}
