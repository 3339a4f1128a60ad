using System;

#region Core delegates

namespace Utils
{
	/// <summary>
	/// Represents the method that will handle the System.EventHandler without arguments.
	/// </summary>
	public delegate void Action();

	/// <summary>
	/// Represents the method that will handle the System.EventHandler without arguments.
	/// </summary>
	public delegate void Func();
}
#endregion


#region Core generic delegates

namespace Utils
{
	/// <summary>
	/// Represents the method that has no parameters, but has a return value.
	/// </summary>
	/// <typeparam name="TResult">Return type.</typeparam>
	public delegate TResult Func<TResult>();

	/// <summary>
	/// Represents the method that has one parameter and a return value.
	/// </summary>
	/// <typeparam name="TResult">Return type.</typeparam>
	/// <typeparam name="T1">First param type.</typeparam>
	/// <param name="param1">First parameter.</param>
	public delegate TResult Func<TResult, T1>(T1 param1);
}
#endregion


#region Core application delegates

namespace Utils
{
	/// <summary>
	/// Represents method to check is something is cancelling.
	/// </summary>
	/// <returns>Is something cancelling or not.</returns>
	public delegate bool IsCancellingDelegate();
}
#endregion


#region Core subversion delegates

namespace Utils
{
	/// <summary>
	/// Event that informs about a change in the working copy (e.g. 
	/// a file has been updated from the repository, is added or deleted etc.)
	/// </summary>
	/// <param name="args">Arguments containing information about the SVN action.</param>
	public delegate void NotificationDelegate(NotificationArgs args);
}
#endregion
