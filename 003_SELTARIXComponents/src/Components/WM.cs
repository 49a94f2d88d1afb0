namespace SELTARIX.Components.Components
{
	/// <summary>
	/// The Windows messages ListView handles.
	/// </summary>
	public enum WM
	{
		WM_LBUTTONDOWN = 0x0201,
		WM_LBUTTONDBLCLK = 0x0203
	}
}
