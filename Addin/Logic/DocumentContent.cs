/*
 * Holds a snapshot of one open document's properties, filled either from a document wrapper
 * through Create or from another content object through Update. The constructor derives the
 * document id from the full name, but SetDocumentId and Update can replace it later, so the id and
 * the name need not stay in step. Only the id and the unsaved-changes flag have setters; other
 * fields change only through Update.
 */
namespace Addin.Logic
{
	using global::Utils.FileSystem;
	using global::Addin.Logic.Exceptions;
	using System.IO;

	public class DocumentContent : IDocumentContent
	{
		private bool allowMultiEditing;
		private bool isReadOnly;
		private string fullName;		
		private DocumentId documentId;		
		private bool isNewDocument;
		private bool hasDocumentAnyUnsavedChanges;
		private bool isFormat97OrEarlier;
		
		public bool GetAllowMultiEditing()
		{
			return allowMultiEditing;
		}

		public void SetDocumentId(DocumentId newDocumentId)
		{
			this.documentId = newDocumentId;
		}

		/// <summary>
		/// Builds a sibling path in the same folder, with "~~" put before the file name and the
		/// extension kept: "C:\docs\report.docx" gives "C:\docs\~~report.docx". It is built from
		/// the full name, not from the current document id.
		/// </summary>
		public DocumentId GetTempDocumentId()
		{
			string fileName = GetFullName();
			string tempFileName = Path.Combine(
				Path.GetDirectoryName(fileName),
				string.Format("~~{0}{1}", Path.GetFileNameWithoutExtension(fileName), this.GetExtension())
				);
			return new DocumentId(tempFileName);
		}

		public bool GetIsReadOnly()
		{
			return isReadOnly;
		}

		public string GetFullName()
		{
			return fullName;
		}

		public string GetExtension()
		{
			// Path.GetExtension returns null only for a null path, so a missing name yields ""
			// here rather than null.
			return Path.GetExtension(GetFullName()) ?? "";
		}

		public DocumentId GetDocumentId()
		{
			return this.documentId;
		}

		public bool GetIsNewDocument()
		{
			return isNewDocument;
		}

		public bool GetHasDocumentAnyUnsavedChanges()
		{
			return hasDocumentAnyUnsavedChanges;
		}

		public bool GetIsFormat97OrEarlier()
		{
			return isFormat97OrEarlier;
		}

		/// <summary>
		/// Decided from the stored full name, not from the document id.
		/// </summary>
		public bool GetIsOpenedByUrl()
		{
			return UriHelper.IsUri(this.fullName);
		}

		public void SetHasDocumentAnyUnsavedChanges(bool value)
		{
			this.hasDocumentAnyUnsavedChanges = value;
		}

		public DocumentContent(
			bool isReadOnly,
			string fullName,
			bool isNewDocument,
			bool hasDocumentAnyUnsavedChanges,
			bool isFormat97OrEarlier,
			bool multiUserEditing)
		{
			this.isReadOnly = isReadOnly;
			this.fullName = fullName;			
			this.isNewDocument = isNewDocument;
			this.hasDocumentAnyUnsavedChanges = hasDocumentAnyUnsavedChanges;
			this.isFormat97OrEarlier = isFormat97OrEarlier;
			this.allowMultiEditing = multiUserEditing;
			this.documentId = new DocumentId(fullName);
		}

		public static DocumentContent Create(IDocumentWrapper document)
		{
			if (document == null)
			{
				// A null wrapper gives a null snapshot instead of an exception, so callers must
				// check the result.
				return null;
			}
			return new DocumentContent(
				document.IsReadOnly, document.FullName, document.IsNewDocument,
				document.HasDocumentAnyUnsavedChanges, document.IsFormat97OrEarlier, document.MultiUserEditing);
		}

		/// <summary>
		/// Overwrites every field, including the id, so an id set earlier through SetDocumentId is
		/// replaced.
		/// </summary>
		public void Update(IDocumentContent content)
		{
			this.isReadOnly = content.GetIsReadOnly();
			this.fullName = content.GetFullName();
			this.isNewDocument = content.GetIsNewDocument();
			this.hasDocumentAnyUnsavedChanges = content.GetHasDocumentAnyUnsavedChanges();
			this.isFormat97OrEarlier = content.GetIsFormat97OrEarlier();
			this.documentId = content.GetDocumentId();
			this.allowMultiEditing = content.GetAllowMultiEditing();
		}
	}
}
