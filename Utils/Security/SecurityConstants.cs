namespace Utils.Security
{
	/// <summary>
	/// Defines security related constants.
	/// </summary>
	public static class SecurityConstants
	{
		/// <summary>
		/// Well known BUILTIN Users SID.
		/// </summary>
		public const string GROUP_USERS_SID = "S-1-5-32-545";

		/// <summary>
		/// Well known BUILTIN Administrators SID.
		/// </summary>
		public const string GROUP_ADMINISTRATORS_SID = "S-1-5-32-544";
		/// <summary>
		/// Well known Everyone SID.
		/// </summary>
		public const string GROUP_EVERYONE_SID = "S-1-1-0";
		/// <summary>
		/// The values below are plain strings, not SIDs or account names.
		/// </summary>
		public const string CURRENT_USER_SID = "CURRENT_USER_SID";

		public const string CURRENT_USER_NAME = "CURRENT_USER_NAME";
		public const string GROUP_USERS_NAME = "GROUP_USERS";
		public const string GROUP_ADMINISTRATORS_NAME = "GROUP_ADMINISTRATORS";
		public const string GROUP_EVERYONE_NAME = "GROUP_EVERYONE";
	}
}
