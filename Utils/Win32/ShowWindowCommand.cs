namespace Utils.Win32
{
	/// <summary>
	/// Show state of a window (the SW_* values).
	/// </summary>
	public enum ShowWindowCommand
	{
		Normal = 1,
		Minimized = 2,
		Maximized = 3,
		ShowNoActivate = 4
	}
}
