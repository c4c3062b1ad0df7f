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
            foreach (var (guid, type, fields) in objects)
                File.WriteAllText(Path.Combine(folder, guid + ".json"), JsonConvert.SerializeObject(new { type = "LansaLix.Ares." + type, name = guid, fields }));
            return new AssetLibrary(folder);
        }

        public static T Get<T>(this AssetLibrary library, string guid) where T : class
        {
            library.TryGetData(guid, out T data);
            return data;
        }
    }
}
