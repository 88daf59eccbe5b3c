using System.Runtime.InteropServices;

namespace COMInterop
{
    /// <summary>
    /// The Windows shell's ShellLink object. It implements IShellLinkW and IPersistFile.
    /// </summary>
    [ComImport]
    [Guid("00021401-0000-0000-C000-000000000046")]
    public class ShellLinkObject
    {
    }
}
