// Stand-in for the Office shared interop types (Microsoft.Office.Core) and the add-in connection
// interface (Extensibility): the members the add-in calls, with the names Office gives them.
using System;

namespace Extensibility
{
    public enum ext_ConnectMode { ext_cm_Startup = 1 }

    public enum ext_DisconnectMode { ext_dm_HostShutdown = 0 }

    public interface IDTExtensibility2
    {
        void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom);
        void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom);
        void OnAddInsUpdate(ref Array custom);
        void OnStartupComplete(ref Array custom);
        void OnBeginShutdown(ref Array custom);
    }
}

namespace Microsoft.Office.Core
{
    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }

    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public enum MsoCTPDockPosition { msoCTPDockPositionRight = 2 }

    public interface _CustomTaskPane
    {
        object ContentControl { get; }
        bool Visible { get; set; }
        MsoCTPDockPosition DockPosition { get; set; }
        void Delete();
    }

    public interface CustomTaskPane : _CustomTaskPane
    {
    }

    public interface ICTPFactory
    {
        CustomTaskPane CreateCTP(string CTPAxID, string CTPTitle, object CTPParentWindow);
    }

    public interface ICustomTaskPaneConsumer
    {
        void CTPFactoryAvailable(ICTPFactory CTPFactoryInst);
    }

    /// <summary>The add-in as the host registered it, handed to OnConnection.</summary>
    public class COMAddIn
    {
        /// <summary>
        /// COMAddIn is a class built from a ProgId alone in this stub, unlike Office, where
        /// COMAddIn is an interface that also carries Description, Guid, Connect and Object.
        /// </summary>
        public COMAddIn(string progId)
        {
            ProgId = progId;
        }

        public string ProgId { get; private set; }
    }

    public enum MsoAppLanguageID { msoLanguageIDUI = 2 }

    public interface LanguageSettings
    {
        int get_LanguageID(MsoAppLanguageID Id);
    }

    public interface CommandBars
    {
        CommandBar this[object Index] { get; }
    }

    public interface CommandBar : IAccessible
    {
    }

    /// <summary>The accessibility interface (oleacc's) as Office's interop declares it.</summary>
    public interface IAccessible
    {
        int accChildCount { get; }
        object get_accRole(object varChild);
        string get_accName(object varChild);
        object get_accState(object varChild);
        object accNavigate(int navDir, object varStart);
        void accDoDefaultAction(object varChild);
    }
}
