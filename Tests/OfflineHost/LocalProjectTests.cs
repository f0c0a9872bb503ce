using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AxSHDocVw;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using NJFLib.Controls;
using OfflineHost;
using Xunit;

namespace Tests.OfflineHost
{
	/// <summary>
	/// The jobs of the local project list, each driven through formMain's own handlers, on the
	/// engine, COMM Server and browser stand-ins.
	/// </summary>
	public class LocalProjectTests
	{
		/// <summary>
		/// Public is included too, so a lookup finds the member whatever its access.
		/// </summary>
		private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		private static readonly string Designer = "Shell.dll?page=mainFrameset";
		private static readonly string Welcome = "Shell.dll?page=offlineWelcome";
		private readonly List<string> messages = new List<string>();

		#region Helpers

		/// <summary>
		/// Clicks the dialog's button once the answering timer's tick is over, so that a message
		/// box the click opens is answered too.
		/// </summary>
		private static void Press(Form dialog, string button)
		{
			dialog.BeginInvoke(new MethodInvoker(MainWindow.Field<Button>(dialog, button).PerformClick));
		}

		/// <summary>
		/// Answers each dialog once it is set up (its Activated has run), as the user would; message
		/// boxes are noted and answered OK unless answer takes them.
		/// </summary>
		private System.Windows.Forms.Timer Reply(Func<Form, bool> answer)
		{
			return MainWindow.Answer(dialog =>
			{
				// A dialog without this field, such as a message box, counts as ready at once. One
				// that has it is passed over until its Activated handler has run.
				FieldInfo ready = dialog.GetType().GetField("m_AlreadyActivated", Private);
				if (ready != null && !(bool)ready.GetValue(dialog))
					return false;
				string text = MainWindow.MessageText(dialog);
				if (text != null)
					messages.Add(text);
				// Only message boxes are closed with OK here. A form that answer leaves alone and
				// that shows no message text stays open.
				if (!answer(dialog) && text != null)
					dialog.DialogResult = DialogResult.OK;
				return false;
			});
		}

		private static void Toolbar(MainWindow w, string button)
		{
			w.Call("toolBarLocal_ButtonClick", w.Get<ToolBar>("toolBarLocal"), new ToolBarButtonClickEventArgs(w.Get<ToolBarButton>(button)));
		}

		private static void Menu(MainWindow w, string handler)
		{
			w.Call(handler, null, EventArgs.Empty);
		}

		private static ListView List(MainWindow w)
		{
			return w.Get<ListView>("listViewLocalProjectList");
		}

		private static ListViewItem Select(MainWindow w, string name)
		{
			// Every other row is deselected, so SelectedItems[0] is the named row. It throws when
			// no row has that name.
			foreach (ListViewItem item in List(w).Items)
				item.Selected = item.Text == name;
			return List(w).SelectedItems[0];
		}

		private static string[] Row(ListViewItem item)
		{
			return item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
		}

		private static string[] Row(MainWindow w, string name)
		{
			// Throws unless exactly one row has that name.
			return Row(List(w).Items.Cast<ListViewItem>().Single(i => i.Text == name));
		}

		private static string Url(MainWindow w)
		{
			return w.Get<AxWebBrowser>("webBrowser").LocationURL;
		}

		private static string Lrp(MainWindow w, string name)
		{
			return Path.Combine(w.ProjectFolder, name + ".lrp");
		}

		private static string WorkingFolder(string name)
		{
			// Each project has its own folder in the temp folder, with the working copy in
			// .working below it.
			return Path.Combine(Path.GetTempPath(), "Interact Xpress Manager", name, ".working");
		}

		/// <summary>
		/// Removes what an earlier run may have left of a project in the temp folder: a working
		/// copy left there would be offered for recovery.
		/// </summary>
		private static void Forget(string name)
		{
			// The whole project folder goes, not only .working, so nothing of an earlier run is
			// left to recover.
			string dir = Path.GetDirectoryName(WorkingFolder(name));
			if (Directory.Exists(dir))
				Directory.Delete(dir, true);
		}


		/// <summary>
		/// The ModifiedDate that MakeProject writes ('2020-01-02 03:04:05'), read as UTC, so rows
		/// can be matched against MainWindow.Shown(Saved).
		/// </summary>
		private static readonly DateTime Saved = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);

		/// <summary>
		/// SQL on a database file, through an HMI module of the engine, as the program runs it.
		/// </summary>
		private static string Sql(string db, string sql)
		{
			StringBuilder result;
			Assert.True(Engine.Call_DAT_ExecuteSQL(db, sql, out result));
			return result.ToString();
		}

