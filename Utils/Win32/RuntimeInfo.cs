using System;

namespace Utils.Win32
{
	/// <summary>
	/// Options to use when querying runtime information.
	/// Can be one of: RuntimeInfo.UpgradeVersion, RuntimeInfo.RequestIA64, RuntimeInfo.RequestAmd64, RuntimeInfo.RequestX86, RuntimeInfo.DoNotReturnDirectory, RuntimeInfo.DoNotReturnVersion, RuntimeInfo.DoNotShowErrorDialog
	/// All flags can be combined except RequestIA64, RequestAmd64, and RequestX86 which are mutually exclusive.
	/// RequestX86 can be used alone or in combination with RequestX86 | UpgradeVersion.
	/// RequestAmd64 can be used alone or in combination with RequestAmd64 | UpgradeVersion.
	/// All other flags are mutually exclusive.
	/// </summary>
	[Flags]
	public enum RuntimeInfo : uint
	{
		/// <summary>
		/// Values are single bits, so they can be combined with a bitwise OR, such as RequestX86 |
		/// UpgradeVersion = 9.
		/// </summary>
		UpgradeVersion = 1, RequestIA64 = 2, RequestAmd64 = 4, RequestX86 = 8, DoNotReturnDirectory = 16, DoNotReturnVersion = 32, DoNotShowErrorDialog = 64
	}
}
