using Microsoft.Office.Core;
using Utils.Logging;

namespace Addin.UI.Ribbons
{
    /// <summary>
    /// Used to hack the ribbon api
    /// </summary>
    public class RibbonHelper
    {
        /// <summary>
        /// Gets the Selected Tab index
        /// </summary>
        /// <returns>The tab index.</returns>
        public virtual int? GetSelectedTabIndex(CommandBars commandBars)
        {
            // Tab info comes from the accessibility tree, so it can be missing and yield null.
            Win32RibbonHelper.ChildList childList = GetTabInfo(commandBars);
            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            if (childList == null)
            {
                Logger.WriteWarning(LogSource.UI, @"Can't get tab info.");
                return null;
            }
            return childList.SelectedIndex;
            // ReSharper restore ConditionIsAlwaysTrueOrFalse
        }

        /// <summary>
        /// Walks the accessibility tree from the ribbon property page down to the tab list; returns
        /// null when the ribbon itself is not found.
        /// </summary>
        private Win32RibbonHelper.ChildList GetTabInfo(CommandBars commandBars)
        {
            // ReSharper disable AssignNullToNotNullAttribute
            IAccessible accRibbon = Win32RibbonHelper.GetAccessible(
                commandBars["Ribbon"], Win32RibbonHelper.RoleNumber.ROLE_SYSTEM_PROPERTYPAGE,
                "Ribbon", false);
            // ReSharper restore AssignNullToNotNullAttribute
            if (accRibbon == null)
            {
                return null;
            }
            IAccessible tabs = Win32RibbonHelper.GetAccessible(accRibbon,
                Win32RibbonHelper.RoleNumber.ROLE_SYSTEM_PAGETABLIST, "Ribbon Tabs", true);
            // When the tab list is not found, the result here depends on GetListOfChildren.
            return Win32RibbonHelper.GetListOfChildren(tabs, true);
        }

        /// <summary>
        /// Selects the tab at the index.
        /// </summary>
        /// <param name="index">The index to set.</param>
        /// <returns>True if successful.</returns>
        public virtual bool SetSelectedTabIndex(CommandBars commandBars, int index)
        {
            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            Win32RibbonHelper.ChildList childList = GetTabInfo(commandBars);
            if (childList == null)
            {
                Logger.WriteWarning(LogSource.UI, @"Cannot select tab.");
                return false;
            }
            // Valid range is 0 to Objects.Length - 1; for 5 tabs, index 5 is rejected.
            if (index < 0 || index > childList.Objects.Length -1)
            {
                Logger.WriteWarning(LogSource.UI, @"Invalid tab index.");
                return false;
            }
            // Selects the tab by running its default accessibility action, as a click would.
            childList.Objects[index].accDoDefaultAction(Win32RibbonHelper.CHILDID_SELF);
            // ReSharper restore ConditionIsAlwaysTrueOrFalse
            return true;
        }
    }
}