		/// <summary>
		/// One engine serves every test of the class. Sql runs through it, both to build project
		/// databases and to read them.
		/// </summary>
		private static readonly HMISystemModModule Engine = LoadEngine();

		private static HMISystemModModule LoadEngine()
		{
			HMISystemModModule engine = new HMISystemModModule();
			string dir = MainWindow.TempFolder();
			engine.LoadLibrary(dir, "Tests", dir, dir);
			return engine;
		}

		/// <summary>
		/// The Project row of a .lrp's Project.dat, as XML.
		/// </summary>
		private static string ProjectRow(string lrp)
		{
			string dir = MainWindow.TempFolder();
			// Every entry is extracted into a fresh temp folder, and then only Project.dat is
			// queried. The result is XML with one attribute a column, as the asserts on it expect.
			using (ZipInputStream zip = new ZipInputStream(File.OpenRead(lrp)))
				for (ZipEntry entry; (entry = zip.GetNextEntry()) != null; )
					using (FileStream file = File.Create(Path.Combine(dir, entry.Name)))
						zip.CopyTo(file);
			return Sql(Path.Combine(dir, "Project.dat"), "SELECT * FROM Project;");
		}

		/// <summary>
		/// A project file as a panel's manager leaves it: firmware "1.5" keeps the older layout
		/// (the project version in SystemVersion.UserVersion), a later one marks SystemVersion -1.
		/// </summary>
		private static string MakeProject(MainWindow w, string name, string firmware, int major, int minor)
		{
			Forget(name);
			string dir = MainWindow.TempFolder();
			foreach (string file in Define.PROJECT_FILENAMES)
				File.WriteAllBytes(Path.Combine(dir, file), new byte[0]);
			// The extra ".0" gives the third part when firmware has only two: "1.5" splits to
			// 1,5,0 and "1.6.3" to 1,6,3,0, where the fourth part is not used.
			string[] fw = (firmware + ".0").Split('.');
			// Only exactly "1.5" takes the older layout. Any other firmware, such as "9.0.1",
			// takes the later one.
			bool older = firmware == "1.5";
			string system = "CREATE TABLE System (ModifiedDate TEXT); INSERT INTO System VALUES ('2020-01-02 03:04:05');";
			// With ("Older", "1.5", 1, 2) the row reads SystemVersion 1, UserVersion 2,
			// ProjectVersion 1.2, firmware 1.5.0. With ("Later", "1.6.3", 3, 4) it reads
			// SystemVersion -1, UserVersion 0, ProjectVersion 3.4, firmware 1.6.3.
			Sql(Path.Combine(dir, "Project.dat"), system + "CREATE TABLE Project (Name TEXT, SystemVersion INTEGER, UserVersion INTEGER, ProjectVersion1 INTEGER, ProjectVersion2 INTEGER, FirmwareVersion1 INTEGER, FirmwareVersion2 INTEGER, FirmwareVersion3 INTEGER);"
				+ string.Format("INSERT INTO Project VALUES ('{0}', {1}, {2}, {3}, {4}, {5}, {6}, {7});", name, older ? major : -1, older ? minor : 0, major, minor, fw[0], fw[1], fw[2]));
			Sql(Path.Combine(dir, "UserAdmin.dat"), system);
			using (ZipOutputStream zip = new ZipOutputStream(File.Create(Lrp(w, name))))
				foreach (string file in Define.PROJECT_FILENAMES)
				{
					zip.PutNextEntry(new ZipEntry(file));
					byte[] bytes = File.ReadAllBytes(Path.Combine(dir, file));
					zip.Write(bytes, 0, bytes.Length);
				}
			return Lrp(w, name);
		}

		private static void Refresh(MainWindow w)
		{
			Menu(w, "menuItemLocalRefresh_Click");
		}

		/// <summary>
		/// Opens the project of that name by a double-click on its row, closing any other first.
		/// </summary>
		private void Open(MainWindow w, string name)
		{
			Select(w, name);
			using (Reply(dialog => false))
				w.Call("listViewLocalProjectList_DoubleClick", null, EventArgs.Empty);
			// The C# literal holds two backslashes, so the title reads "Local:" then two
			// backslashes and the name.
			Assert.Equal("Interact Xpress Manager - Local:\\\\" + name, w.Form.Text);
		}

