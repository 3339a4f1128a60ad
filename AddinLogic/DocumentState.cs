/*
 * Captures a document window's selection range, the page number at the selection's active end and
 * the zoom, for IDocumentManager to get and set.
 */
using Addin.Logic.Enums;

namespace Addin.Logic
{
	public class DocumentState
	{
		public int SelectionStart;
		public int SelectionEnd;
		public int PageNumber;
		public int Zoom;

		private DocumentState()
		{
		}

		/// <summary>
		/// Fields stay 0 when the selection is null or the zoom has no value.
		/// </summary>
		public static DocumentState Create(IWindowPropertiesWrapper properties)
		{
			var state = new DocumentState();
			// The selection wrapper is disposed as soon as its values are read.
			using (var selection = properties.GetSelection())
			{
				if (!selection.IsNull)
				{
					state.SelectionStart = selection.StartIndex;
					state.SelectionEnd = selection.EndIndex;
					// GetInformation returns object, so this is an unboxing cast, and a value that
					// isn't an int throws InvalidCastException.
					state.PageNumber = (int) selection.GetInformation(DocumentInformationType.ActiveEndAdjustedPageNumber);
				}
			}

			var zoom = properties.Zoom;
			if (zoom.HasValue)
			{
				state.Zoom = properties.Zoom.Value;
			}

			return state;
		}
	}
}
