namespace vbAccelerator.Components.Shell
{
	/// <summary>
	/// A delegate to receive filename selection changed events
	/// from the CitrusOpenFileDialog or CitrusSaveFileDialog.
	/// </summary>
	public delegate void SelectionChangedEventHandler(
		object sender, SelectionChangedEventArgs e);

	/// <summary>
	/// A delegate for validation errors from the CitrusSaveFileDialog.
	/// </summary>
	public delegate void ValidationFailedEventHandler(
		object sender, ValidationFailedEventArgs e);
     
} // namespace vbAccelerator.Components.Shell
