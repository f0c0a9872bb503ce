// Stands in for IPAddressControlLib.IPAddressControl (the four-field IP address box) used by
// formAddMachine.cs: a text box that takes digits and dots, its Text the dotted address.
using System;
using System.Windows.Forms;

namespace IPAddressControlLib
{
	public class IPAddressControl : TextBox
	{
		public IPAddressControl()
		{
			MaxLength = 15;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '.')
				e.Handled = true;
			base.OnKeyPress(e);
		}
	}
}
