/*
 * Runs save, close, merge and view-state operations on documents in a host collection. Each method
 * looks the document up by id, acts on the wrapper and disposes that wrapper before returning.
 * Results come back as DocumentContent snapshots taken while the wrapper is still alive. The
 * manager owns the collection and disposes it in Dispose.
 */
namespace Addin.Logic
{
	using System;

	using global::Addin.Logic.Enums;
	using global::Addin.Logic.Exceptions;

	public class DocumentManager : IDocumentManager, IDisposable
	{
		private IDocumentCollectionWrapper documents;

		public DocumentManager(IDocumentCollectionWrapper documents)
		{
			this.documents = documents;
		}

		public IDocumentContent ReopenDocument(string path)
		{			
			// The return value is built inside the using block, so the wrapper's properties are
			// read before the wrapper is disposed.
			using (IDocumentWrapper reopenedDocument = this.documents.Reopen(path))
			{
				return DocumentContent.Create(reopenedDocument);
			}
		}

		public IDocumentContent SaveDocument(DocumentId documentId)
		{
			using (IDocumentWrapper document = this.documents.Find(documentId))
			{
				// A false result is split two ways: for a document that was never saved it counts
				// as the user cancelling, otherwise as a failed save.
				bool saved = document.Save();
				if (saved)
				{
					return DocumentContent.Create(document);
				}
				if (document.IsNewDocument)
				{
					throw new SaveCancelledException();
				}
				throw new SaveException();
			}
		}

		public IDocumentContent SaveDocumentAs(DocumentId oldDocumentId, DocumentId newDocumentId, bool ui)
		{
			using (IDocumentWrapper document = this.documents.Find(oldDocumentId))
			{
				// The snapshot is read after the save, so when the save succeeds its full name and
				// id reflect the new path.
				bool saved = document.SaveAs(newDocumentId.Value, ui);
				if (saved)
				{
					return DocumentContent.Create(document);
				}
				if (document.IsNewDocument)
				{
					throw new SaveCancelledException();
				}
				throw new SaveException();
			}
		}

		public void CloseDocument(DocumentId documentId)
		{
			using (IDocumentWrapper document = this.documents.Find(documentId))
			{
				// Closes without saving, so any unsaved changes in the document are lost.
				document.Close(DocumentSaveOptions.DontSaveChanges);				
			}
		}

		public bool IsDocumentOpened(DocumentId documentId)
		{
			return documents.IsDocumentOpened(documentId);
		}

		public bool IsAnyDocumentOpened
		{
			get 
			{
				return documents.IsAnyDocumentOpened;
			}
		}

		public DocumentState GetDocumentState(DocumentId documentId)
		{
			using (IDocumentWrapper wrapper = this.documents.Find(documentId))
			{				
				return DocumentState.Create(wrapper.WindowProperties);
			}
		}

		public void SetDocumentState(DocumentState state, DocumentId documentId)
		{
			using (IDocumentWrapper document = this.documents.Find(documentId))
			{
				IWindowPropertiesWrapper props = document.WindowProperties;
				using (ISelectionWrapper selection = props.GetSelection())
				{
					// A null selection skips all three steps. Otherwise the page is changed first,
					// and the start and end indices are set afterwards.
					if (!selection.IsNull)
					{
						selection.GoToPage(state.PageNumber);
						selection.StartIndex = state.SelectionStart;
						selection.EndIndex = state.SelectionEnd;
					}
				}
				// Zoom is written only when the window currently reports a zoom value; otherwise
				// the zoom stored in the state is ignored.
				if (props.Zoom.HasValue)
				{
					props.Zoom = state.Zoom;
				}
			}
		}

		public void Merge(DocumentId documentId, string fileName)
		{
			using (IDocumentWrapper document = this.documents.Find(documentId))
			{
				document.MergeFrom(fileName);
			}
		}

		public void SetDocumentSaved(DocumentId documentId, bool saved)
		{
			using (IDocumentWrapper document = this.documents.Find(documentId))
			{
				document.SetSaved(saved);
			}
		}

		public void Dispose()
		{
			// Nulling the field after disposal makes a second Dispose call do nothing.
			if (this.documents != null)
			{
				this.documents.Dispose();
			}
			this.documents = null;
		}
	}
}
