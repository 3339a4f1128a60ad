using System;

namespace Utils.Logging
{
	/// <summary>
	/// <para>Enum of log types.</para>
	/// </summary>
	public enum LogCategory
	{
		/// <summary>
		/// No log.
		/// </summary>
		None = 0,

		/// <summary>
		/// Debug messages.
		/// </summary>
		Debug = 1,

		/// <summary>
		/// Informational messages.
		/// </summary>
		Info = 2,

		/// <summary>
		/// Warnings (something go wrong).
		/// </summary>
		Warning = 3,

		/// <summary>
		/// Critical errors (application has been crashed).
		/// </summary>
		Error = 4,

		/// <summary>
		/// Lowest level: every category is logged.
		/// </summary>
		All = Debug
	}

	/// <summary>
	/// <para>Enum of log sources.</para>
	/// </summary>
	public enum LogSource
	{
		/// <summary>
		/// Unknown.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Source is UI.
		/// </summary>
		Addin = 1,

		/// <summary>
		/// Source is Utils.
		/// </summary>
		Utils = 2,

		/// <summary>
		/// Source is Core.
		/// </summary>
		Core = 3,

		/// <summary>
		/// Source is SVN.
		/// </summary>
		Svn = 4,

		/// <summary>
		/// Source is setup.
		/// </summary>
		Setup = 5,

		/// <summary>
		/// Source is licensing.
		/// </summary>
		Licensing = 6,

		Client = 7,
		SvnTools = 8,
		InstallerUtils = 9,
		Interop = 10,
		MSISetup = 11,
		UICommands = 12,
		Logic = 13,
		UI = 14,
		SlikSvn = 15,
		PRIROVAN = 16,
		UIController = 17,
		General = 18,
		SVNSharp = 19,
		FileSystem = 20
	}

}
