/*
 * Stands in for an Excel selection: every member returns zero or false, does nothing, or discards
 * the value it is given.
 */
namespace Addin.UI
{
	#region Usings

	using Logic;
	using Logic.Enums;

	#endregion

	/// <summary>
	/// ISelectionWrapper for Excel selection.
	/// </summary>
	internal class ExcelSelection : ISelectionWrapper
	{
		#region ISelectionWrapper Members

		public int StartIndex { get { return 0; } set {} }

		public int EndIndex { get { return 0; } set {} }

		public object GetInformation(DocumentInformationType type)
		{
			return 0;
		}

		public void GoToPage(int number)
		{
			return;
		}

		public bool IsNull { get { return false; } }

		public void Dispose()
		{}

		#endregion
	}
}
