// Stands in for the parts of vbAccelerator.Components.Shell that OfflineHost names but that are not
// in its tree: the event argument types of the delegates in ShellFileDialogs.cs, and FolderBrowser,
// the shell's browse-for-computer dialog (formAddMachine.cs), here a plain dialog that asks for a
// computer name or address.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace vbAccelerator.Components.Shell
{
	public class SelectionChangedEventArgs : EventArgs
	{
	}

	public class ValidationFailedEventArgs : EventArgs
	{
	}

	public class FolderBrowser
	{
		private bool m_BrowseForComputer;
		private bool m_NoNewFolderButton;
		private string m_Title = "";
		private string m_DisplayName = "";

		public bool BrowseForComputer { get { return m_BrowseForComputer; } set { m_BrowseForComputer = value; } }
		public bool NoNewFolderButton { get { return m_NoNewFolderButton; } set { m_NoNewFolderButton = value; } }
		public string Title { get { return m_Title; } set { m_Title = value == null ? "" : value; } }
		/// <summary>The name typed in the dialog, once it was closed with OK.</summary>
		public string DisplayName { get { return m_DisplayName; } }

		public DialogResult ShowDialog() { return ShowDialog(null); }

		public DialogResult ShowDialog(IWin32Window owner)
		{
			using (Form form = new Form())
			{
				Label label = new Label();
				TextBox textBox = new TextBox();
				Button buttonOK = new Button();
				Button buttonCancel = new Button();
				label.Text = m_BrowseForComputer ? "Computer name or address:" : "Folder:";
				label.SetBounds(12, 12, 276, 16);
				textBox.SetBounds(12, 32, 276, 20);
				buttonOK.Text = "OK";
				buttonOK.DialogResult = DialogResult.OK;
				buttonOK.SetBounds(132, 64, 75, 23);
				buttonCancel.Text = "Cancel";
				buttonCancel.DialogResult = DialogResult.Cancel;
				buttonCancel.SetBounds(213, 64, 75, 23);
				form.Text = m_Title;
				form.ClientSize = new Size(300, 99);
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.MaximizeBox = false;
				form.MinimizeBox = false;
				form.ShowInTaskbar = false;
				form.StartPosition = FormStartPosition.CenterParent;
				form.Controls.AddRange(new Control[] { label, textBox, buttonOK, buttonCancel });
				form.AcceptButton = buttonOK;
				form.CancelButton = buttonCancel;
				DialogResult result = form.ShowDialog(owner);
				if (result == DialogResult.OK)
					m_DisplayName = textBox.Text.Trim();
				return result;
			}
		}
	}
}
