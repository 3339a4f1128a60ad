using System;
using Microsoft.Win32;

namespace Utils.Win32
{
	/// <summary>
	/// Helper for Win32 Registry related stuff.
	/// </summary>
	public class Win32RegistryHelper
	{
		/// <summary>
		/// Reads a value from the  HKEY_CURRENT_USER\SOFTWARE\parentKeyName\childKeyName registry key.
		/// </summary>
		/// <param name="parentKeyName"></param>
		/// <param name="childKeyName"></param>
		/// <returns></returns>
		public virtual string ReadHKCUSoftwareRegistryValue(string parentKeyName, string childKeyName)
		{
			// The keys opened here are never disposed.
			RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey("Software");
			if (softwareKey == null)
			{
				return null;
			}

			RegistryKey parentKey = softwareKey.OpenSubKey(parentKeyName);
			if (parentKey == null)
			{
				return null;
			}

			// The cast throws if the value exists but is not a string; a missing value gives null.
			return (string)parentKey.GetValue(childKeyName);
		}

		/// <summary>
		/// Creates or updates a given value in the HKEY_CURRENT_USER\SOFTWARE\parentKeyName\childKeyName registry key.
		/// </summary>
		/// <param name="parentKeyName">Parent key name.</param>
		/// <param name="childKeyName">Child key name.</param>
		/// <param name="value">Value to write.</param>
		/// <exception cref="ApplicationException"></exception>
		public virtual void WriteHKCUSoftwareRegistryValue(string parentKeyName, string childKeyName, string value)
		{
			// Opens Software with write access, which the call to CreateSubKey needs.
			RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey("Software", true);
			if (softwareKey == null)
			{
				throw new ApplicationException("Cannot find registry key HKEY_CURRENT_USER\\SOFTWARE.");
			}

			// Opens the key if it already exists and creates it otherwise.
			RegistryKey parentKey = softwareKey.CreateSubKey(parentKeyName, RegistryKeyPermissionCheck.Default);
			if (parentKey == null)
			{
				throw new ApplicationException(@"Cannot create registry key HKEY_CURRENT_USER\SOFTWARE\SolbeRa.");
			}

			parentKey.SetValue(childKeyName, value);
		}
	}
}
