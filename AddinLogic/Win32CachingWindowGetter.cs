/*
 * Resolves the host application's Win32 window and can hold it in a cache.
 * GetWindowAndStartCaching stores a fresh lookup, GetWin32Window returns the stored window if
 * there is one or looks it up again, and StopWindowCaching clears it. All three take the same
 * lock, so lookups and cache changes don't interleave.
 */
using System;
using System.Windows.Forms;
using Utils;
using Utils.Win32;

namespace Addin.Logic
{
    public class Win32CachingWindowGetter
    {
        /// <summary>
        /// Called on every uncached lookup to get an application object, which is disposed after
        /// use.
        /// </summary>
        private readonly Utils.Func<IWin32Application> application;
        private IWin32Window cachedWindow;
        private object syncObj = new object();

        public Win32CachingWindowGetter(Utils.Func<IWin32Application> application)
        {
            this.application = application;
        }

        public IWin32Window GetWin32Window()
        {
            lock (syncObj)
            {
                if (cachedWindow != null) return cachedWindow;
            
                // With no cached window, each call gets and disposes a new application object.
                return GetWin32WindowInternal();
            }
        }

        public void GetWindowAndStartCaching()
        {
            lock (syncObj)
            {
                cachedWindow = GetWin32WindowInternal();
            }
        }

        /// <summary>
        /// Every caller already holds the lock when this runs.
        /// </summary>
        private IWin32Window GetWin32WindowInternal()
        {
            using (var app = application())
            {
                var win32WindowHelper = new Win32WindowHelper();
                return win32WindowHelper.GetWin32Window(app);
            }
        }

        public void StopWindowCaching()
        {
            lock (syncObj)
            {
                cachedWindow = null;
            }
        }
    }
}
