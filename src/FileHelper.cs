/*
 * Keeps one text payload in a single file in the app's local storage folder; SaveDataObject writes
 * it and ReadDataObject reads it back, returning an empty string while no file exists.
 */
using System;
using PCLStorage;
using System.Threading.Tasks;


namespace TalbeNo
{
	public static class FileHelper
	{
		public static IFolder LocalFolder = PCLStorage.FileSystem.Current.LocalStorage;
		public static string OfflineDataFile = "data.json";

		static object locker = new object();

		public static async Task SaveDataObject(string dataString)
		{
			// ReplaceExisting makes each save overwrite the whole earlier file instead of failing
			// on a name clash.
			var file = await LocalFolder.CreateFileAsync(OfflineDataFile, CreationCollisionOption.ReplaceExisting);
			await file.WriteAllTextAsync(dataString);
		}

		public static async Task<string> ReadDataObject()
		{
			string dataObjectText = string.Empty;

			var fileStatus = await LocalFolder.CheckExistsAsync(OfflineDataFile);
			if (fileStatus == ExistenceCheckResult.FileExists)
			{
				var file = await LocalFolder.GetFileAsync(OfflineDataFile);
				dataObjectText = await file.ReadAllTextAsync();
			}

			return dataObjectText;
		}
	}
}
