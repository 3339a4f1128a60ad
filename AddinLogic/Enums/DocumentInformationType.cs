/*
 * Kinds of information ISelectionWrapper.GetInformation can return; only one is defined.
 */
namespace Addin.Logic.Enums
{
    public enum DocumentInformationType
    {
        ActiveEndAdjustedPageNumber,
    }
}