		/// <summary>
		/// Types a new label into the selected row's edit box (F2) and presses Enter.
		/// </summary>
		private void Rename(MainWindow w, string name, string newName)
		{
			Select(w, name);
			w.Call("listViewLocalProjectList_KeyUp", null, new KeyEventArgs(Keys.F2));
			// The label edit box is private to ListView, so it is reached by reflection.
			object items = typeof(ListView).GetField("item_control", Private).GetValue(List(w));
			TextBox box = MainWindow.Field<TextBox>(items, "edit_text_box");
			Assert.True(box.Visible);
			box.Text = newName;
			using (Reply(dialog => false))
				typeof(TextBox).GetMethod("OnKeyDown", Private).Invoke(box, new object[] { new KeyEventArgs(Keys.Enter) });
		}
		#endregion

		#region Jobs
		[Fact]
		public void RefreshListsEachProjectFromItsDatabasesAndSortsByAColumn()
		{
			using (MainWindow w = new MainWindow())
			{
				MakeProject(w, "Older", "1.5", 1, 2);
				MakeProject(w, "Later", "1.6.3", 3, 4);
				// A .lrp that is not a zip is still listed. A file that is not a .lrp is not
				// listed at all, as the three-row order below shows.
				File.WriteAllText(Lrp(w, "Broken"), "not a zip");
				File.WriteAllText(Path.Combine(w.ProjectFolder, "Notes.txt"), "");
				Toolbar(w, "toolBarLocalButtonRefresh");

				string unavailable = Helper.GetString(Define.STRINGID_UNAVAILABLE);
				// A project whose databases cannot be read shows its name and the unavailable text
				// in every other column.
				Assert.Equal(new[] { "Broken", unavailable, unavailable, unavailable }, Row(w, "Broken"));
				// The version column joins ProjectVersion1 and ProjectVersion2, for both layouts.
				// The firmware column shows "1.5", not "1.5.0".
				Assert.Equal(new[] { "Later", "3.4", MainWindow.Shown(Saved), "1.6.3" }, Row(w, "Later"));
				Assert.Equal(new[] { "Older", "1.2", MainWindow.Shown(Saved), "1.5" }, Row(w, "Older"));

				// A second click on the same column sorts it the other way.
				w.Call("listViewLocalProjectList_ColumnClick", null, new ColumnClickEventArgs(1));
				Assert.Equal(new[] { "Older", "Later", "Broken" }, List(w).Items.Cast<ListViewItem>().Select(i => i.Text));
				w.Call("listViewLocalProjectList_ColumnClick", null, new ColumnClickEventArgs(1));
				// The unreadable row stays last in both directions, though CompareVersions ranks
				// unavailable lowest.
				Assert.Equal(new[] { "Later", "Older", "Broken" }, List(w).Items.Cast<ListViewItem>().Select(i => i.Text));
			}
		}

		[Fact]
		public void NewRefusesABadNameThenStoresTheTemplateUnderTheNameAndOpensIt()
		{
			using (MainWindow w = new MainWindow())
			{
				Forget("Fresh");
				// The first name is refused and the dialog comes back for the second. A third
				// showing would find the queue empty and throw.
				Queue<string> names = new Queue<string>(new[] { "Bad/Name", "Fresh" });
				using (Reply(dialog =>
				{
					if (!(dialog is formNewProject))
						return false;
					MainWindow.Field<TextBox>(dialog, "textBoxProjectName").Text = names.Dequeue();
					Press(dialog, "buttonOK");
					return true;
				}))
					Toolbar(w, "toolBarLocalButtonNew");

				Assert.Equal(new[] { string.Format(Helper.GetString(Define.STRINGID_PROJECTNAMEINVALIDCHAR), Define.PROJECT_INVALID_CHARS) }, messages);
				Assert.True(File.Exists(Lrp(w, "Fresh")));
				ListViewItem row = List(w).SelectedItems[0];
				// The date column is left out here because a new project carries the time it was
				// made, checked within two minutes below.
				Assert.Equal(new[] { "Fresh", "1.0", "1.6.3" }, Row(row).Where((text, column) => column != 2));
				Assert.True(Math.Abs((DateTime.Parse(Row(row)[2], CultureInfo.InvariantCulture) - DateTime.Now).TotalMinutes) < 2);
				// Image 1 marks the open project; a closed one shows image 0.
				Assert.Equal(1, row.ImageIndex);
				Assert.Equal("Interact Xpress Manager - Local:\\\\Fresh", w.Form.Text);
				Assert.Contains(Designer, Url(w));
			}
		}

