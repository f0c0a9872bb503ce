/*
 * Handles the form's top-bar buttons and menus. Resizing centres the embedded browser in the tab
 * area, and each button drops its context menu just below itself. The menu items open the user
 * guide or the About box, set one of three browser sizes, or switch the upgrade-prompt setting and
 * save it for the current user in the registry.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace OfflineHost
{
	/// <summary>
	/// Summary description for formMain.
	/// </summary>
	public partial class formMain : System.Windows.Forms.Form, MsHtmHstInterop.IDocHostUIHandler
	{
		private void OnSizeChanged(object sender, System.EventArgs e) 
		{
			// The browser is centred inside a 16-pixel margin. For example, a client width of 1000
			// and m_BrowserWidth 640 give (1000 - 32 - 645) / 2 + 16 = 177. A negative result is
			// clamped to 0 on very narrow windows.
			int browserLeft = ((tabCtlMain.ClientSize.Width - 32 - (m_BrowserWidth + 5)) / 2) + 16;
			if (browserLeft < 0)
				browserLeft = 0;

			webBrowser.Top = 0;
			webBrowser.Left = browserLeft;
		}

		private void cmdSettings_Click(object sender, System.EventArgs e)
		{
			// An offset of the button's height places the menu's top-left corner at the button's
			// bottom-left corner.
			Point pnt = new Point(0, cmdSettings.Height);
			ctxMnuSettings.Show(cmdSettings, pnt);		
		}

		private void cmdDisplay_Click(object sender, System.EventArgs e)
		{
			Point pnt = new Point(0, cmdDisplay.Height);
			ctxMnuDisplay.Show(cmdDisplay, pnt);		
		}

		private void cmdHelp_Click(object sender, System.EventArgs e)
		{
			Point pnt = new Point(0, cmdHelp.Height);
			ctxMnuHelp.Show(cmdHelp, pnt);		
		}

		private void cmdClose_Click(object sender, System.EventArgs e)
		{
			Point pnt = new Point(0, cmdClose.Height);
			ctxMnuClose.Show(cmdClose, pnt);		
		}

		private void mnuHelpUG_Click(object sender, System.EventArgs e)
		{
			// open user guide
			try
			{
				// Any exception while opening the guide shows the help-not-found message instead.
				Help.ShowHelp(this, "Help\\IXUG.pdf");
			}
			catch
			{
				MessageBoxShow(Helper.GetString(Define.STRINGID_HELPDNE), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
		}

		private void mnuHelpAbout_Click(object sender, System.EventArgs e)
		{
			frmAbout frmAbout = new frmAbout(m_FlashPlayerVersion);
			frmAbout.ShowDialog(this);
			// A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
			frmAbout.Dispose();
		}

		private void mnuDispSmall_Click(object sender, System.EventArgs e)
		{
			SetBrowserDimensions((int)EnumBrowserSize.S57);
		}

		private void mnuDispMed_Click(object sender, System.EventArgs e)
		{
			SetBrowserDimensions((int)EnumBrowserSize.S8);
		}

		private void mnuDispLarge_Click(object sender, System.EventArgs e)
		{
			SetBrowserDimensions((int)EnumBrowserSize.S104);
		}

		private void mnuSettPromptUp_Click(object sender, System.EventArgs e)
		{
			// The menu tick is switched first, and the new state is what gets saved. The key is
			// created when it does not exist yet, and SetValue stores the bool as the string
			// "True" or "False".
			mnuSettPromptUp.Checked = !(mnuSettPromptUp.Checked);
			// save setting is registry
			Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager", true);
			if (regKey == null)
				regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\TELBEZO Seldelio Automation\\Interact Xpress Manager");
			regKey.SetValue("PromptForUpgrade", mnuSettPromptUp.Checked);
			regKey.Close();
		}
	}
}
