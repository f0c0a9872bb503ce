namespace OfflineHost
{
	/// <summary>
	/// The dialogs' button: FirmwareBinVer's BitmapButton under this program's namespace.
	/// </summary>
	public class BitmapButton : FirmwareBinVer.BitmapButton
	{
	}
} // namespace OfflineHost
