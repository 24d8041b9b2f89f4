// Stand-in for the PCLStorage package (not served here): the app's local storage on System.IO,
// the folder App4 under LocalApplicationData, with only the members the pages use. As the package
// does, each call does its work off the caller's thread.
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Keeps files in one local folder, running each File or Directory call on a pool thread;
    /// CreateFileAsync also creates the folder and leaves the file empty.
    /// </summary>
    public enum ExistenceCheckResult { NotFound, FileExists }

    public enum CreationCollisionOption { ReplaceExisting }

    public interface IFile
    {
        string Path { get; }
    }

    public interface IFolder
    {
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
        Task<IFile> GetFileAsync(string name);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
    }

    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage => new LocalFolder(System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "App4"));
    }

    class LocalFolder : IFolder
    {
        readonly string path;

        public LocalFolder(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// A folder of this name gives NotFound here, whereas PCLStorage gives FolderExists.
        /// </summary>
        public Task<ExistenceCheckResult> CheckExistsAsync(string name)
        {
            return Task.Run(() => File.Exists(Path.Combine(path, name)) ? ExistenceCheckResult.FileExists : ExistenceCheckResult.NotFound);
        }

        public Task<IFile> GetFileAsync(string name)
        {
            return Task.Run<IFile>(() =>
            {
                string file = Path.Combine(path, name);
                if (!File.Exists(file))
                {
                    throw new FileNotFoundException("No file " + name + " in local storage", file);
                }
                return new LocalFile(file);
            });
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            return Task.Run<IFile>(() =>
            {
                Directory.CreateDirectory(path);
                string file = Path.Combine(path, desiredName);
                File.WriteAllText(file, string.Empty);
                return new LocalFile(file);
            });
        }
    }

    class LocalFile : IFile
    {
        public LocalFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public static class FileExtensions
    {
        public static Task<string> ReadAllTextAsync(this IFile file)
        {
            return Task.Run(() => File.ReadAllText(file.Path));
        }

        public static Task WriteAllTextAsync(this IFile file, string contents)
        {
            return Task.Run(() => File.WriteAllText(file.Path, contents ?? string.Empty));
        }
    }
}