		[Fact]
		public void OpenExtractsTheProjectStartsTheEngineAndShowsTheDesigner()
		{
			using (MainWindow w = new MainWindow())
			{
				MakeProject(w, "Plant", "1.6.3", 3, 4);
				MakeProject(w, "Boiler", "1.6.3", 1, 0);
				Refresh(w);
				Open(w, "Plant");

				Assert.True(File.Exists(Path.Combine(WorkingFolder("Plant"), "Project.dat")));
				Assert.True(File.Exists(Path.Combine(WorkingFolder("Plant"), "System", "OfflineCore.dll")));
				Assert.EndsWith("/Shell.dll?page=mainFrameset&width=6.66&height=5&storeDimensions=1&newSession=1&mainFrame=main", Url(w));
				Assert.Equal(1, Select(w, "Plant").ImageIndex);
				Assert.True(w.Get<TabControl>("tabCtlMain").Controls.Contains(w.Get<TabPage>("tbpComm")));
				// Opening records the project under MRU\1 together with its folder and the Local
				// flag.
				using (RegistryKey mru = Registry.CurrentUser.OpenSubKey(Define.REG_ROOT + "\\MRU\\1"))
				{
					Assert.Equal("Plant", mru.GetValue("Project Name"));
					Assert.Equal(w.ProjectFolder, mru.GetValue("Location"));
					Assert.Equal("True", mru.GetValue("Local"));
				}

				// The welcome page's recent-projects link opens another one, closing this one first.
				object external;
				((MsHtmHstInterop.IDocHostUIHandler)w.Form).GetExternal(out external);
				using (Reply(dialog => false))
					((formMain.IWebBrowserCallBack)external).WebBrowserCallBack("OpenProjectMRURequest", w.ProjectFolder + ",Boiler,True,");
				Assert.Equal(new[] { string.Format(Helper.GetString(Define.STRINGID_MUSTBECLOSED), "Plant") }, messages);
				Assert.Equal("Interact Xpress Manager - Local:\\\\Boiler", w.Form.Text);
				// Closing the first project removes its working folder before the next one opens.
				Assert.False(Directory.Exists(WorkingFolder("Plant")));
			}
		}

		[Fact]
		public void CloseAndExitStoreTheWorkingCopyIntoTheProjectFile()
		{
			using (MainWindow w = new MainWindow())
			{
				MakeProject(w, "Mixer", "1.6.3", 1, 0);
				MakeProject(w, "Pump", "1.6.3", 1, 0);
				Refresh(w);
				Open(w, "Mixer");
				// What the designer changes lands in the working copy.
				Sql(Path.Combine(WorkingFolder("Mixer"), "Project.dat"), "UPDATE Project SET ProjectVersion2 = 42;");

				Menu(w, "mnuCloseProj_Click");
				Assert.Contains("ProjectVersion2=\"42\"", ProjectRow(Lrp(w, "Mixer")));
				Assert.False(Directory.Exists(WorkingFolder("Mixer")));
				// The row is read again from the saved file, so the new minor shows: 1.42.
				Assert.Equal("1.42", Row(w, "Mixer")[1]);
				Assert.Equal(0, Select(w, "Mixer").ImageIndex);
				Assert.Contains(Welcome, Url(w));

				Open(w, "Pump");
				Sql(Path.Combine(WorkingFolder("Pump"), "Project.dat"), "UPDATE Project SET ProjectVersion2 = 7;");
				Menu(w, "mnuCloseExit_Click");
				// Exit disposes the form, yet the working copy is stored first, as the asserts
				// after it show.
				Assert.True(w.Form.IsDisposed);
				Assert.Contains("ProjectVersion2=\"7\"", ProjectRow(Lrp(w, "Pump")));
				Assert.False(Directory.Exists(WorkingFolder("Pump")));
			}
		}

		[Fact]
		public void TheCommTabShowsTheCommServerWhoseConfigurationCloseSavesIntoTheProjectFile()
		{
			using (MainWindow w = new MainWindow())
			{
				MakeProject(w, "Dryer", "1.6.3", 1, 0);
				Refresh(w);
				Open(w, "Dryer");
				CommServer server = w.Get<CommServer>("commServer");
				Assert.True(server.Attached);
				Assert.DoesNotContain("COMM Server", MainWindow.Log);
				w.Get<TabControl>("tabCtlMain").SelectedTab = w.Get<TabPage>("tbpComm");
				// 0x10000000 is the Win32 WS_VISIBLE bit. Under this mask, the embedded server
				// window must be visible and have no caption.
				Assert.Equal(0x10000000, UnManaged.GetWindowLong(server.Handle, UnManaged.GWL_STYLE) & (0x10000000 | UnManaged.WS_CAPTION));
				// The server writes the configuration it loaded over the working copy's.
				string config = Path.Combine(WorkingFolder("Dryer"), "DeviceConfig.dat");
				long loaded = new FileInfo(config).Length;
				// The file is overwritten after the server loaded it. The size check at close
				// shows that the server's own configuration was saved, not this text.
				File.WriteAllText(config, "not the server's");

				Menu(w, "mnuCloseProj_Click");
				using (ZipFile lrp = new ZipFile(Lrp(w, "Dryer")))
					Assert.Equal(loaded, lrp.GetEntry("DeviceConfig.dat").Size);
				Assert.False(server.Attached);
			}
		}

