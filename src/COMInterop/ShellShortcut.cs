/*
 * Opens a shortcut by creating the shell's link object and loading the file through its
 * IPersistFile side. The target path is then read into a MAX_PATH buffer each time Path is read.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace COMInterop
{
    /// <summary>
    /// A .lnk file loaded through the shell's ShellLink object.
    /// </summary>
    public class ShellShortcut : IDisposable
    {
        private const int MAX_PATH = 260;
        private IShellLinkW _link;

        public ShellShortcut(string linkPath)
        {
            // A missing or unreadable link file makes Load, and so the constructor, throw.
            _link = (IShellLinkW)new ShellLinkObject();
            // 0 is STGM_READ.
            ((IPersistFile)_link).Load(linkPath, 0);
        }

        /// <summary>
        /// The link's target.
        /// </summary>
        public string Path
        {
            get
            {
                StringBuilder sb = new StringBuilder(MAX_PATH);
                _link.GetPath(sb, sb.Capacity, IntPtr.Zero, 0);
                return sb.ToString();
            }
        }

        public IShellLinkW ShellLink
        {
            get { return _link; }
        }

        public void Dispose()
        {
            // ReleaseComObject throws for objects that aren't COM objects, hence the check; a
            // second Dispose finds null and does nothing.
            if (_link != null && Marshal.IsComObject(_link))
            {
                Marshal.ReleaseComObject(_link);
            }
            _link = null;
        }
    }
}
