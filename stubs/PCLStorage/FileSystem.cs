// Stand-in for the PCLStorage package, which no registry here serves: the app's local storage is
// a folder of its own under the user's local application data (on Linux $XDG_DATA_HOME, else
// ~/.local/share), holding real files.
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
	public enum CreationCollisionOption
	{
		ReplaceExisting
	}

	public enum ExistenceCheckResult
	{
		NotFound,
		FileExists
	}

	public interface IFile
	{
		Task WriteAllTextAsync(string contents);

		Task<string> ReadAllTextAsync();
	}

	public interface IFolder
	{
		Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);

		Task<ExistenceCheckResult> CheckExistsAsync(string name);

		Task<IFile> GetFileAsync(string name);
	}

	public class FileSystem
	{
		public static FileSystem Current { get; } = new FileSystem();

		public IFolder LocalStorage { get; } = new LocalFolder(Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "SelroNex"));
	}

	class LocalFolder : IFolder
	{
		readonly string _path;

		public LocalFolder(string path)
		{
			_path = path;
		}

		public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
		{
			Directory.CreateDirectory(_path);
			var path = Path.Combine(_path, desiredName);
			File.WriteAllText(path, string.Empty);
			return Task.FromResult<IFile>(new LocalFile(path));
		}

		public Task<ExistenceCheckResult> CheckExistsAsync(string name)
		{
			// A folder with this name gives NotFound in this stub, unlike PCLStorage, which
			// reports FolderExists for it.
			return Task.FromResult(File.Exists(Path.Combine(_path, name)) ? ExistenceCheckResult.FileExists : ExistenceCheckResult.NotFound);
		}

		public Task<IFile> GetFileAsync(string name)
		{
			var path = Path.Combine(_path, name);
			if (!File.Exists(path))
				throw new FileNotFoundException("No file " + name + " in local storage.", path);
			return Task.FromResult<IFile>(new LocalFile(path));
		}
	}

	class LocalFile : IFile
	{
		readonly string _path;

		public LocalFile(string path)
		{
			_path = path;
		}

		public Task WriteAllTextAsync(string contents)
		{
			File.WriteAllText(_path, contents);
			return Task.CompletedTask;
		}

		public Task<string> ReadAllTextAsync()
		{
			return Task.FromResult(File.ReadAllText(_path));
		}
	}
}
