namespace OfflineHost
{
	/// <summary>
	/// Visual state of a BitmapButton.
	/// </summary>
	public enum BtnState 
	{
		/// <summary>
		/// Inactive is the default value, 0.
		/// </summary>
		Inactive,
		Normal,
		MouseOver,
		Pushed
	}
} // namespace OfflineHost
