// Stand-in for the Windows shell's ShellLink COM object, built in its place off Windows, where there is
// no COM. It reads a .lnk file in the Shell Link binary file format and gives the local base path of its
// LinkInfo as the target. Members that PhotoSheet does not call throw NotSupportedException.
using System;
using System.IO;
using System.Text;

namespace COMInterop
{
    public class ShellLinkObject : IShellLinkW, IPersistFile
    {
        private const int HeaderSize = 0x4C;
        private const int LinkFlagsOffset = 0x14;
        private const int HasLinkTargetIDList = 0x1;
        private const int HasLinkInfo = 0x2;
        private const int LocalBasePathOffsetInLinkInfo = 16;

        private string _path = string.Empty;

        public void Load(string pszFileName, int dwMode)
        {
            byte[] data = File.ReadAllBytes(pszFileName);
            int flags = BitConverter.ToInt32(data, LinkFlagsOffset);
            int offset = HeaderSize;
            if ((flags & HasLinkTargetIDList) != 0)
            {
                offset += 2 + BitConverter.ToUInt16(data, offset);
            }
            _path = string.Empty;
            if ((flags & HasLinkInfo) != 0)
            {
                int start = offset + BitConverter.ToInt32(data, offset + LocalBasePathOffsetInLinkInfo);
                int end = Array.IndexOf(data, (byte)0, start);
                _path = Encoding.Default.GetString(data, start, end - start);
            }
        }

        public void GetPath(StringBuilder pszFile, int cchMaxPath, IntPtr pfd, int fFlags)
        {
            pszFile.Clear().Append(_path);
        }

        /// <summary>
        /// There is no shell here to search for a moved target, so the path stays as it is.
        /// </summary>
        public void Resolve(IntPtr hwnd, SLR_FLAGS fFlags)
        {
        }

        public void GetClassID(out Guid pClassID) { throw new NotSupportedException(); }
        public int IsDirty() { throw new NotSupportedException(); }
        public void Save(string pszFileName, bool fRemember) { throw new NotSupportedException(); }
        public void SaveCompleted(string pszFileName) { throw new NotSupportedException(); }
        public void GetCurFile(out IntPtr ppszFileName) { throw new NotSupportedException(); }
        public void GetIDList(out IntPtr ppidl) { throw new NotSupportedException(); }
        public void SetIDList(IntPtr pidl) { throw new NotSupportedException(); }
        public void GetDescription(StringBuilder pszName, int cchMaxName) { throw new NotSupportedException(); }
        public void SetDescription(string pszName) { throw new NotSupportedException(); }
        public void GetWorkingDirectory(StringBuilder pszDir, int cchMaxPath) { throw new NotSupportedException(); }
        public void SetWorkingDirectory(string pszDir) { throw new NotSupportedException(); }
        public void GetArguments(StringBuilder pszArgs, int cchMaxPath) { throw new NotSupportedException(); }
        public void SetArguments(string pszArgs) { throw new NotSupportedException(); }
        public void GetHotkey(out short pwHotkey) { throw new NotSupportedException(); }
        public void SetHotkey(short wHotkey) { throw new NotSupportedException(); }
        public void GetShowCmd(out int piShowCmd) { throw new NotSupportedException(); }
        public void SetShowCmd(int iShowCmd) { throw new NotSupportedException(); }
        public void GetIconLocation(StringBuilder pszIconPath, int cchIconPath, out int piIcon) { throw new NotSupportedException(); }
        public void SetIconLocation(string pszIconPath, int iIcon) { throw new NotSupportedException(); }
        public void SetRelativePath(string pszPathRel, int dwReserved) { throw new NotSupportedException(); }
    }
}
