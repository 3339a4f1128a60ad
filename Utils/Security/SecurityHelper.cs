using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Utils.Security
{
	/// <summary>
	/// Helper for security related issues.
	/// </summary>
	public static class SecurityHelper
	{
		/// <summary>
		/// Gets group name by a given SID.
		/// </summary>
		/// <param name="sid">SID to gets security info for.</param>
		/// <returns>Group name, or null if it cannot be resolved.</returns>
		public static string GetGroupNameBySid(string sid)
		{
			// Any failure in the lookup, including an unknown or malformed SID, ends as null here
			// rather than an exception.
			GroupInfo? groupInfo = GetGroupInfoBySid(sid);
			if (groupInfo == null) return null;

			return groupInfo.Value.Name;
		}

		/// <summary>
		/// Gets domain by a given SID.
		/// </summary>
		/// <param name="sid">SID to gets security info for.</param>
		/// <returns>Domain, or null if it cannot be resolved.</returns>
		public static string GetUserDomainBySid(string sid)
		{
			GroupInfo? groupInfo = GetGroupInfoBySid(sid);
			if (groupInfo == null) return null;

			return groupInfo.Value.Domain;
		}

		/// <summary>
		/// Gets group info by a given SID.
		/// </summary>
		/// <param name="sid">SID to gets security info for.</param>
		/// <returns>SecurityHelper.GroupInfo structure that contains group name and domain.</returns>
		public static GroupInfo? GetGroupInfoBySid(string sid)
		{
			try
			{
				// GetNameBySid returns null on failure, so Contains throws; the catch below turns
				// that into a null result.
				string groupName = GetNameBySid(sid);
				if(groupName.Contains(@"\"))
				{
					string groupDomain = groupName.Split('\\')[0];
					// Accounts in the BUILTIN domain are given "." as their domain, so FullName
					// reads like ".\Users" for a local group.
					groupDomain = groupDomain.Equals("BUILTIN") ? "." : groupDomain;
					// Only the first two parts are kept; a name is expected to hold at most one
					// backslash.
					groupName = groupName.Split('\\')[1];

					return new GroupInfo(groupDomain, groupName);
				}
				else
				{
					// A name with no domain part keeps Domain null, so FullName then starts with a
					// bare backslash.
					return new GroupInfo(null, groupName);
				}
			}
			catch(Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Gets name by a given Sid.
		/// </summary>
		/// <param name="sid">SID that identifies object.</param>
		/// <returns>Object name (NTAccount), that corresponds to the given SID.</returns>
		public static string GetNameBySid(string sid)
		{
			try
			{
				SecurityIdentifier groupSid = new SecurityIdentifier(sid);
				// Translate throws when the SID cannot be mapped to an account; that case returns
				// null.
				return groupSid.Translate(typeof(NTAccount)).Value;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the current user SID.
		/// </summary>
		/// <returns></returns>
		public static string GetCurrentUserSid()
		{
			try
			{
				using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
				{
					if (identity != null)
					{
						// Returns the SID string form, such as "S-1-5-21-...", not the account name.
						return identity.User.Value;
					}
				}

				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Ensures the access to a given directory for a given identity.
		/// I.e. Adds an access rule to security descriptor.
		/// </summary>
		/// <param name="identity">Identity to ensures rule for.</param>
		/// <param name="directoryInfo">Directory for ensure with.</param>
		/// <param name="rights">Rights to check in rule.</param>
		/// <param name="accessControlType">Access control type, Allow/Deny.</param>
		public static void EnsureDirectoryAccess(string identity, DirectoryInfo directoryInfo, FileSystemRights rights, AccessControlType accessControlType)
		{
			DirectorySecurity directorySecurity = directoryInfo.GetAccessControl();
			// The rule is inherited by subfolders and files, and it is added next to existing
			// rules rather than replacing them.
			directorySecurity.AddAccessRule(new FileSystemAccessRule(identity, rights, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, accessControlType));
			// Nothing changes on disk until this write; it needs the right to change permissions
			// on the folder.
			directoryInfo.SetAccessControl(directorySecurity);
		}

		/// <summary>
		/// Checks the directory access for a given user.
		/// </summary>
		/// <param name="user"></param>
		/// <param name="principal"></param>
		/// <param name="directory"></param>
		/// <param name="rights"></param>
		/// <returns></returns>
		public static bool CheckDirectoryAccess(WindowsIdentity user, IPrincipal principal, DirectoryInfo directory, FileSystemRights rights)
		{
			DirectorySecurity directorySecurity = directory.GetAccessControl();

			// Both explicit and inherited rules are read, with identities as SIDs so the cast in
			// IsRuleAppliedToUser holds.
			AuthorizationRuleCollection rules = directorySecurity.GetAccessRules(true, true, typeof(SecurityIdentifier));
			// result stays true until some rule that matches the user grants every requested
			// right; the method returns its negation, unless a matching rule denies one of them.
			bool result = true;

			for (int i = 0; i < rules.Count; i++)
			{
				FileSystemAccessRule rule = rules[i] as FileSystemAccessRule;

				if (rule != null && IsRuleAppliedToUser(user, principal, rule))
				{
					// A deny rule for the user or one of the user's groups that holds any requested
					// right wins over every allow rule, as the system checks it.
					if (rule.AccessControlType.Equals(AccessControlType.Deny) && (rule.FileSystemRights & rights) != 0)
					{
						return false;
					}
					result &= !IsRightsAppliedToRule(rule, rights);
				}
			}

			return !result;
		}

		/// <summary>
		/// Checks if a given rule is applied to a given user.
		/// </summary>
		/// <param name="user">User to check with.</param>
		/// <param name="principal">Principal to check by.</param>
		/// <param name="rule">Rule that should or should not be applied to a user.</param>
		/// <returns></returns>
		public static bool IsRuleAppliedToUser(WindowsIdentity user, IPrincipal principal, FileSystemAccessRule rule)
		{
			WindowsPrincipal windowsPrincipal = principal as WindowsPrincipal;
			// IsInRole also covers groups the principal belongs to, beyond the token's own group
			// list.
			if (Equals(user.User, rule.IdentityReference) || (windowsPrincipal != null && windowsPrincipal.IsInRole((SecurityIdentifier)rule.IdentityReference)))
			{
				return true;
			}

			if (user.Groups != null)
			{
				foreach (IdentityReference r in user.Groups)
				{
					if (r.Equals(rule.IdentityReference))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if a rights are applied for a given rule.
		/// </summary>
		/// <param name="rule"></param>
		/// <param name="rights"></param>
		/// <returns></returns>
		public static bool IsRightsAppliedToRule(FileSystemAccessRule rule, FileSystemRights rights)
		{
			bool denyRights = IsDenyTo(rule, rights);
			bool allowRights = IsAllowTo(rule, rights);

			// Within one rule, Allow and Deny are exclusive, so this is just IsAllowTo for a
			// single rule.
			return allowRights && !denyRights;
		}

		/// <summary>
		/// Checks if a given rule contains deny access for a given rights.
		/// </summary>
		/// <param name="rule"></param>
		/// <param name="rights"></param>
		/// <returns></returns>
		public static bool IsDenyTo(FileSystemAccessRule rule, FileSystemRights rights)
		{
			// Every requested bit must be present; for example, asking for Read | Write against a
			// rule holding only Read gives false.
			if (rule.AccessControlType.Equals(AccessControlType.Deny) &&
				(rule.FileSystemRights & rights) == rights)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Checks if a given rule contains allow access for a given rights.
		/// </summary>
		/// <param name="rule"></param>
		/// <param name="rights"></param>
		/// <returns></returns>
		public static bool IsAllowTo(FileSystemAccessRule rule, FileSystemRights rights)
		{
			if (rule.AccessControlType.Equals(AccessControlType.Allow) &&
				(rule.FileSystemRights & rights) == rights)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Group Info
		/// </summary>
		public struct GroupInfo
		{
			/// <summary>
			/// Gets Full name combined from domain and name.
			/// </summary>
			public string FullName
			{
				// Domain "." and Name "Users" give ".\Users".
				get { return string.Format(@"{0}\{1}", Domain, Name); }
			}

			/// <summary>
			/// Group domain.
			/// </summary>
			public string Domain;

			/// <summary>
			/// Group name.
			/// </summary>
			public string Name;

			/// <summary>
			/// Initializes a new instance of the SecurityHelper.GroupInfo struct.
			/// </summary>
			/// <param name="domain"></param>
			/// <param name="name"></param>
			public GroupInfo(string domain, string name)
			{
				Domain = domain;
				Name = name;
			}
		}
	}
}
