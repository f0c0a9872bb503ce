// Stands in for IPAddressControlLib.IPAddressControl (the four-field IP address box) used by
// formAddMachine.cs: a text box that takes what the four fields take, at most four parts
// between dots, each a number 0-255; its Text the dotted address.
using System;
using System.Linq;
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
			if (!char.IsControl(e.KeyChar))
			{
				string[] parts = Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, e.KeyChar.ToString()).Split('.');
				if (parts.Length > 4 || !parts.All(p => p.Length <= 3 && p.All(char.IsDigit) && int.Parse("0" + p) <= 255))
					e.Handled = true;
			}
			base.OnKeyPress(e);
		}
	}
}
