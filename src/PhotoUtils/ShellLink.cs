using System;
using System.IO;

using COMInterop;

namespace PhotoUtils
{
    class ShellLink
    {
        public static string FollowLink(string sourcePath)
        {
            // Only existing .lnk files, with the extension matched case-insensitively, are
            // resolved. Any other path is returned unchanged.
            if (File.Exists(sourcePath) && (Path.GetExtension(sourcePath).ToLower() == ".lnk"))
            {
                sourcePath = GetTargetPath(Path.GetFullPath(sourcePath));
            }
            return sourcePath;
        }

        public static string GetTargetPath(string sourcePath)
        {
            using (ShellShortcut s = new ShellShortcut(sourcePath))
            {
                if (!File.Exists(s.Path) && !Directory.Exists(s.Path))
                {
                    // Runs the shell resolve only when the stored target is gone, without any UI. The
                    // high word of the flags carries 500 as a time-out in milliseconds.
                    s.ShellLink.Resolve(IntPtr.Zero, SLR_FLAGS.SLR_NO_UI | SLR_FLAGS.SLR_UPDATE | (SLR_FLAGS)(500 << 16));
                }
                return s.Path;
            }
        }
    }
}
