// Stand-in for Unified IO (a file-access asset): real file I/O, every path taken relative to
// Application.persistentDataPath (a leading "/" included).
using System.IO;
using UnityEngine;
using IOFile = System.IO.File;
using IODirectory = System.IO.Directory;

namespace UnifiedIO
{
    static class Root
    {
        public static string Resolve(string path)
        {
            return Path.Combine(Application.persistentDataPath, (path ?? "").TrimStart('/', '\\'));
        }

        public static string ForWrite(string path)
        {
            var full = Resolve(path);
            IODirectory.CreateDirectory(Path.GetDirectoryName(full));
            return full;
        }
    }

    public static class File
    {
        public static bool Exists(string path) { return IOFile.Exists(Root.Resolve(path)); }
        public static byte[] ReadBytes(string path) { return IOFile.ReadAllBytes(Root.Resolve(path)); }
        public static string ReadText(string path) { return IOFile.ReadAllText(Root.Resolve(path)); }
        public static void WriteBytes(string path, byte[] data) { IOFile.WriteAllBytes(Root.ForWrite(path), data); }
        public static void WriteText(string path, string text) { IOFile.WriteAllText(Root.ForWrite(path), text); }
    }

    public static class Directory
    {
        public static void Create(string path) { IODirectory.CreateDirectory(Root.Resolve(path)); }

        /// <summary>Deletes everything inside the folder, keeping the folder.</summary>
        public static void DeleteContents(string path)
        {
            var full = Root.Resolve(path);
            if (!IODirectory.Exists(full)) return;
            foreach (var file in IODirectory.GetFiles(full)) IOFile.Delete(file);
            foreach (var dir in IODirectory.GetDirectories(full)) IODirectory.Delete(dir, true);
        }
    }
}
