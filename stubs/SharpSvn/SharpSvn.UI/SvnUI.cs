// Stand-in for SharpSvn.UI.SvnUI of the SharpSvn library (a Windows mixed-mode assembly Mono cannot
// load). The svn program runs --non-interactive here, so no login or certificate dialog is ever
// shown; Bind keeps the owner window those dialogs would have had.
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace SharpSvn.UI
{
    public static class SvnUI
    {
        static readonly ConditionalWeakTable<SvnClient, IWin32Window> owners = new ConditionalWeakTable<SvnClient, IWin32Window>();

        public static void Bind(SvnClient client, IWin32Window owner)
        {
            owners.Remove(client);
            owners.Add(client, owner);
        }
    }
}
