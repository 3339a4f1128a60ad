using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Addin.UI.Ribbons
{
    /// <summary>
    /// See http://msdn.microsoft.com/en-us/office/aa905533.aspx (Developing the Ribbon in Office 2007) for details
    /// </summary>
    class Win32RibbonHelper
    {
        /// <summary>
        /// Passed as the child id to get_accRole, get_accName and get_accState, it addresses the
        /// element itself rather than one of its children.
        /// </summary>
        public const int CHILDID_SELF = 0;

        /// <summary>
        ///see http://msdn.microsoft.com/en-us/library/dd373608.aspx (STATE_SYSTEM_* Constants 
        ///       (System)) for details on these values
        /// </summary>
        const int STATE_SYSTEM_SELECTED = 2;
        /// <summary>
        /// Flags are tested with a bitwise AND against the value from get_accState, so they can be
        /// combined with OR.
        /// </summary>
        const int STATE_SYSTEM_INVISIBLE = 0x00008000;
        const int STATE_SYSTEM_UNAVAILABLE = 0x00000001;

        /// <summary>
        /// Passed to accNavigate in GetAccessible to move to the first child.
        /// </summary>
        private enum NavigationDirection
        {
            NAVDIR_FIRSTCHILD = 7
        }

        /// <summary>
        /// see http://msdn.microsoft.com/en-us/library/dd373642.aspx (System Role 
        ///       Constants) for details on these values
        /// </summary>
        public enum RoleNumber
        {
            ROLE_SYSTEM_CLIENT = 0xa,
            ROLE_SYSTEM_PANE = 0x10,
            ROLE_SYSTEM_GROUPING = 20,
            ROLE_SYSTEM_TOOLBAR = 22,
            ROLE_SYSTEM_PROPERTYPAGE = 0x26,
            ROLE_SYSTEM_GRAPHIC = 40,
            ROLE_SYSTEM_STATICTEXT = 0x29,
            ROLE_SYSTEM_Text = 0x2a,
            ROLE_SYSTEM_PAGETABLIST = 60
        }

        [DllImport ("oleacc.dll")]
        public static extern int AccessibleChildren(IAccessible paccContainer, int iChildStart, int cChildren, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=2)] object[] rgvarChildren, out int pcObtained);

        [DllImport ("oleacc.dll", EntryPoint = "GetRoleTextA")]
        public static extern long GetRoleText(long dwRole, object lpszRole, long cchRoleMax);

        /// <summary>
        /// Gets the accessible element by specified <paramref name="RoleWanted" />
        /// and <paramref name="NameWanted" />.
        /// </summary>
        /// <param name="Element">The element that should be checked for specified role and or name or the element that should be used to start search.</param>
        /// <param name="RoleWanted">The role wanted.</param>
        /// <param name="NameWanted">The name wanted.</param>
        /// <param name="GetClient">if set to <c>true</c> get client.</param>
        /// <returns>accessible element if <paramref name="Element"/> contains wanted role and name, otherwise iteration through collection of elements</returns>
        public static IAccessible GetAccessible(IAccessible Element, RoleNumber RoleWanted, string NameWanted, Boolean GetClient)
        {
            object[] children;
            IAccessible child = null;
            // A non-integer role (for example a string role) fails the "is int" test, so the
            // element is never matched and its children are searched.
            object role = Element.get_accRole(CHILDID_SELF);
            if ((role is int) && ((RoleNumber)role == RoleWanted) /* if the object has the role we want AND...*/ && (Element.get_accName(CHILDID_SELF) == NameWanted) /* ... if it has the name we want then...*/)
            {
                child = Element; // retrieve the object
            }
            else // else check the object's children
            {
                // Depth-first search: the first match found in child order wins, and deeper
                // matches in earlier children beat shallower ones in later children.
                children = GetChildren(Element);
                if (children != null)
                {
                    for (int i = 0; i < children.Length; i++)
                    {
                        // Children that are not IAccessible objects are skipped, so simple child
                        // ids returned by AccessibleChildren are never searched.
                        if (children[i] is IAccessible)
                        {
                            IAccessible element = (IAccessible)children[i];
                            // GetClient is false on recursion so the first-child navigation
                            // happens once, on the final match only.
                            child = GetAccessible(element, RoleWanted, NameWanted, false); // make the recursive call
                            if (child != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            if (GetClient && (child != null))
            {
                // Moves from the matched element to its first child; the result is null-checked
                // only by the caller.
                child = (IAccessible)child.accNavigate((int)NavigationDirection.NAVDIR_FIRSTCHILD, CHILDID_SELF);
            }
            return child;
        }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <param name="Element">The element.</param>
        /// <returns></returns>
        private static object[] GetChildren(IAccessible Element)
        {
            // A null element yields null instead of an empty array, and callers test for null.
            if (Element == null)
            {
                return null;
            }
            object[] children = null;
            // Zero or negative counts leave children null, so a leaf produces null rather than an
            // empty array.
            int count = Element.accChildCount;
            if (count > 0)
            {
                children = new object[count];
                int obtained = 0; //not used just here because API has obtained parameter
                // Entries past the number actually obtained stay null, and the is-IAccessible test
                // in GetAccessible skips them.
                AccessibleChildren(Element, 0, count, children, out obtained);
            }
            return children;
        }

        /// <summary>
        /// Gets the list of children of specified <paramref name="Parent" />.
        /// </summary>
        /// <param name="Parent">The parent for which children needs to be get.</param>
        /// <param name="GetDescendents">if set to <c>true</c> get descendents children.</param>
        /// <returns></returns>
        public static ChildList GetListOfChildren(IAccessible Parent, Boolean GetDescendents)
        {
            // An element is dropped if either flag is set, for example a state of 0x8000 or of
            // 0x0001.
            const int invisibleUnavailableState = STATE_SYSTEM_INVISIBLE | STATE_SYSTEM_UNAVAILABLE;
            ChildList children = null;
            object[] objs = GetChildren(Parent);
            if (objs != null)
            {
                for (int i = 0; i < objs.Length; i++)
                {
                    // A child returned as a plain id, or a slot left null, is skipped.
                    IAccessible child = objs[i] as IAccessible;
                    if (child == null)
                        continue;
                    if (((RoleNumber)child.get_accRole(CHILDID_SELF) != RoleNumber.ROLE_SYSTEM_GRAPHIC) &&
                        ((RoleNumber)child.get_accRole(CHILDID_SELF) != RoleNumber.ROLE_SYSTEM_STATICTEXT))
                    {
                        // if it's not graphic and not a text label
                        int state = (int)child.get_accState(CHILDID_SELF);
                        if ((state & invisibleUnavailableState) == 0)
                        {
                            // With GetDescendents, only leaves are added; containers are replaced
                            // by their flattened visible descendants.
                            if ((child.accChildCount == 0) || !GetDescendents)
                            {
                                // if it's visible and the child's child count is 0 (or we don't care)
                                AddChildToList(child, ref children);
                                continue;
                            }

                            // Levels count depth below Parent, so a leaf of a direct child gets
                            // level 1, and a leaf two containers down gets 2.
                            ChildList tmp = GetListOfChildren(child, true);
                            if (tmp != null && tmp.Objects != null)
                            {
                                for (int j = 0; j < tmp.Objects.Length; j++)
                                {
                                    IAccessible o = tmp.Objects[j];
                                    AddChildToList(o, ref children);
                                    // Overwrites the level set for the entry just appended, which
                                    // is the last slot after AddChildToList.
                                    children.Levels[children.Objects.Length - 1] = tmp.Levels[j] + 1;
                                }
                            }
                        }
                    }
                }
            }
            // Returns null when nothing qualifies, so callers must check for null before reading
            // Objects.
            return children;
        }

        /// <summary>
        /// Adds the child to the list.
        /// </summary>
        /// <param name="Child">The child.</param>
        /// <param name="ChildInfo">The child list.</param>
        private static void AddChildToList(IAccessible Child, ref ChildList ChildInfo)
        {
            // The list is created lazily on the first add, which is why the caller passes it by
            // reference.
            if ((ChildInfo == null) || (ChildInfo.Objects == null))
            {
                ChildInfo = new ChildList();
                ChildInfo.Objects = new IAccessible[1];
                ChildInfo.Levels = new int[1];
            }
            else
            {
                // Grows both arrays by one on each add, keeping Objects and Levels the same length
                // and index-aligned.
                Array.Resize(ref ChildInfo.Objects, ChildInfo.Objects.Length + 1);
                Array.Resize(ref ChildInfo.Levels, ChildInfo.Levels.Length + 1);
            }
            ChildInfo.Objects[ChildInfo.Objects.Length - 1] = Child;
            // When several children are selected, the last one added decides SelectedIndex; with
            // none selected it stays 0.
            if (((int)Child.get_accState(CHILDID_SELF) & STATE_SYSTEM_SELECTED) == STATE_SYSTEM_SELECTED)
            {
                ChildInfo.SelectedIndex = ChildInfo.Objects.Length - 1;
            }

        }

        /// <summary>
        /// Objects, Levels and SelectedIndex share one index space.
        /// </summary>
        public class ChildList
        {
            public int[] Levels;
            public IAccessible[] Objects;
            public int SelectedIndex;
        }

    }

}