		[Fact]
		public void CopyPasteAddsACopyUnderTheNextFreeName()
		{
			using (MainWindow w = new MainWindow())
			{
				MakeProject(w, "Line", "1.6.3", 2, 1);
				// "Line (2)" is taken, so the paste has to skip to "Line (3)".
				MakeProject(w, "Line (2)", "1.6.3", 2, 1);
				Refresh(w);
				Select(w, "Line");
				Toolbar(w, "toolBarLocalButtonCopy");
				Toolbar(w, "toolBarLocalButtonPaste");

				// The copy is the same byte for byte, so the Name inside its database stays the
				// original's.
				Assert.Equal(File.ReadAllBytes(Lrp(w, "Line")), File.ReadAllBytes(Lrp(w, "Line (3)")));
				Assert.Equal(new[] { "Line (3)", "2.1", MainWindow.Shown(Saved), "1.6.3" }, Row(w, "Line (3)"));
			}
		}

		[Fact]
		public void DeleteAsksThenRemovesTheFileAndTheRow()
		{
			using (MainWindow w = new MainWindow())
			{
				MakeProject(w, "Scrap", "1.6.3", 1, 0);
				Refresh(w);
				Select(w, "Scrap");
				using (Reply(dialog => false))
					Toolbar(w, "toolBarLocalButtonDelete");

				Assert.Equal(new[] { string.Format(Helper.GetString(Define.STRINGID_DELETEPROMPT), "Scrap") }, messages);
				Assert.False(File.Exists(Lrp(w, "Scrap")));
				Assert.Empty(List(w).Items);
			}
		}

		[Fact]
		public void RenameInPlaceMovesTheFileAndNamesTheProjectInItsDatabase()
		{
			using (MainWindow w = new MainWindow())
			{
				MakeProject(w, "Draft", "1.6.3", 1, 0);
				Refresh(w);
				// The apostrophe tests that the new Name reaches the database intact. The XML
				// result shows it escaped as &apos;.
				Rename(w, "Draft", "O'Brien Line");

				Assert.False(File.Exists(Lrp(w, "Draft")));
				Assert.Contains("Name=\"O&apos;Brien Line\"", ProjectRow(Lrp(w, "O'Brien Line")));
				ListViewItem row = List(w).SelectedItems[0];
				Assert.Equal(new[] { "O'Brien Line", "1.0", MainWindow.Shown(Saved), "1.6.3" }, Row(row));
				// Tag holds the project's full file path, so it must follow the rename.
				Assert.Equal(Lrp(w, "O'Brien Line"), row.Tag);
			}
		}

		[Fact]
		public void ModifyVersionWritesTheVersionIntoTheDatabase()
		{
			using (MainWindow w = new MainWindow())
			{
				MakeProject(w, "Tank", "1.6.3", 1, 0);
				MakeProject(w, "Valve", "1.5", 1, 3);
				Refresh(w);
				bool majorEnabled = true;
				using (Reply(dialog =>
				{
					// The major box is disabled for a 1.5 project, so only the minor value is set
					// there.
					majorEnabled = MainWindow.Field<NumericUpDown>(dialog, "numericUpDownNewVersionMajorValue").Enabled;
					if (majorEnabled)
						MainWindow.Field<NumericUpDown>(dialog, "numericUpDownNewVersionMajorValue").Value = 2;
					MainWindow.Field<NumericUpDown>(dialog, "numericUpDownNewVersionMinorValue").Value = 5;
					Press(dialog, "buttonOK");
					return true;
				}))
				{
					Select(w, "Tank");
					Toolbar(w, "toolBarLocalButtonModifyVersion");
					Assert.True(majorEnabled);
					// A 1.5 project keeps only its minor (user) version.
					Select(w, "Valve");
					Menu(w, "menuItemLocalVersion_Click");
					Assert.False(majorEnabled);
				}

				// In the later layout the new version goes into ProjectVersion1 and
				// ProjectVersion2.
				Assert.Contains("ProjectVersion1=\"2\" ProjectVersion2=\"5\"", ProjectRow(Lrp(w, "Tank")));
				Assert.Equal("2.5", Row(w, "Tank")[1]);
				// In the 1.5 layout SystemVersion keeps the major (1), and only UserVersion takes
				// the new minor.
				Assert.Contains("SystemVersion=\"1\" UserVersion=\"5\"", ProjectRow(Lrp(w, "Valve")));
				Assert.Equal("1.5", Row(w, "Valve")[1]);
			}
		}

