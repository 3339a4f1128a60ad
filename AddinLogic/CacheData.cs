/*
 * Holds a document's log entries together with a revision count. The entry list is fixed at
 * construction, while the count can change.
 */
using System.Collections.Generic;

namespace Addin.Logic
{
	public class CacheData
	{
		private readonly List<LogEntry> entries;
		private int revisionCount;


		public CacheData(List<LogEntry> entries, int revisionCount)
		{
			this.entries = entries;
			this.revisionCount = revisionCount;
		}

		public List<LogEntry> LogEntries
		{
			get
			{
				// Returns the stored list itself, so callers that modify it change the cached
				// entries.
				return this.entries;
			}
		}
		public int RevisionCount 
		{ 
			get 
			{ 
				return this.revisionCount;
			}
			set
			{
				this.revisionCount = value;
			}
		}
	}
}
