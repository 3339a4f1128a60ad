/*
 * License kinds. LicenseTypeWriter writes the numeric value as a two-digit prefix.
 */
namespace Licensing
{
	public enum LicenseType
	{
		Unknown,
    AutoEvaluation,
    AnonymousEvaluation,
    AnonymousPersonal,
    AnonymousCorporate,
    /// <summary>
    /// Aliases share values, so Personal equals AnonymousPersonal, which is 3.
    /// </summary>
    Evaluation = AnonymousEvaluation,
    Personal = AnonymousPersonal,
    Corporate = AnonymousCorporate
	}
}
