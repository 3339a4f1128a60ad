/*
 * How Close treats unsaved changes, with values fixed at 0, 1 and 2.
 */
namespace Addin.Logic.Enums
{
    public enum DocumentSaveOptions
    {
        SaveChanges = 0,
        DontSaveChanges = 1,
        PromptToSaveChanges = 2,
    }
}
