/*
 * Keeps one CacheData per full name in a dictionary. Each name is lower-cased with invariant rules
 * before any lookup, so names that differ only in letter case share one entry; a null name throws
 * at ToLowerInvariant.
 */
using System.Collections.Generic;

namespace Addin.Logic
{
	public class CacheDataManager
	{
		private readonly Dictionary<string, CacheData> cache;


		public CacheDataManager()
		{
			cache = new Dictionary<string, CacheData>();
		}

		/// <summary>
		/// Throws KeyNotFoundException when the name is absent, so call Contains first.
		/// </summary>
		public CacheData this[string fullName]
		{
			get
			{
				fullName = fullName.ToLowerInvariant();
				return cache[fullName];
			}
		}

		public bool Contains(string fullName)
		{
			fullName = fullName.ToLowerInvariant();
			return cache.ContainsKey(fullName);
		}

		public void UpdateOrAdd(string fullName, CacheData cacheData)
		{
			fullName = fullName.ToLowerInvariant();

			// Removing before adding replaces an existing entry, because Add alone would throw on
			// a duplicate key.
			if (cache.ContainsKey(fullName))
			{
				cache.Remove(fullName);
			}

			cache.Add(fullName, cacheData);
		}

		/// <summary>
		/// Changes the stored object in place and returns that same object. For example, a count of
		/// 5 plus 3 gives 8. Throws if the name is absent.
		/// </summary>
		public CacheData Increment(string fullName, int count)
		{
			var cachedData = this[fullName];
			cachedData.RevisionCount += count;
			return cachedData;
		}
	}
}
