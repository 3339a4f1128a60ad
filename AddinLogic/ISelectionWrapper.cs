/*
 * Wraps a document selection: movable start and end indexes, an information lookup, a page jump
 * and a null test. DocumentState reads the indexes only when IsNull is false.
 */
using System;
using Addin.Logic.Enums;

namespace Addin.Logic
{
    public interface ISelectionWrapper : IDisposable
    {
        int StartIndex { get; set; }
        int EndIndex { get; set; }
        object GetInformation(DocumentInformationType type);
        void GoToPage(int number);
        bool IsNull { get; }

    }

}
