/*
 * Lists four states a control can be in, from Inactive to Pushed.
 */
namespace FirmwareBinVer
{
	public enum BtnState
	{
		/// <summary>
		/// Inactive is 0, so default(BtnState) is Inactive.
		/// </summary>
		Inactive, Normal, MouseOver, Pushed
	};
}