		[Fact]
		public void UpgradeMovesAnOlderProjectToTheInstalledFirmwareAndRefusesTheHighest()
		{
			using (MainWindow w = new MainWindow())
			{
				MakeProject(w, "Legacy", "1.5", 1, 2);
				Refresh(w);
				string[] offered = null;
				Select(w, "Legacy");
				using (Reply(dialog =>
				{
					if (!(dialog is formUpgradeProject))
						return false;
					offered = MainWindow.Field<ComboBox>(dialog, "comboBoxVersion").Items.Cast<string>().ToArray();
					Press(dialog, "buttonUpgrade");
					return true;
				}))
					Toolbar(w, "toolBarLocalButtonUpgradeProject");

				// Only the installed firmware, 1.6.3, is offered above the project's 1.5.
				Assert.Equal(new[] { "1.6.3" }, offered);
				Assert.Equal(new[] { "Legacy", "1.2", "1.6.3" }, Row(w, "Legacy").Where((text, column) => column != 2));
				// After the upgrade the project takes the later layout: SystemVersion -1, firmware
				// 1.6.3. UserVersion keeps 2, and ProjectVersion stays 1.2.
				Assert.Contains("SystemVersion=\"-1\" UserVersion=\"2\" ProjectVersion1=\"1\" ProjectVersion2=\"2\" FirmwareVersion1=\"1\" FirmwareVersion2=\"6\" FirmwareVersion3=\"3\"", ProjectRow(Lrp(w, "Legacy")));

				// The project is now at the highest firmware, so a second upgrade is refused with
				// a message naming it.
				using (Reply(dialog => false))
					Menu(w, "menuItemLocalUpgrade_Click");
				Assert.Equal(new[] { string.Format(Helper.GetString(Define.STRINGID_PROJECTFULLYUPGRADED), "Legacy") }, messages);
			}
		}

