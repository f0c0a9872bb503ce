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
using OfflineHost;
using Tests.FirmwareBinVer;
using Xunit;

namespace Tests.OfflineHost
{
	public class RemoteTests
	{
		/// <summary>
		/// Written as both databases' ModifiedDate, and shown in rows as
		/// MainWindow.Shown(DateTime.Parse(Modified)).
		/// </summary>
		private const string Modified = "2024-03-05 14:30:00";

		private static string MachinesFile
		{
			get { return Path.Combine(MainWindow.ExeFolder, "Machines.xml"); }
		}

		/// <summary>
		/// With no names the file holds an empty list, so no stored machine is loaded.
		/// </summary>
		private static void StoreMachines(params string[] names)
		{
			// As the program writes it: one element a line.
			File.WriteAllText(MachinesFile, "<Machines>\n" + string.Concat(names.Select(n => "  <Machine Name=\"" + n + "\" CorePort=\"1235\" />\n")) + "</Machines>");
		}

		/// <summary>
		/// A project file made of the engine's template databases, named name inside.
		/// </summary>
		private static string Project(MainWindow window, string name, string folder, string driver = null, int minor = 0, string modified = Modified)
		{
			string work = MainWindow.TempFolder();
			foreach (string file in Define.PROJECT_FILENAMES)
				File.Copy(Path.Combine(window.Get<string>("TEMPLATE_DIR"), file), Path.Combine(work, file));
			HMISystemModModule module = window.Get<HMISystemModModule>("m_TemplateHMISystemModModule");
			StringBuilder result;
			// name is used both for the file name and for the Name inside.
			module.Call_DAT_ExecuteSQL(Path.Combine(work, "Project.dat"), "UPDATE Project SET Name = '" + name + "';", out result);
			module.Call_DAT_ExecuteSQL(Path.Combine(work, "Project.dat"), "UPDATE Project SET ProjectVersion2 = " + minor + ";", out result);
			// driver is a comma-separated list of channel driver names, one Channel row each:
			// "Profibus,Modbus" adds two, and null or empty adds none.
			foreach (string channel in (driver ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				module.Call_DAT_ExecuteSQL(Path.Combine(work, "DeviceConfig.dat"), "INSERT INTO Channel (driverName) VALUES ('" + channel + "');", out result);
			foreach (string db in new[] { "Project.dat", "UserAdmin.dat" })
				module.Call_DAT_ExecuteSQL(Path.Combine(work, db), "UPDATE System SET ModifiedDate = '" + modified + "';", out result);
			string path = Path.Combine(folder, name + ".lrp");
			using (ZipOutputStream zip = new ZipOutputStream(File.Create(path)))
				foreach (string file in Define.PROJECT_FILENAMES)
				{
					zip.PutNextEntry(new ZipEntry(file));
					byte[] data = File.ReadAllBytes(Path.Combine(work, file));
					zip.Write(data, 0, data.Length);
				}
			Directory.Delete(work, true);
			return path;
		}

		/// <summary>
		/// The Name in a project file's database.
		/// </summary>
		private static string NameInside(MainWindow window, string project)
		{
			string work = MainWindow.TempFolder();
			// Only Project.dat is extracted.
			new FastZip().ExtractZip(project, work, "Project.dat");
			StringBuilder result;
			window.Get<HMISystemModModule>("m_TemplateHMISystemModModule").Call_DAT_ExecuteSQL(Path.Combine(work, "Project.dat"), "SELECT Name FROM Project;", out result);
			Directory.Delete(work, true);
			// The first element of the XML result carries the row's columns as attributes.
			return System.Xml.Linq.XElement.Parse(result.ToString()).Elements().First().Attribute("Name").Value;
		}

		private static byte[] Entry(string zip, string name)
		{
			using (ZipFile file = new ZipFile(zip))
			using (Stream entry = file.GetInputStream(file.GetEntry(name)))
			using (MemoryStream data = new MemoryStream())
			{
				entry.CopyTo(data);
				return data.ToArray();
			}
		}

		private static ListView Remote(MainWindow window)
		{
			return window.Get<ListView>("listViewRemoteProjectList");
		}

		private static ListViewItem Row(MainWindow window, string machine)
		{
			// Null until the machine has a row, so callers can poll on it.
			return Remote(window).Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == machine);
		}

		private static string[] Texts(ListViewItem row)
		{
			return row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
		}

		/// <summary>
		/// Refresh, and the panel's row once it shows the panel's firmware.
		/// </summary>
		private static ListViewItem Discover(MainWindow window, string machine)
		{
			Toolbar(window, "toolBarRemoteButtonRefresh");
			// Column 4 is the firmware. It shows the unavailable text until the panel has
			// answered.
			MainWindow.PumpUntil(() => Row(window, machine) != null && Row(window, machine).SubItems[4].Text != Helper.GetString(Define.STRINGID_UNAVAILABLE));
			return Row(window, machine);
		}

		/// <summary>
		/// The local list refreshed, with name selected.
		/// </summary>
		private static void SelectLocal(MainWindow window, string name)
		{
			window.Call("toolBarLocal_ButtonClick", null, new ToolBarButtonClickEventArgs(window.Get<ToolBarButton>("toolBarLocalButtonRefresh")));
			window.Get<ListView>("listViewLocalProjectList").Items.Cast<ListViewItem>().First(i => i.Text == name).Selected = true;
		}

		private static string DriversFolder
		{
			get { return Path.Combine(MainWindow.ExeFolder, "COMM Server", "CE Drivers"); }
		}

		/// <summary>
		/// Runs test with the COMM Server's driver package Modbus.dpk beside the exe.
		/// </summary>
		private static void WithModbusPackage(Action test)
		{
			Directory.CreateDirectory(DriversFolder);
			File.WriteAllText(Path.Combine(DriversFolder, "Modbus.dpk"), "Modbus driver package");
			try
			{
				test();
			}
			finally
			{
				// The whole COMM Server folder goes, not only its driver folder.
				Directory.Delete(Path.Combine(MainWindow.ExeFolder, "COMM Server"), true);
			}
		}

		private static string BinFolder
		{
			get { return Path.Combine(MainWindow.ExeFolder, "System Files", "Bin"); }
		}

		/// <summary>
		/// Send with the selected local project: the dialog filled with the user's login (the
		/// remote startup user's when user is null), each message box that follows answered
		/// answer; their texts.
		/// </summary>
		private static string[] Send(MainWindow window, string user, string password, DialogResult answer = DialogResult.OK, Action<Form> parts = null)
		{
			List<string> messages = new List<string>();
			using (MainWindow.Answer(dialog =>
			{
				if (dialog is formSendProject)
				{
					if (Ready(dialog))
					{
						// The remote startup user is used when no user is given; username and
						// password are then left empty.
						MainWindow.Field<CheckBox>(dialog, "checkBoxRemoteStartupUser").Checked = user == null;
						MainWindow.Field<TextBox>(dialog, "textBoxUsername").Text = user ?? "";
						MainWindow.Field<TextBox>(dialog, "textBoxPassword").Text = password ?? "";
						if (parts != null)
							parts(dialog);
						Click(dialog, "buttonOK");
					}
					return false;
				}
				// Every dialog other than the send dialog is taken as a message box: its text is
				// noted, and it is closed with answer.
				messages.Add(MainWindow.MessageText(dialog));
				dialog.DialogResult = answer;
				return false;
			}))
				window.Call("buttonSend_Click", null, EventArgs.Empty);
			return messages.ToArray();
		}

		private static void Toolbar(MainWindow window, string button)
		{
			window.Call("toolBarRemote_ButtonClick", null, new ToolBarButtonClickEventArgs(window.Get<ToolBarButton>(button)));
		}


		/// <summary>
		/// True once the dialog's Activated handler has filled it (a message box at once).
		/// </summary>
		private static bool Ready(Form dialog)
		{
			// Unlike Reply in the local tests, only non-public fields are looked up here.
			return dialog.GetType().GetField("m_AlreadyActivated", BindingFlags.Instance | BindingFlags.NonPublic) == null || MainWindow.Field<bool>(dialog, "m_AlreadyActivated");
		}

		/// <summary>
		/// Update Firmware of the selected row with the dialog's first image (fill sets the rest
		/// of the dialog); the text of the message box that follows, answered No.
		/// </summary>
		private static string UpdateFirmware(MainWindow window, Action<Form> fill)
		{
			string message = null;
			using (MainWindow.Answer(dialog =>
			{
				if (dialog is formSendFirmware)
				{
					if (Ready(dialog))
					{
						// The first image is chosen before fill runs, so fill may choose another.
						MainWindow.Field<ComboBox>(dialog, "comboBoxSystemFileList").SelectedIndex = 0;
						fill(dialog);
						Click(dialog, "buttonOK");
					}
					return false;
				}
				message = MainWindow.MessageText(dialog);
				// Answered No, so the update does not go on and the panel's image stays as it was.
				dialog.DialogResult = DialogResult.No;
				return true;
			}))
				Toolbar(window, "toolBarRemoteButtonUpdateFirmwareFile");
			return message;
		}

		private static void Click(Form dialog, string button)
		{
			MainWindow.Field<Button>(dialog, button).PerformClick();
		}


		[Fact]
		public void RefreshFillsTheAnsweringPanelsRowAndLeavesASilentStoredMachineUnavailable()
		{
			StoreMachines("127.0.0.9");
			using (Panel panel = new Panel("1.6.3.120"))
			using (MainWindow window = new MainWindow())
			{
				Project(window, "Line 4", panel.PathOf("Project"));
				Discover(window, "127.0.0.1");

				string unavailable = Helper.GetString(Define.STRINGID_UNAVAILABLE);
				Assert.Equal(new[] { "127.0.0.1", "Line 4", "1.0", MainWindow.Shown(DateTime.Parse(Modified)), "1.6.3" }, Texts(Row(window, "127.0.0.1")));
				// Image 2 marks a panel that answers, and image 3 a stored machine that does not.
				Assert.Equal(2, Row(window, "127.0.0.1").ImageIndex);
				Assert.Equal(new[] { "127.0.0.9", unavailable, unavailable, unavailable, unavailable }, Texts(Row(window, "127.0.0.9")));
				Assert.Equal(3, Row(window, "127.0.0.9").ImageIndex);
			}
		}

		[Fact]
		public void AddedMachineIsQueriedAndKeptAcrossRestartsAndRemovingItAsks5306()
		{
			StoreMachines();
			using (Panel panel = new Panel("1.6.3.120", "--address", "127.0.0.2"))
			{
				using (MainWindow window = new MainWindow())
				{
					Project(window, "Line 4", panel.PathOf("Project"));
					using (MainWindow.Answer(dialog =>
					{
						if (!Ready(dialog))
							return false;
						MainWindow.Field<Control>(dialog, "ipAddressControl").Text = "127.0.0.2";
						MainWindow.Field<NumericUpDown>(dialog, "numericUpDownCorePort").Value = 1235;
						Click(dialog, "buttonOK");
						return true;
					}))
						Toolbar(window, "toolBarRemoteButtonAdd");
					MainWindow.PumpUntil(() => Row(window, "127.0.0.2") != null && Row(window, "127.0.0.2").SubItems[4].Text == "1.6.3");
					// Null and other objects are unequal to a machine, on either side.
					RemoteMachineInfo added = (RemoteMachineInfo)Row(window, "127.0.0.2").Tag;
					// None of these may be true: neither == nor Equals takes null or a string for
					// a machine.
					Assert.False(added == null || null == added || added.Equals(null) || added.Equals("127.0.0.2"));
					Assert.True(added != null && (RemoteMachineInfo)null == null);
				}
				// The added machine is stored with its port once the window has closed.
				Assert.Contains("Name=\"127.0.0.2\" CorePort=\"1235\"", File.ReadAllText(MachinesFile));

				using (MainWindow window = new MainWindow())
				{
					// A new window lists the stored machine without an Add, and queries it.
					MainWindow.PumpUntil(() => Row(window, "127.0.0.2") != null && Row(window, "127.0.0.2").SubItems[4].Text == "1.6.3");
					Row(window, "127.0.0.2").Selected = true;
					string message = null;
					using (MainWindow.Answer(dialog => { message = MainWindow.MessageText(dialog); dialog.DialogResult = DialogResult.OK; return true; }))
						Toolbar(window, "toolBarRemoteButtonRemove");
					Assert.Equal(string.Format(Helper.GetString(Define.STRINGID_REMOVEREMOTE), "127.0.0.2"), message);
					Assert.Null(Row(window, "127.0.0.2"));
				}
				// Removal is stored as well.
				Assert.DoesNotContain("127.0.0.2", File.ReadAllText(MachinesFile));
			}
		}

		[Fact]
		public void SendStoresTheProjectAndItsDriversOnThePanelWhoseRowThenShowsIt()
		{
			WithModbusPackage(() =>
			{
				using (MainWindow window = new MainWindow())
				using (Panel panel = new Panel("1.6.3.120"))
				{
					Project(window, "Old", panel.PathOf("Project"));
					string local = Project(window, "Line 4", window.ProjectFolder, "Modbus");
					Discover(window, "127.0.0.1").Selected = true;
					SelectLocal(window, "Line 4");
					// With the startup user and a panel that lets it edit, the send shows no
					// message at all.
					Assert.Empty(Send(window, null, null));
					MainWindow.PumpUntil(() => Row(window, "127.0.0.1").SubItems[1].Text == "Line 4");

					Assert.Equal(File.ReadAllBytes(local), File.ReadAllBytes(panel.PathOf("Project/Line 4.lrp")));
					using (ZipFile drivers = new ZipFile(panel.PathOf("Drivers/Drivers.dpk")))
						Assert.Equal("Modbus.dpk", drivers[0].Name);
					Assert.Equal(Helper.GetString(Define.STRINGID_TRANSFERCOMPLETE), window.Get<StatusBarPanel>("statusBarPanelMessage").Text);
				}
			});
		}

		[Fact]
		public void SendingOnlyTheApplicationFilesOfThePanelsProjectReplacesJustThose()
		{
			using (MainWindow window = new MainWindow())
			using (Panel panel = new Panel("1.6.3.120"))
			{
				string running = Project(window, "Line 4", panel.PathOf("Project"));
				byte[] users = Entry(running, "UserAdmin.dat");
				// Same name as the panel's project, with minor 1 and a later date, so the replaced
				// parts can be told apart.
				string local = Project(window, "Line 4", window.ProjectFolder, null, 1, "2024-04-01 08:00:00");
				Discover(window, "127.0.0.1").Selected = true;
				SelectLocal(window, "Line 4");
				Assert.Empty(Send(window, null, null, DialogResult.OK, dialog =>
				{
					MainWindow.Field<CheckBox>(dialog, "checkBoxCompleteProject").Checked = false;
					foreach (string part in new[] { "checkBoxUserAdmin", "checkBoxCommDrivers", "checkBoxAlarmLog" })
						MainWindow.Field<CheckBox>(dialog, part).Checked = false;
					MainWindow.Field<CheckBox>(dialog, "checkBoxApplicationFiles").Checked = true;
				}));
				// The version column turns 1.1 once the panel holds the sent Project.dat.
				MainWindow.PumpUntil(() => Row(window, "127.0.0.1").SubItems[2].Text == "1.1");

				Assert.Equal(Entry(local, "Project.dat"), Entry(panel.PathOf("Project/Line 4.lrp"), "Project.dat"));
				// UserAdmin.dat was not sent, so the panel keeps its own.
				Assert.Equal(users, Entry(panel.PathOf("Project/Line 4.lrp"), "UserAdmin.dat"));
			}
		}

		[Fact]
		public void GetDownloadsIntoTheProjectFolderAndARenamedCopyTakesItsNewNameInside()
		{
			using (MainWindow window = new MainWindow())
			using (Panel panel = new Panel("1.6.3.120"))
			{
				Project(window, "Line 4", panel.PathOf("Project"));
				Discover(window, "127.0.0.1").Selected = true;
				ListView local = window.Get<ListView>("listViewLocalProjectList");
				window.Call("buttonGet_Click", null, EventArgs.Empty);
				// Waits until the transfer has finished as well, not only until the row shows.
				MainWindow.PumpUntil(() => local.Items.Cast<ListViewItem>().Any(i => i.Text == "Line 4") && !window.Get<bool>("TransferringProject"));
				string got = Path.Combine(window.ProjectFolder, "Line 4.lrp");
				Assert.Equal("Line 4", NameInside(window, got));
				Assert.Equal(new[] { "Line 4", "1.0", MainWindow.Shown(DateTime.Parse(Modified)), "1.6.3" }, Texts(local.Items.Cast<ListViewItem>().Single()));

				using (MainWindow.Answer(dialog =>
				{
					if (!Ready(dialog))
						return false;
					// Rename opens its own dialog, answered on a later tick.
					dialog.BeginInvoke((MethodInvoker)(() => Click(dialog, dialog is formRenameOverwriteProject ? "buttonRename" : "buttonOK")));
					return dialog is formRenameProject;
				}))
				{
					window.Call("buttonGet_Click", null, EventArgs.Empty);
					MainWindow.PumpUntil(() => local.Items.Cast<ListViewItem>().Any(i => i.Text == "Line 4 (2)") && !window.Get<bool>("TransferringProject"));
				}
				Assert.Equal("Line 4 (2)", NameInside(window, Path.Combine(window.ProjectFolder, "Line 4 (2).lrp")));
				Assert.Equal("Line 4", NameInside(window, got));
			}
		}

		[Fact]
		public void GetFromAPanelWhoseStartupUserMustLogOnAsksForALogin()
		{
			using (MainWindow window = new MainWindow())
			using (Panel panel = new Panel("1.6.3.120", "--startup", "logon", "--user", "admin:secret"))
			{
				Project(window, "Line 4", panel.PathOf("Project"));
				Discover(window, "127.0.0.1").Selected = true;
				using (MainWindow.Answer(dialog =>
				{
					if (!Ready(dialog))
						return false;
					MainWindow.Field<TextBox>(dialog, "textBoxUsername").Text = "admin";
					MainWindow.Field<TextBox>(dialog, "textBoxPassword").Text = "secret";
					Click(dialog, "buttonOK");
					return true;
				}))
				{
					window.Call("buttonGet_Click", null, EventArgs.Empty);
					MainWindow.PumpUntil(() => File.Exists(Path.Combine(window.ProjectFolder, "Line 4.lrp")) && !window.Get<bool>("TransferringProject"));
				}
				Assert.Equal("Line 4", window.Get<ListView>("listViewLocalProjectList").Items.Cast<ListViewItem>().Single().Text);
			}
		}

		[Fact]
		public void UpdateDriversListsTheDriverDllsByTheirVersionResourcesAndSendsThemZipped()
		{
			Directory.CreateDirectory(DriversFolder);
			string dll = Path.Combine(DriversFolder, "Modbus.dll");
			DriverDll.Write(dll, "Modbus Ethernet", "2.3.0.1");
			try
			{
				using (MainWindow window = new MainWindow())
				using (Panel panel = new Panel("1.6.3.120"))
				{
					Project(window, "Line 4", panel.PathOf("Project"));
					Discover(window, "127.0.0.1").Selected = true;
					string[] listed = null;
					using (MainWindow.Answer(dialog =>
					{
						if (!Ready(dialog))
							return false;
						ListView drivers = MainWindow.Field<ListView>(dialog, "driversListView");
						// The first three columns: the description and version from the dll's
						// version resource, then its file name.
						listed = Texts(drivers.Items[0]).Take(3).ToArray();
						drivers.Items[0].Selected = true;
						MainWindow.Field<CheckBox>(dialog, "checkBoxRemoteStartupUser").Checked = true;
						Click(dialog, "buttonOK");
						return true;
					}))
						Toolbar(window, "toolBarRemoteButtonUpdateDrivers");

					Assert.Equal(new[] { "Modbus Ethernet", "2.3.0.1", "Modbus.dll" }, listed);
					Assert.Equal(File.ReadAllBytes(dll), Entry(panel.PathOf("Drivers/Drivers.dpk"), "Modbus.dll"));
					// The zip sent to the panel is not left in the driver folder.
					Assert.False(File.Exists(Path.Combine(DriversFolder, "Drivers.dpk")));
				}
			}
			finally
			{
				Directory.Delete(Path.Combine(MainWindow.ExeFolder, "COMM Server"), true);
			}
		}

		[Fact]
		public void UpdateFirmwareOfA160PanelSendsItsWebSettingsAndTheNewerImage()
		{
			Directory.CreateDirectory(BinFolder);
			string image = BinImage.Write(BinFolder, "nk_1_6_3.bin", "buildinc.dat", Panel.Firmware("2.1.0.17", "1.6.3.120"));
			// An old-format image beside the newer one. Only the 1.6.3 image is offered, shown as
			// "file (version)".
			BinImage.Write(BinFolder, "nk_1_5.bin", "buildinc.dat", BinImage.OldFormat);
			try
			{
				using (MainWindow window = new MainWindow())
				using (Panel panel = new Panel("1.6.0.100", "--startup", "logon", "--user", "admin:secret"))
				{
					Project(window, "Line 4", panel.PathOf("Project"));
					Assert.Equal("1.6", Discover(window, "127.0.0.1").SubItems[4].Text);
					Row(window, "127.0.0.1").Selected = true;
					string[] offered = null;
					bool sendBeforeChoice = true;
					using (MainWindow.Answer(dialog =>
					{
						if (!Ready(dialog))
							return false;
						offered = MainWindow.Field<ComboBox>(dialog, "comboBoxSystemFileList").Items.Cast<string>().ToArray();
						MainWindow.Field<TextBox>(dialog, "textBoxUsername").Text = "admin";
						MainWindow.Field<TextBox>(dialog, "textBoxPassword").Text = "secret";
						// No image matches the panel's firmware, so Send waits for one to be chosen.
						sendBeforeChoice = MainWindow.Field<Button>(dialog, "buttonOK").Enabled;
						MainWindow.Field<ComboBox>(dialog, "comboBoxSystemFileList").SelectedIndex = 0;
						Click(dialog, "buttonOK");
						return true;
					}))
						Toolbar(window, "toolBarRemoteButtonUpdateFirmwareFile");
					MainWindow.PumpUntil(() => Row(window, "127.0.0.1").SubItems[4].Text == "1.6.3");

					Assert.Equal(new[] { "nk_1_6_3.bin (1.6.3.120)" }, offered);
					Assert.False(sendBeforeChoice);
					Assert.Equal(File.ReadAllBytes(image), File.ReadAllBytes(panel.PathOf("Root/nk.bin")));
					string settings = File.ReadAllText(panel.PathOf("System/system.sql"));
					// The panel's own network and time settings are sent along with the image.
					Assert.Contains("INSERT INTO Settings (Section, Name, Value) VALUES ('Network', 'IPAddress', '127.0.0.1');", settings);
					Assert.Contains("INSERT INTO Settings (Section, Name, Value) VALUES ('TimeDate', 'TimeZone', 'UTC');", settings);
				}
			}
			finally
			{
				Directory.Delete(BinFolder, true);
			}
		}

		[Fact]
		public void RestartAsks5237AndALoginRequiredOrInvalidLoginAnswerAsksForALoginAndResends()
		{
			using (MainWindow window = new MainWindow())
			using (Panel panel = new Panel("1.6.3.120", "--startup", "logon", "--user", "admin:secret"))
			{
				Project(window, "Line 4", panel.PathOf("Project"));
				Discover(window, "127.0.0.1").Selected = true;
				List<string> messages = new List<string>();
				using (MainWindow.Answer(dialog =>
				{
					if (dialog is formRemoteLogin)
					{
						if (!Ready(dialog))
							return false;
						MainWindow.Field<TextBox>(dialog, "textBoxUsername").Text = "admin";
						// After the restart prompt, one message is noted, so the first login is
						// wrong and the next one is right.
						MainWindow.Field<TextBox>(dialog, "textBoxPassword").Text = messages.Count == 1 ? "wrong" : "secret";
						Click(dialog, "buttonOK");
						return false;
					}
					messages.Add(MainWindow.MessageText(dialog));
					dialog.DialogResult = DialogResult.OK;
					return false;
				}))
				{
					Toolbar(window, "toolBarRemoteButtonRestartMachine");
					MainWindow.PumpUntil(() => panel.Lines.Contains("reboot"));
				}
				Assert.Equal(new[] { string.Format(Helper.GetString(Define.STRINGID_CONFIRMRESTART), "127.0.0.1"), Helper.GetString(Define.STRINGID_INVALIDUSERNAMEPASSWORD) }, messages);
				// Every line the panel received that holds "reboot", in the order received.
				Assert.Equal(new[] { "sys.reboot", "sys.reboot", "reboot", "sys.reboot" }, panel.Lines.Where(l => l.Contains("reboot")).ToArray());
			}
		}

		[Fact]
		public void OpenShowsThePanelsDesignerAndRemembersItAndCloseProjectReturnsToTheWelcomePage()
		{
			using (MainWindow window = new MainWindow())
			using (Panel panel = new Panel("1.6.3.120"))
			{
				Project(window, "Line 4", panel.PathOf("Project"));
				Discover(window, "127.0.0.1").Selected = true;
				string welcome = window.Get<AxWebBrowser>("webBrowser").LocationURL;
				Toolbar(window, "toolBarRemoteButtonOpen");

				// A remote designer adds CreateFrame=2 to what a local one loads.
				Assert.Equal("http://127.0.0.1/Shell.dll?page=mainFrameset&width=6.66&height=5&storeDimensions=1&newSession=1&CreateFrame=2&mainFrame=main", window.Get<AxWebBrowser>("webBrowser").LocationURL);
				Assert.Equal(1, Row(window, "127.0.0.1").ImageIndex);
				Assert.Equal("Interact Xpress Manager - Remote:\\\\127.0.0.1\\Line 4", window.Form.Text);
				using (RegistryKey mru = Registry.CurrentUser.OpenSubKey(Define.REG_ROOT + "\\MRU\\1"))
					Assert.Equal(new object[] { "127.0.0.1", "Line 4", "False", "127.0.0.1" }, new[] { "Location", "Project Name", "Local", "Machine Name" }.Select(v => mru.GetValue(v)).ToArray());

				// After a refresh, another project on the panel is not taken for the open one.
				File.Delete(panel.PathOf("Project/Line 4.lrp"));
				// The panel now runs another project, and a refresh must not mark it open.
				Project(window, "Line 5", panel.PathOf("Project"));
				Assert.Equal("Line 5", Discover(window, "127.0.0.1").SubItems[1].Text);
				Assert.Equal(2, Row(window, "127.0.0.1").ImageIndex);
				Assert.Equal("Interact Xpress Manager - Remote:\\\\127.0.0.1\\Line 4", window.Form.Text);

				window.Call("mnuCloseProj_Click", null, EventArgs.Empty);
				Assert.Equal(welcome, window.Get<AxWebBrowser>("webBrowser").LocationURL);
				// After Close no row is marked open (image 1), and the page returns to the welcome
				// page seen before Open.
				Assert.Equal(2, Row(window, "127.0.0.1").ImageIndex);
				Assert.Equal("Interact Xpress Manager", window.Form.Text);
			}
		}

		[Fact]
		public void ContextMenuAndToolbarOfferOpenFirmwareAndRestartForAConnectedPanelOnly()
		{
			StoreMachines("127.0.0.9");
			using (MainWindow window = new MainWindow())
			using (Panel panel = new Panel("1.6.3.120"))
			{
				Project(window, "Line 4", panel.PathOf("Project"));
				Discover(window, "127.0.0.1");
				MenuItem[] menu = { window.Get<MenuItem>("menuItemRemoteOpen"), window.Get<MenuItem>("menuItemRemoteRemoveMachine"),
					window.Get<MenuItem>("menuItemRemoteUpdateFirmwareFile"), window.Get<MenuItem>("menuItemRemoteRestartMachine") };
				ToolBarButton[] toolbar = { window.Get<ToolBarButton>("toolBarRemoteButtonOpen"), window.Get<ToolBarButton>("toolBarRemoteButtonRemove"),
					window.Get<ToolBarButton>("toolBarRemoteButtonUpdateFirmwareFile"), window.Get<ToolBarButton>("toolBarRemoteButtonRestartMachine") };
				foreach (string machine in new[] { "127.0.0.1", "127.0.0.9" })
				{
					Row(window, machine).Selected = true;
					window.Call("contextMenuRemote_Popup", null, EventArgs.Empty);
					bool connected = machine == "127.0.0.1";
					// Remove stays enabled for a stored machine that does not answer. The other
					// three need a connected panel.
					Assert.Equal(new[] { connected, true, connected, connected }, menu.Select(m => m.Enabled).ToArray());
					Assert.Equal(new[] { connected, true, connected, connected }, toolbar.Select(b => b.Enabled).ToArray());
					Assert.Equal(connected, window.Get<Button>("buttonGet").Enabled);
				}
			}
		}

		[Fact]
		public void ARefusedLoginStopsTheSendWithItsMessage()
		{
			using (MainWindow window = new MainWindow())
			{
				string local = Project(window, "Line 4", window.ProjectFolder);
				// Both startup users are refused. With logon, a wrong password and a user without
				// edit rights are refused too.
				foreach (string startup in new[] { "logon", "noedit" })
					using (Panel panel = new Panel("1.6.3.120", "--startup", startup, "--user", "admin:secret", "--user", "viewer:view:noedit"))
					{
						Project(window, "Old", panel.PathOf("Project"));
						Discover(window, "127.0.0.1").Selected = true;
						SelectLocal(window, "Line 4");
						Assert.Equal(new[] { Helper.GetString(startup == "logon" ? Define.STRINGID_REMOTESTARTUPUSERREQUIREDLOGON : Define.STRINGID_REMOTESTARTUPUSERNOEDITPERMISSIONS) }, Send(window, null, null));
						if (startup == "logon")
						{
							Assert.Equal(new[] { Helper.GetString(Define.STRINGID_INVALIDUSERNAMEPASSWORD) }, Send(window, "admin", "wrong"));
							Assert.Equal(new[] { Helper.GetString(Define.STRINGID_NOEDITPERMISSIONS) }, Send(window, "viewer", "view"));
						}
						Assert.False(File.Exists(panel.PathOf("Project/Line 4.lrp")));
						// A refused send leaves no project on the panel and a failed status.
						Assert.Equal(Helper.GetString(Define.STRINGID_TRANSFERFAILED), window.Get<StatusBarPanel>("statusBarPanelMessage").Text);
					}
			}
		}

		[Fact]
		public void AnUploadWhoseMD5DoesNotMatchIsRefusedByThePanel()
		{
			using (MainWindow window = new MainWindow())
			using (Panel panel = new Panel("1.6.3.120", "--corrupt"))
			{
				Project(window, "Old", panel.PathOf("Project"));
				Project(window, "Line 4", window.ProjectFolder);
				Discover(window, "127.0.0.1").Selected = true;
				SelectLocal(window, "Line 4");
				// The panel's own reply text is shown as it stands.
				Assert.Equal(new[] { "MD5 does not match." }, Send(window, null, null));
				Assert.False(File.Exists(panel.PathOf("Project/Line 4.lrp")));
				Assert.Equal(Helper.GetString(Define.STRINGID_TRANSFERFAILED), window.Get<StatusBarPanel>("statusBarPanelMessage").Text);
				// The panel's row still shows the project it had.
				Assert.Equal("Old", Row(window, "127.0.0.1").SubItems[1].Text);
			}
		}

		[Fact]
		public void SendIsRefusedWhenThePanelsFirmwareIsOlderOrItsStorageTooSmall()
		{
			using (MainWindow window = new MainWindow())
			{
				Project(window, "Line 4", window.ProjectFolder);
				// First a panel with older firmware, then one whose storage is too small for the
				// project.
				foreach (string[] options in new[] { new[] { "1.6.0.100" }, new[] { "1.6.3.120", "--storage", "20" } })
					using (Panel panel = new Panel(options[0], options.Skip(1).ToArray()))
					{
						Project(window, "Old", panel.PathOf("Project"));
						Discover(window, "127.0.0.1").Selected = true;
						SelectLocal(window, "Line 4");
						string message = options.Length == 1 ?
							string.Format(Helper.GetString(Define.STRINGID_LATESTSYSTEMREQUIRED), "Line 4", "127.0.0.1", "127.0.0.1") :
							string.Format(Helper.GetString(Define.STRINGID_NOTENOUGHREMOTEFREESPACE), "127.0.0.1", "Line 4");
						Assert.Equal(new[] { message }, Send(window, null, null));
						Assert.False(File.Exists(panel.PathOf("Project/Line 4.lrp")));
					}
			}
		}

		[Fact]
		public void ASendStoppedForWantOfPanelsOrAtAMissingDriverPackageLeavesTheWindowClosableAndOKSendsWithoutIt()
		{
			StoreMachines("127.0.0.9");
			using (MainWindow window = new MainWindow())
			{
				Project(window, "Line 4", window.ProjectFolder);
				SelectLocal(window, "Line 4");
				// The only stored machine does not answer, so no panel can take the send.
				Assert.Equal(new[] { Helper.GetString(Define.STRINGID_NOAVAILABLEMACHINES) }, Send(window, null, null));
			}
			WithModbusPackage(() =>
			{
				using (MainWindow window = new MainWindow())
				using (Panel panel = new Panel("1.6.3.120"))
				{
					Project(window, "Old", panel.PathOf("Project"));
					Project(window, "Line 4", window.ProjectFolder, "Profibus,Modbus");
					Discover(window, "127.0.0.1").Selected = true;
					SelectLocal(window, "Line 4");
					// The project needs a Profibus package that is not beside the exe. Cancel
					// stops the send, and OK sends without that package.
					Assert.Equal(new[] { Helper.GetString(Define.STRINGID_DRIVERFILESDONOTEXIST) }, Send(window, null, null, DialogResult.Cancel));
					Assert.False(File.Exists(panel.PathOf("Project/Line 4.lrp")));
					Assert.Equal(new[] { Helper.GetString(Define.STRINGID_DRIVERFILESDONOTEXIST) }, Send(window, null, null, DialogResult.OK));
					MainWindow.PumpUntil(() => Row(window, "127.0.0.1").SubItems[1].Text == "Line 4");
					using (ZipFile drivers = new ZipFile(panel.PathOf("Drivers/Drivers.dpk")))
						Assert.Equal(new[] { "Modbus.dpk" }, drivers.Cast<ZipEntry>().Select(e => e.Name));
				}
			});
		}

		[Fact]
		public void ADesignerClientStopsTheSendAndRuntimeClientsAreAskedAbout()
		{
			using (MainWindow window = new MainWindow())
			{
				Project(window, "Line 4", window.ProjectFolder);
				foreach (string clients in new[] { "--designers", "--runtimes" })
					using (Panel panel = new Panel("1.6.3.120", clients, "1"))
					{
						Project(window, "Old", panel.PathOf("Project"));
						Discover(window, "127.0.0.1").Selected = true;
						SelectLocal(window, "Line 4");
						int message = clients == "--designers" ? Define.STRINGID_DESIGNCLIENTSCONNECTED : Define.STRINGID_RUNCLIENTSCONNECTED;
						Assert.Equal(new[] { string.Format(Helper.GetString(message), "127.0.0.1") }, Send(window, null, null, DialogResult.No));
						Assert.False(File.Exists(panel.PathOf("Project/Line 4.lrp")));
						// Both cases query the panel's status before anything is sent. Answering
						// No leaves the panel without the project.
						Assert.Contains("core.status", panel.Lines);
					}
			}
		}

		[Fact]
		public void CoreRepliesAreReadWhenMungledOrLongerThanOneRead()
		{
			// A panel's name longer than the 1024 bytes of one read makes its project.info reply
			// span two reads.
			string longName = string.Concat(Enumerable.Repeat("press-line-4.", 90));
			using (MainWindow window = new MainWindow())
				foreach (string[] options in new[] { new[] { "--encoding", "mun" }, new[] { "--hostname", longName } })
					using (Panel panel = new Panel("1.6.3.120", options))
					{
						Project(window, "Line 4", panel.PathOf("Project"));
						string name = options[0] == "--hostname" ? longName : "127.0.0.1";
						Assert.Equal(new[] { name, "Line 4", "1.0", MainWindow.Shown(DateTime.Parse(Modified)), "1.6.3" }, Texts(Discover(window, name)));
					}
		}

		[Fact]
		public void StoredDuplicatesAreMarkedAndADiscoveredDuplicateIsDropped()
		{
			// The same machine stored twice. Both rows are marked, and the panel found by Refresh
			// adds no third row.
			StoreMachines("127.0.0.1", "127.0.0.1");
			using (Panel panel = new Panel("1.6.3.120"))
			using (MainWindow window = new MainWindow())
			{
				Project(window, "Line 4", panel.PathOf("Project"));
				Discover(window, "127.0.0.1");
				MainWindow.PumpUntil(() => Remote(window).Items.Cast<ListViewItem>().Count(i => i.ImageIndex == 5) == 2 && Remote(window).Items.Count == 2);
				Remote(window).Items[0].Selected = true;
				// Selecting a marked row tells why it is marked.
				Assert.Equal(Helper.GetString(Define.STRINGID_DUPLICATEMACHINE), window.Get<StatusBarPanel>("statusBarPanelMessage").Text);
			}
		}

		[Fact]
		public void UpdateFirmwareAsks5494BeforeUpdatingA15PanelAndTellsAnUpToDatePanel5325()
		{
			Directory.CreateDirectory(BinFolder);
			BinImage.Write(BinFolder, "nk_1_6_0.bin", "buildinc.dat", Panel.Firmware("2.1.0.17", "1.6.0"));
			try
			{
				using (MainWindow window = new MainWindow())
					foreach (string firmware in new[] { BinImage.OldFormat, "1.6.3.120" })
						using (Panel panel = new Panel(firmware))
						{
							Project(window, "Line 4", panel.PathOf("Project"));
							Discover(window, "127.0.0.1").Selected = true;
							byte[] before = File.ReadAllBytes(panel.PathOf("Root/nk.bin"));
							string message = UpdateFirmware(window, dialog => MainWindow.Field<CheckBox>(dialog, "checkBoxRemoteStartupUser").Checked = true);
							Assert.Equal(firmware == BinImage.OldFormat ? Helper.GetString(Define.STRINGID_FIRMWARE_NET_WARNING) :
								string.Format(Helper.GetString(Define.STRINGID_MACHINEFULLYUPGRADED), "127.0.0.1"), message);
							// The message box is answered No, so the panel's image stays as it
							// was.
							Assert.Equal(before, File.ReadAllBytes(panel.PathOf("Root/nk.bin")));
						}
			}
			finally
			{
				Directory.Delete(BinFolder, true);
			}
		}

		[Fact]
		public void UpdateFirmwareOfAFlashCardAsks5491WhenThePlatformDiffers()
		{
			Directory.CreateDirectory(BinFolder);
			BinImage.Write(BinFolder, "nk_1_6_3.bin", "buildinc.dat", Panel.Firmware("2.1.0.17", "1.6.3.120"));
			string card = MainWindow.TempFolder(), other = MainWindow.TempFolder();
			byte[] before = File.ReadAllBytes(BinImage.Write(card, "nk.bin", "buildinc.dat", Panel.Firmware("2.0.0.5", "1.6.0.10")));
			BinImage.Write(other, "nk.bin", "buildinc.dat", Panel.Firmware("2.1.0.17", "1.6.0.10"));
			// Removable cards are read from this variable, colon separated, and each is listed as
			// its folder plus a backslash.
			Environment.SetEnvironmentVariable("OFFLINEHOST_REMOVABLE", card + ":" + other);
			try
			{
				using (MainWindow window = new MainWindow())
				{
					Row(window, card + "\\").Selected = true;
					string message = UpdateFirmware(window, dialog => { });
					// Takes the image name, the image's platform and the card's platform.
					Assert.Equal(string.Format(Helper.GetString(Define.STRINGID_PLATFORMCONFLICT), "nk_1_6_3.bin", "2.1.0.17", "2.0.0.5"), message);
					// The card chosen in the dialog is checked, not the one selected in the list.
					Row(window, card + "\\").Selected = false;
					Row(window, other + "\\").Selected = true;
					Assert.Equal(message, UpdateFirmware(window, dialog =>
					{
						MainWindow.Field<ComboBox>(dialog, "comboBoxRemoteMachineList").SelectedItem = card + "\\";
						MainWindow.Field<ComboBox>(dialog, "comboBoxSystemFileList").SelectedIndex = 0;
					}));
					// The refused update leaves the card's image as it was.
					Assert.Equal(before, File.ReadAllBytes(Path.Combine(card, "nk.bin")));
				}
			}
			finally
			{
				// Cleared so that later windows list no cards.
				Environment.SetEnvironmentVariable("OFFLINEHOST_REMOVABLE", null);
				Directory.Delete(BinFolder, true);
			}
		}
	}
}
