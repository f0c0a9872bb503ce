using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FirmwareBinVer;
using Xunit;

namespace Tests.FirmwareBinVer
{
	public class Form1Tests
	{
		private static T Field<T>(Form1 form, string name)
		{
			return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private static string[][] Rows(Form1 form)
		{
			return Field<ListView>(form, "listView1").Items.Cast<ListViewItem>()
				.Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray())
				.OrderBy(r => r[0]).ToArray();
		}

		/// <summary>
		/// A folder with an image of each format, one whose old-format third part is "X" and one
		/// with no version file.
		/// </summary>
		private static string Folder()
		{
			string dir = BinImage.TempFolder();
			BinImage.Write(dir, "new.bin", "buildinc2.dat", BinImage.NewFormat);
			BinImage.Write(dir, "old.bin", "buildinc.dat", BinImage.OldFormat);
			BinImage.Write(dir, "x.bin", "buildinc.dat", "[TELBEZO-PLATFORM-VERSION]\r\n1.4.X.9");
			BinImage.Write(dir, "none.bin", "readme.txt", BinImage.NewFormat);
			File.WriteAllText(Path.Combine(dir, "notes.txt"), "not an image");
			return dir;
		}

		private static void AssertListed(Form1 form)
		{
			// Rows are sorted by name, so the order does not depend on how the folder was read.
			string[][] rows = Rows(form);
			Assert.Equal(2, rows.Length);
			Assert.Equal(new[] { "new.bin", "2.1.0.17", "1.6.3.120" }, rows[0]);
			Assert.Equal(new[] { "old.bin", "1.4.5.9", "1.5.0.1000" }, rows[1]);
		}

		[Fact]
		public void StartListsTheFolderOfTheBox()
		{
			string dir = Folder();
			using (Form1 form = new Form1())
			{
				// The installed folder of a Windows machine stands here for the test's folder.
				Field<FolderBrowserDialog>(form, "m_FolderBrowserDialog").SelectedPath = dir;
				form.Show();
				// Lets the messages queued by Show run before the list is read.
				Application.DoEvents();
				AssertListed(form);
			}
		}

		[Fact]
		public void RefreshListsTheTypedFolderAndIgnoresAnEmptyBox()
		{
			string dir = Folder();
			using (Form1 form = new Form1())
			{
				form.Show();
				Assert.Empty(Rows(form));
				Field<TextBox>(form, "textBox2").Text = dir;
				Field<Button>(form, "button1").PerformClick();
				AssertListed(form);

				// An empty box must leave the earlier listing in place.
				Field<TextBox>(form, "textBox2").Text = "";
				Field<Button>(form, "button1").PerformClick();
				AssertListed(form);
			}
		}

		[Fact]
		public void RefreshLeavesOutImagesThatCannotBeRead()
		{
			string dir = Folder();
			// huge.bin, cut.bin and locked.bin must all be left out, since AssertListed still
			// expects exactly two rows.
			BinImage.Write(dir, "huge.bin", "buildinc2.dat", BinImage.NewFormat, 0xFFFFFFFF);
			string cut = BinImage.Write(dir, "cut.bin", "buildinc2.dat", BinImage.NewFormat);
			// Cut inside the first entry of the files table, as an interrupted copy leaves it.
			File.WriteAllBytes(cut, File.ReadAllBytes(cut).Take(130).ToArray());
			string locked = BinImage.Write(dir, "locked.bin", "buildinc2.dat", BinImage.NewFormat);
			// The stream is opened with FileShare.None and stays open for the whole form block, so
			// locked.bin cannot be opened while the folder is listed.
			using (new FileStream(locked, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
			using (Form1 form = new Form1())
			{
				form.Show();
				Field<TextBox>(form, "textBox2").Text = dir;
				Field<Button>(form, "button1").PerformClick();
				AssertListed(form);
			}
		}

		[Fact]
		public void ResizeDisposesTheOldBuffer()
		{
			using (Form1 form = new Form1())
			{
				form.Show();
				form.Refresh();
				// Field looks only at fields declared on Form1, so the buffer field is read from
				// GradientFormEx, where it is declared.
				FieldInfo buffer = typeof(GradientFormEx).GetField("bmDoubleBuffer", BindingFlags.NonPublic | BindingFlags.Instance);
				Bitmap old = (Bitmap)buffer.GetValue(form);
				form.ClientSize = new Size(300, 200);
				Assert.NotSame(old, buffer.GetValue(form));
				// A disposed bitmap no longer reports its size.
				Assert.Throws<ArgumentException>(() => old.Width);
			}
		}

		[Fact]
		public void BrowseListsTheChosenFolderAndShowsItsPath()
		{
			string dir = Folder();
			using (Form1 form = new Form1())
			{
				form.Show();
				Field<FolderBrowserDialog>(form, "m_FolderBrowserDialog").SelectedPath = dir;
				// A Windows Forms timer ticks on the UI thread, so it still runs while button2's
				// click waits for the modal dialog to close.
				Timer timer = new Timer();
				timer.Interval = 200;
				timer.Tick += delegate
				{
					// Answers the folder dialog with OK on the folder it opened at.
					Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible);
					if (dialog != null && dialog.AcceptButton != null)
					{
						// Stopped before the click so a later tick cannot press the button again.
						timer.Stop();
						dialog.AcceptButton.PerformClick();
					}
				};
				timer.Start();
				Field<Button>(form, "button2").PerformClick();
				// Stopped again in case no tick found a dialog.
				timer.Stop();
				Assert.Equal(dir, Field<TextBox>(form, "textBox2").Text);
				AssertListed(form);
			}
		}

		[Fact]
		public void GetBinFileVersionAReadsTheTextAfterTheMarker()
		{
			string dir = BinImage.TempFolder();
			string path = BinImage.Write(dir, "old.bin", "buildinc.dat", BinImage.OldFormat);
			Assert.Equal("1.4.2.9", Form1.GetBinFileVersionA(path));
			// An empty path, a missing file and a new-format image all give "-1".
			Assert.Equal("-1", Form1.GetBinFileVersionA(""));
			Assert.Equal("-1", Form1.GetBinFileVersionA(Path.Combine(dir, "missing.bin")));
			Assert.Equal("-1", Form1.GetBinFileVersionA(BinImage.Write(dir, "new.bin", "buildinc2.dat", BinImage.NewFormat)));
		}
	}
}
