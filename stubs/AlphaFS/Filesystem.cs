// Stand-in for AlphaFS (Alphaleonis.Win32.Filesystem): the real library calls Windows' kernel32, so these
// types hand on to System.IO with only the members the project calls.
using System.Collections.Generic;
using System.Linq;

namespace Alphaleonis.Win32.Filesystem
{
    /// <summary>
    /// Calls go through System.IO, whose path-length limits apply here, unlike AlphaFS, which uses
    /// Windows long-path APIs.
    /// </summary>
    public static class Directory
    {
        public static bool Exists(string path) { return System.IO.Directory.Exists(path); }
        public static IEnumerable<string> EnumerateDirectories(string path) { return System.IO.Directory.EnumerateDirectories(path); }
        public static IEnumerable<string> EnumerateFiles(string path) { return System.IO.Directory.EnumerateFiles(path); }
    }

    public enum FileAttributes
    {
        ReparsePoint = System.IO.FileAttributes.ReparsePoint
    }

    public static class File
    {
        public static FileAttributes GetAttributes(string path) { return (FileAttributes)System.IO.File.GetAttributes(path); }
        public static System.DateTime GetLastWriteTimeUtc(string path) { return System.IO.File.GetLastWriteTimeUtc(path); }
        public static byte[] ReadAllBytes(string path) { return System.IO.File.ReadAllBytes(path); }
    }

    public static class Path
    {
        public static string GetExtension(string path) { return System.IO.Path.GetExtension(path); }
        public static string GetFileName(string path) { return System.IO.Path.GetFileName(path); }
        public static string GetDirectoryName(string path) { return System.IO.Path.GetDirectoryName(path); }
    }

    public class FileInfo
    {
        private readonly System.IO.FileInfo info;
        public FileInfo(string path) { info = new System.IO.FileInfo(path); }
        public long Length { get { return info.Length; } }
        public string FullName { get { return info.FullName; } }
    }

    public class DirectoryInfo
    {
        private readonly System.IO.DirectoryInfo info;
        public DirectoryInfo(string path) { info = new System.IO.DirectoryInfo(path); }
        public string FullName { get { return info.FullName; } }
        public FileInfo[] GetFiles() { return info.GetFiles().Select(f => new FileInfo(f.FullName)).ToArray(); }
        public DirectoryInfo[] GetDirectories() { return info.GetDirectories().Select(d => new DirectoryInfo(d.FullName)).ToArray(); }
    }
}
