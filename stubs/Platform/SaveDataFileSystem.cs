// Stand-in for the platform's save-data file system (the platform SDKs are not here): plain files.
using System.IO;
using System.Threading.Tasks;

namespace LansaLix
{
    public interface ISaveDataFileSystem
    {
        Task<bool> DirectoryExists(string path);
        Task DirectoryCreate(string path);
        Task<bool> FileExists(string path);
        Task<byte[]> FileReadAllBytes(string path);
        Task FileWriteAllBytes(string path, byte[] bytes);
    }

    public sealed class SaveDataFileSystem : ISaveDataFileSystem
    {
        public Task<bool> DirectoryExists(string path) => Task.FromResult(Directory.Exists(path));

        public Task DirectoryCreate(string path)
        {
            Directory.CreateDirectory(path);
            return Task.CompletedTask;
        }

        public Task<bool> FileExists(string path) => Task.FromResult(File.Exists(path));

        public Task<byte[]> FileReadAllBytes(string path) => Task.FromResult(File.ReadAllBytes(path));

        public Task FileWriteAllBytes(string path, byte[] bytes)
        {
            File.WriteAllBytes(path, bytes);
            return Task.CompletedTask;
        }
    }
}
