/*
 * Builds a minimal 32-bit PE DLL in memory whose single .rsrc section holds one version resource,
 * then writes it to the path. Node and Text encode the VS_VERSION_INFO tree; Write wraps it in a
 * three-level resource directory and prepends DOS, COFF, optional and section headers.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Tests.OfflineHost
{
	/// <summary>
	/// Writes a tiny PE file whose only content is a version resource (US English, Unicode:
	/// \StringFileInfo\040904B0) holding a ProductName and a FileVersion, as a driver DLL has.
	/// </summary>
	public static class DriverDll
	{
		public static void Write(string path, string productName, string fileVersion)
		{
			byte[] fixedInfo = new byte[52];
			BitConverter.GetBytes(0xFEEF04BDu).CopyTo(fixedInfo, 0);
			// The version tree is built first because its byte length goes into the resource data
			// entry.
			byte[] version = Node("VS_VERSION_INFO", fixedInfo, 52, 0,
				Node("StringFileInfo", new byte[0], 0, 1,
					Node("040904B0", new byte[0], 0, 1, Text("ProductName", productName), Text("FileVersion", fileVersion))));

			// The resource section: type 16 (RT_VERSION), name 1, language 0x409, its data entry.
			MemoryStream rsrc = new MemoryStream();
			BinaryWriter r = new BinaryWriter(rsrc);
			// Each level is a 16-byte directory header with one ID entry plus an 8-byte entry, 24
			// bytes, so levels sit at 0x18, 0x30 and the data entry at 0x48; the high bit marks a
			// subdirectory.
			foreach (uint[] entry in new[] { new uint[] { 16, 0x80000018 }, new uint[] { 1, 0x80000030 }, new uint[] { 0x409, 0x48 } })
			{
				r.Write(new byte[14]);
				r.Write((ushort)1);
				r.Write(entry[0]);
				r.Write(entry[1]);
			}
			// The 16-byte data entry ends at 0x58, and the section is mapped at RVA 0x1000.
			r.Write(0x1000u + 0x58);
			r.Write((uint)version.Length);
			r.Write(0L);
			r.Write(version);

			MemoryStream pe = new MemoryStream();
			BinaryWriter w = new BinaryWriter(pe);
			w.Write(Encoding.ASCII.GetBytes("MZ"));
			w.Write(new byte[0x3A]);
			// e_lfanew at 0x3C points to the PE signature at 0x40.
			w.Write(0x40);
			w.Write(Encoding.ASCII.GetBytes("PE\0\0"));
			w.Write((ushort)0x14C);
			w.Write((ushort)1);
			w.Write(new byte[12]);
			w.Write((ushort)224);
			w.Write((ushort)0x2102);
			byte[] optional = new byte[224];
			BitConverter.GetBytes((ushort)0x10B).CopyTo(optional, 0);
			// Data directories start at 92 + 4; the resource directory is index 2, 96 + 2*8 = 112.
			BitConverter.GetBytes(16).CopyTo(optional, 92);
			BitConverter.GetBytes(0x1000).CopyTo(optional, 112);
			BitConverter.GetBytes((int)rsrc.Length).CopyTo(optional, 116);
			w.Write(optional);
			w.Write(Encoding.ASCII.GetBytes(".rsrc\0\0\0"));
			w.Write((int)rsrc.Length);
			w.Write(0x1000);
			w.Write((int)rsrc.Length);
			w.Write(0x200);
			w.Write(new byte[12]);
			w.Write(0x40000040);
			// Headers end at 0x160; zeros pad to the 0x200 raw-data offset.
			w.Write(new byte[0x200 - pe.Length]);
			w.Write(rsrc.ToArray());
			File.WriteAllBytes(path, pe.ToArray());
		}

		private static byte[] Text(string key, string value)
		{
			// The value length counts UTF-16 characters including the terminator: "1.0" gives 4.
			return Node(key, Encoding.Unicode.GetBytes(value + "\0"), value.Length + 1, 1);
		}

		/// <summary>
		/// wLength, wValueLength, wType, the key, the value and the children, each 4-byte aligned.
		/// </summary>
		private static byte[] Node(string key, byte[] value, int valueLength, int type, params byte[][] children)
		{
			MemoryStream node = new MemoryStream();
			BinaryWriter w = new BinaryWriter(node);
			// wLength is patched with the finished node's size.
			w.Write((ushort)0);
			w.Write((ushort)valueLength);
			w.Write((ushort)type);
			w.Write(Encoding.Unicode.GetBytes(key + "\0"));
			foreach (byte[] part in new[] { value }.Concat(children))
			{
				// Alignment is from the node's start, so an empty value still pads after the key.
				w.Write(new byte[(4 - node.Length % 4) % 4]);
				w.Write(part);
			}
			byte[] bytes = node.ToArray();
			BitConverter.GetBytes((ushort)bytes.Length).CopyTo(bytes, 0);
			return bytes;
		}
	}
}
