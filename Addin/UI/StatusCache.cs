/*
 * Caches a DocumentStatus per DocumentId and guards every access to the dictionary with one lock,
 * so it can be read and written from several threads. Lookups report absence through an out flag
 * instead of throwing, and enumeration works on a snapshot.
 */
using System.Collections;
using System.Collections.Generic;
using Addin.Resources;
using Addin.Logic;
using Utils.Logging;

namespace Addin.UI
{
    public class StatusCache : IStatusCache, IEnumerable<KeyValuePair<DocumentId, DocumentStatus>>
    {
        private Dictionary<DocumentId, DocumentStatus> svnStatusCache = new Dictionary<DocumentId, DocumentStatus>();
        private object syncObj = new object();

        /// <summary>
        /// A missing id gives exists false and a new DocumentStatus, not null.
        /// </summary>
        public DocumentStatus TryGetValue(DocumentId documentId, out bool exists)
        {
            lock (syncObj)
            {
                if (!svnStatusCache.ContainsKey(documentId))
                {
                    exists = false;
                    return new DocumentStatus();
                }
                exists = true;
                return svnStatusCache[documentId];
            }
        }

        public void Update(DocumentId docId, DocumentStatus status)
        {
            lock (syncObj)
            {
                svnStatusCache[docId] = status;
            }
        }

        /// <summary>
        /// Updates only the in-memory flag of an existing entry and returns whether it did so. It
        /// refuses to clear a set flag: if the cached flag is true and false is passed, it returns
        /// false and leaves the entry. If the cached flag is false and true is passed, it stores
        /// true and returns true. A missing entry also returns false.
        /// </summary>
        public bool UpdateWithDiskStatusCaching
            (DocumentId docId,
            bool isDocumentModifiedInMemory)
        {
            DocumentStatus status;
            lock (syncObj)
            {
                if (!svnStatusCache.ContainsKey(docId))
                {
                    return false;
                }

                status = svnStatusCache[docId];

                if (status.ModifiedInMemory && !isDocumentModifiedInMemory)
                {
                    return false;
                }

                status.ModifiedInMemory = isDocumentModifiedInMemory;
                svnStatusCache[docId] = status;
            }
            return true;
        }

        /// <summary>
        /// A missing id does not throw; the error is only logged, after the lock is released.
        /// </summary>
        public void Remove(DocumentId docId)
        {
            lock (syncObj)
            {
                if (svnStatusCache.ContainsKey(docId))
                {
                    svnStatusCache.Remove(docId);
                    return;
                }
            }
            Logger.WriteError(LogSource.UI, "Attempting to remove non-existent element.");
        }

        public void Clear()
        {
            lock (syncObj)
            {
                svnStatusCache.Clear();
            }
        }

        public IEnumerator<KeyValuePair<DocumentId, DocumentStatus>> GetEnumerator()
        {
            // A copy taken under the lock is enumerated, so a concurrent Update or Remove cannot
            // break iteration.
            lock (syncObj)
            {
                return new List<KeyValuePair<DocumentId, DocumentStatus>>(svnStatusCache).GetEnumerator();
            }
        }

        /// <summary>
        /// The non-generic enumerator returns the same snapshot.
        /// </summary>
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