		[Fact]
		public void SettingsPromptForUpgradeDecidesWhetherOpeningAnOlderProjectAsks()
		{
			using (MainWindow w = new MainWindow())
			{
				MakeProject(w, "Kiln", "1.5", 1, 2);
				Refresh(w);
				List<Form> asked = new List<Form>();
				try
				{
					// Not set yet: the Settings menu shows it on, and a click turns it off.
					using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Define.REG_ROOT))
						key.DeleteValue(Define.REG_PROMPTFORUPGRADE, false);
					Menu(w, "ctxMnuSettings_Popup");
					Assert.True(w.Get<MenuItem>("mnuSettPromptUp").Checked);
					Menu(w, "mnuSettPromptUp_Click");
					Menu(w, "ctxMnuSettings_Popup");
					Assert.False(w.Get<MenuItem>("mnuSettPromptUp").Checked);
					using (Reply(dialog => { asked.Add(dialog); return false; }))
						Open(w, "Kiln");
					Assert.Empty(asked);
					Menu(w, "mnuCloseProj_Click");
					// With the prompt off, an older project opens without a dialog and keeps its
					// firmware.
					Assert.Equal("1.5", Row(w, "Kiln")[3]);

					Menu(w, "mnuSettPromptUp_Click");
					using (Reply(dialog =>
					{
						asked.Add(dialog);
						Assert.Equal(formUpgradeProject.UpgradeProjectType.UPT_ONLOAD, ((formUpgradeProject)dialog).m_UpgradeProjectType);
						Press(dialog, "buttonUpgrade");
						return true;
					}))
						Open(w, "Kiln");
					Assert.Single(asked);
					Assert.Equal("1.6.3", Row(w, "Kiln")[3]);
				}
				finally
				{
					// The value is removed again so other tests start from the unset state.
					using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Define.REG_ROOT, true))
						key.DeleteValue(Define.REG_PROMPTFORUPGRADE, false);
				}
			}
		}

		[Fact]
		public void SettingsLocalProjectPathStoresTheChosenFolderAndListsItsProjects()
		{
			using (MainWindow w = new MainWindow())
			{
				string other = MainWindow.TempFolder();
				// The project exists only in the other folder afterwards, so listing it proves the
				// new path is used.
				File.Copy(MakeProject(w, "Elsewhere", "1.6.3", 1, 0), Path.Combine(other, "Elsewhere.lrp"));
				File.Delete(Lrp(w, "Elsewhere"));
				using (Reply(dialog =>
				{
					w.Get<FolderBrowserDialog>("folderBrowserDialogLocalProjectPath").SelectedPath = other;
					// The folder browser's own OK button is found by its text. SelectedPath is set
					// on the component before it is clicked.
					dialog.BeginInvoke(new MethodInvoker(dialog.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick));
					return true;
				}))
					Menu(w, "buttonPathBrowse_Click");

				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Define.REG_ROOT))
					Assert.Equal(other, key.GetValue(Define.REG_PROJECTPATH));
				Assert.Equal(new[] { "Elsewhere" }, List(w).Items.Cast<ListViewItem>().Select(i => i.Text));
			}
		}

		[Fact]
		public void DisplaySizeRenavigatesTheOpenDesignerWithTheNewSize()
		{
			using (MainWindow w = new MainWindow())
			{
				MakeProject(w, "Press", "1.6.3", 1, 0);
				Refresh(w);
				Open(w, "Press");
				Menu(w, "mnuDispLarge_Click");

				Assert.EndsWith("/Shell.dll?page=mainFrameset&width=10.66&height=8&storeDimensions=1", Url(w));
				Assert.True(w.Get<MenuItem>("mnuDispLarge").Checked);
				Assert.False(w.Get<MenuItem>("mnuDispSmall").Checked);
				Assert.Equal(1024 + 5, w.Get<AxWebBrowser>("webBrowser").Width);
			}
		}

		[Fact]
		public void PanelsAreRestoredAtStartAndStoredAtExit()
		{
			// The registry is written before the window is built because the panels are restored
			// at start.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Define.REG_ROOT + "\\Panel\\Remote"))
			{
				key.SetValue("Collapsed", true);
				key.SetValue("Width", 350);
			}
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Define.REG_ROOT + "\\Panel\\Replication"))
				key.SetValue("Height", 260);
			using (MainWindow w = new MainWindow())
			{
				Assert.True(w.Get<CollapsibleSplitter>("splitterRemote").IsCollapsed);
				Assert.Equal(260, w.Get<System.Windows.Forms.Panel>("panelReplication").Height);
				Assert.Equal(350, w.Get<Control>("panelRemote").Width);
				// The user opens the remote panel again and drags the lists' splitter.
				w.Get<CollapsibleSplitter>("splitterRemote").ToggleState();
				w.Get<System.Windows.Forms.Panel>("panelReplication").Height = 280;
			}
			// Read after Dispose, so the values were stored as the window closed.
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Define.REG_ROOT + "\\Panel\\Remote"))
				Assert.False(Convert.ToBoolean(key.GetValue("Collapsed")));
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Define.REG_ROOT + "\\Panel\\Replication"))
				Assert.Equal(280, Convert.ToInt32(key.GetValue("Height")));
		}
		#endregion

		#region Rules the jobs rest on
		[Fact]
		public void RenameToATakenNameIsRefusedAndKeepsTheProject()
		{
			using (MainWindow w = new MainWindow())
			{
				MakeProject(w, "Keep", "1.6.3", 1, 0);
				MakeProject(w, "Taken", "1.6.3", 1, 0);
				Refresh(w);
				// "taken" differs from "Taken" only in case, and the rename is still refused:
				// names are matched without regard to case.
				Rename(w, "Keep", "taken");

				Assert.Equal(new[] { Helper.GetString(Define.STRINGID_PROJECTNAMEEXISTS) }, messages);
				Assert.True(File.Exists(Lrp(w, "Keep")));
				Assert.Equal(new[] { "Keep", "Taken" }, List(w).Items.Cast<ListViewItem>().Select(i => i.Text));
			}
		}

		[Fact]
		public void OpeningAProjectOfNewerFirmwareOrNotAProjectIsRefused()
		{
			using (MainWindow w = new MainWindow())
			{
				// Firmware 9.0.1 is above the installed firmware, so opening is refused. No
				// working folder is made, and the title and page stay as they were.
				MakeProject(w, "Future", "9.0.1", 1, 0);
				File.WriteAllText(Lrp(w, "Broken"), "not a zip");
				Refresh(w);
				Select(w, "Future");
				using (Reply(dialog => false))
					Toolbar(w, "toolBarLocalButtonOpen");

				Assert.Equal(new[] { string.Format(Helper.GetString(Define.STRINGID_NOAVAILABLEFIRMWARE), "Future") }, messages);
				Assert.Equal("Interact Xpress Manager", w.Form.Text);
				Assert.False(Directory.Exists(WorkingFolder("Future")));
				Assert.Contains(Welcome, Url(w));

				Select(w, "Broken");
				using (Reply(dialog => false))
					Toolbar(w, "toolBarLocalButtonOpen");
				// The list still holds the earlier message, so only the last one is checked.
				Assert.Equal(string.Format(Helper.GetString(Define.STRINGID_INVALIDPROJECT), "Broken"), messages.Last());
			}
		}

		[Fact]
		public void ALeftOverWorkingCopyIsResumedOrReverted()
		{
			using (MainWindow w = new MainWindow())
			{
				MakeProject(w, "Crashed", "1.6.3", 1, 0);
				Refresh(w);
				// Revert runs first and closes the project at 1.0, so the Resume pass starts from
				// the same file. Each pass rebuilds the working copy with minor 9.
				foreach (string button in new[] { "buttonRevert", "buttonResume" })
				{
					// Left by a manager that stopped while the project was being edited.
					Directory.CreateDirectory(WorkingFolder("Crashed"));
					using (ZipInputStream zip = new ZipInputStream(File.OpenRead(Lrp(w, "Crashed"))))
						for (ZipEntry entry; (entry = zip.GetNextEntry()) != null; )
							using (FileStream file = File.Create(Path.Combine(WorkingFolder("Crashed"), entry.Name)))
								zip.CopyTo(file);
					Sql(Path.Combine(WorkingFolder("Crashed"), "Project.dat"), "UPDATE Project SET ProjectVersion2 = 9;");

					using (Reply(dialog =>
					{
						if (!(dialog is formRestartAfterCrash))
							return false;
						Press(dialog, button);
						return true;
					}))
						Open(w, "Crashed");
					Menu(w, "mnuCloseProj_Click");
					// Resume keeps the working copy's 9. Revert takes the project file's 0.
					Assert.Equal(button == "buttonResume" ? "1.9" : "1.0", Row(w, "Crashed")[1]);
				}
			}
		}

		[Fact]
		public void AProjectFileThatCannotBeWrittenOffersRetryBackupAndCancel()
		{
			string backups = Path.Combine(MainWindow.ExeFolder, "ProjectBackup");
			using (MainWindow w = new MainWindow())
			{
				MakeProject(w, "Locked", "1.6.3", 1, 0);
				Refresh(w);
				Open(w, "Locked");
				// The project folder is gone, and a file stands in its place.
				Directory.Move(w.ProjectFolder, w.ProjectFolder + ".away");
				// A file where the project folder was makes every write into that folder fail.
				File.WriteAllText(w.ProjectFolder, "");
				try
				{
					// The first close answers Retry and then Cancel, and the second close answers
					// Write Backup. Each showing names the same backup path.
					Queue<string> buttons = new Queue<string>(new[] { "buttonRetry", "buttonCancel", "buttonWriteBackup" });
					List<string> backupPaths = new List<string>();
					using (Reply(dialog =>
					{
						if (!(dialog is formUnableToSave))
							return false;
						backupPaths.Add(MainWindow.Field<string>(dialog, "BackupPath"));
						Press(dialog, buttons.Dequeue());
						return true;
					}))
					{
						// Retry fails again; Cancel keeps the project open.
						Menu(w, "mnuCloseProj_Click");
						Assert.Equal("Interact Xpress Manager - Local:\\\\Locked", w.Form.Text);
						Menu(w, "mnuCloseProj_Click");
					}
					Assert.Empty(buttons);
					Assert.Equal(Enumerable.Repeat(Path.Combine(backups, "Locked.lrp"), 3), backupPaths);
					Assert.True(File.Exists(Path.Combine(backups, "Locked.lrp")));
					Assert.Equal("Interact Xpress Manager", w.Form.Text);
				}
				finally
				{
					File.Delete(w.ProjectFolder);
					// The folder is put back before the part below, which opens and closes the
					// project again.
					Directory.Move(w.ProjectFolder + ".away", w.ProjectFolder);
					if (Directory.Exists(backups))
						Directory.Delete(backups, true);
				}

				// A working file that cannot be read fails the save, and the project file stays.
				byte[] saved = File.ReadAllBytes(Lrp(w, "Locked"));
				Open(w, "Locked");
				// FileShare.None keeps Project.dat locked until the close has run. The project
				// stays open while the lock is held.
				using (File.Open(Path.Combine(WorkingFolder("Locked"), "Project.dat"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
				using (Reply(dialog =>
				{
					if (!(dialog is formUnableToSave))
						return false;
					Press(dialog, "buttonCancel");
					return true;
				}))
					Menu(w, "mnuCloseProj_Click");
				Assert.Equal("Interact Xpress Manager - Local:\\\\Locked", w.Form.Text);
				// The failed save leaves the project file byte for byte as it was.
				Assert.Equal(saved, File.ReadAllBytes(Lrp(w, "Locked")));
				// This close runs after the lock is released, so the project is left closed.
				Menu(w, "mnuCloseProj_Click");
			}
		}
		#endregion
	}
}
