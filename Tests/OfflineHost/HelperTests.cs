using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using OfflineHost;
using Xunit;

namespace Tests.OfflineHost
{
	public class HelperTests
	{
		static HelperTests()
		{
			// Init reads the language file beside the exe.
			Assert.NotNull(MainWindow.ExeFolder);
			Assert.True(Helper.Init());
		}

		[Fact]
		public void GetStringGivesTheLanguageFilesText()
		{
			Assert.Equal("Are you sure you want to delete project {0}?", Helper.GetString(Define.STRINGID_DELETEPROMPT));
		}

		[Fact]
		public void CompareVersionsOrdersDottedPartsAndPutsUnknownVersionsLowest()
		{
			string unavailable = Helper.GetString(Define.STRINGID_UNAVAILABLE);
			Assert.True(Helper.CompareVersions("1.10", "1.9") > 0);
			Assert.True(Helper.CompareVersions("1.6.3", "1.7") < 0);
			Assert.Equal(0, Helper.CompareVersions("1.6", "1.6.0"));
			Assert.True(Helper.CompareVersions("-1", "0.1") < 0);
			Assert.True(Helper.CompareVersions(unavailable, "1.5") < 0);
			Assert.True(Helper.CompareVersions("1.5", "") > 0);
			Assert.True(Helper.CompareVersions(1, 6, 3, 1, 6, 0) > 0);
			Assert.True(Helper.CompareVersions(1, 5, 9, 1, 6, 0) < 0);
		}

		[Fact]
		public void GetProjectAutonameGivesAFreeNameBesideATakenOne()
		{
			string dir = MainWindow.TempFolder();
			string taken = Path.Combine(dir, "Line 4.lrp");
			Assert.Equal(taken, Helper.GetProjectAutoname(taken));
			File.WriteAllText(taken, "");
			string free = Helper.GetProjectAutoname(taken);
			Assert.Equal(dir, Path.GetDirectoryName(free));
			Assert.False(File.Exists(free));
			Assert.EndsWith(".lrp", free);
		}

		[Fact]
		public void ValidateProjectNameRefusesWithItsOwnMessages()
		{
			string dir = MainWindow.TempFolder();
			File.WriteAllText(Path.Combine(dir, "Taken.lrp"), "");
			List<string> messages = new List<string>();
			using (MainWindow.Answer(dialog => { messages.Add(MainWindow.MessageText(dialog)); dialog.DialogResult = DialogResult.OK; return false; }))
			{
				Assert.False(Helper.ValidateProjectName("", ""));
				Assert.False(Helper.ValidateProjectName(new string('a', 65), ""));
				Assert.False(Helper.ValidateProjectName("a/b", ""));
				Assert.False(Helper.ValidateProjectName("Taken", dir));
				Assert.True(Helper.ValidateProjectName("Taken", ""));
				Assert.True(Helper.ValidateProjectName("Free", dir));
			}
			Assert.Equal(new[] {
				Helper.GetString(Define.STRINGID_PROJECTNAMEEMPTY),
				string.Format(Helper.GetString(Define.STRINGID_PROJECTNAMETOOLONG), Define.PROJECT_MAX_LENGTH),
				string.Format(Helper.GetString(Define.STRINGID_PROJECTNAMEINVALIDCHAR), Define.PROJECT_INVALID_CHARS),
				Helper.GetString(Define.STRINGID_PROJECTNAMEEXISTS) }, messages);
		}

		[Fact]
		public void MungledBytesReadBackAsTheText()
		{
			string text = "<sys.reboot username='U' password='P' />";
			byte[] bytes = Helper.GetMungledBytes(text);
			Assert.NotEqual(System.Text.Encoding.ASCII.GetBytes(text), bytes);
			Assert.Equal(text, Helper.GetUnmungledString(bytes, bytes.Length));
		}
	}
}
