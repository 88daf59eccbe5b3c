/*
 * Copies the creation, last-access and last-write times of file1 onto file2, reading and writing
 * one timestamp at a time.
 */
using System.IO;

namespace PhotoUtils
{
    public class FileDateTime
    {
        public static void CopyDateTime(string file1, string file2)
        {
            File.SetCreationTime(file2, File.GetCreationTime(file1));
            File.SetLastAccessTime(file2, File.GetLastAccessTime(file1));
            File.SetLastWriteTime(file2, File.GetLastWriteTime(file1));
        }
    }
}
