namespace Addin.Logic
{
    /// <summary>
    /// Marks the pre-check interfaces of the automata, which AutoFactory.CreateChecker serves.
    /// </summary>
    public interface IChecker
    {
    }
}
