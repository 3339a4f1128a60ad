/*
 * Displays a document's log from its full name and cached data.
 */
using Addin.Logic;

namespace Addin.Logic.Views 
{
	public interface IShowLogView : IView
	{
		void Execute(string fullName, CacheData cacheData);
	}
}
