using System.Runtime.InteropServices;

namespace Utils.Win32
{
	/// <summary>
	/// Sdt window placement.
	/// </summary>
	[System.Serializable]
	public struct WindowPlacement
	{
		/// <summary>
		/// Length.
		/// </summary>
		public int Length;

		/// <summary>
		/// Flags.
		/// </summary>
		public int Flags;

		/// <summary>
		/// ShowCmd.
		/// </summary>
		public ShowWindowCommand ShowCmd;

		/// <summary>
		/// MinPosition.
		/// </summary>
		public PointApi MinPosition;

		/// <summary>
		/// MaxPosition.
		/// </summary>
		public PointApi MaxPosition;

		/// <summary>
		/// NormalPosition as the native RECT holds it: left, top, right, bottom.
		/// </summary>
		private int normalLeft, normalTop, normalRight, normalBottom;

		/// <summary>
		/// NormalPosition.
		/// </summary>
		public System.Drawing.Rectangle NormalPosition {
			get { return System.Drawing.Rectangle.FromLTRB(normalLeft, normalTop, normalRight, normalBottom); }
			set { normalLeft = value.Left; normalTop = value.Top; normalRight = value.Right; normalBottom = value.Bottom; }
		}

		/// <summary>
		/// Gets a new Utils.Win32.WindowPlacement.
		/// </summary>
		public static WindowPlacement Default {
			get {
				WindowPlacement placement = new WindowPlacement();
				// Length must be set to the size of the struct before it is passed to the native
				// call.
				placement.Length = Marshal.SizeOf(placement);

				return placement;
			}
		}
	}
}
