namespace Utils.Win32
{
	/// <summary>
	/// Point api.
	/// </summary>
	public struct PointApi
	{
		/// <summary>
		/// X.
		/// </summary>
		public int X;

		/// <summary>
		/// Y.
		/// </summary>
		public int Y;
	}
}
