using System.IO;
using LansaLix.SharedDataLoader;
using Newtonsoft.Json;

namespace Ares.Tests
{
    /// <summary>
    /// Writes data objects in the shipped layout to a temp folder and loads them as the programs do.
    /// </summary>
    internal static class TestData
    {
        public static AssetLibrary Load(params (string guid, string type, object fields)[] objects)
        {
            string folder = Path.Combine(Path.GetTempPath(), "ares-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            Write(folder, objects);
            return new AssetLibrary(folder);
        }

        /// <summary>
        /// The shipped data with the given objects added.
        /// </summary>
        public static AssetLibrary LoadWithShipped(params (string guid, string type, object fields)[] objects)
        {
            return new AssetLibrary(WriteWithShipped(objects));
        }

        /// <summary>
        /// A data folder of the shipped data with the given objects added, for a client to start on.
        /// </summary>
        public static string WriteWithShipped(params (string guid, string type, object fields)[] objects)
        {
            string shipped = Path.Combine(System.AppContext.BaseDirectory, "data");
            string folder = Path.Combine(Path.GetTempPath(), "ares-tests", Path.GetRandomFileName());
            foreach (string file in Directory.GetFiles(shipped, "*.json", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(folder, Path.GetRelativePath(shipped, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Write(folder, objects);
            return folder;
        }

        private static void Write(string folder, (string guid, string type, object fields)[] objects)
        {
            foreach (var (guid, type, fields) in objects)
                File.WriteAllText(Path.Combine(folder, guid + ".json"), JsonConvert.SerializeObject(new { type = "LansaLix.Ares." + type, name = guid, fields }));
        }

        public static T Get<T>(this AssetLibrary library, string guid) where T : class
        {
            library.TryGetData(guid, out T data);
            return data;
        }
    }
}
