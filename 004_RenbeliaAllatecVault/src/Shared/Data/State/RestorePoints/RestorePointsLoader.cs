/*
 * Saves and loads the restore points state as a single encrypted JSON file named restore_points
 * directly inside a folder. A missing file is not an error: it yields a fresh state reported as
 * created_new, and other load outcomes pass through unchanged.
 */
using BetterLists;

namespace Renbelia.Allatec.Vault.Shared.Data.State.RestorePoints
{
	public static class RestorePointsLoader
	{
		public const string RESTORE_POINTS_FILE_NAME = "restore_points";

		/// <summary>
		/// The file sits directly in folder.
		/// </summary>
		public static void Save(RestorePointsState settings, string folder, EncryptionIterationLevel iterations)
		{
			EncryptedJson.Save(settings, Path.Combine(folder, RESTORE_POINTS_FILE_NAME), iterations);
		}

		public static LoadResponse<RestorePointsState> Load(string folder)
		{
			var response = EncryptedJson.TryLoad<RestorePointsState>(Path.Combine(folder, RESTORE_POINTS_FILE_NAME));

			if (response.Response == LoadResponse.LoadResponseType.doesnt_exist)
			{
				// The new state has no mailbox yet, so Initialize must run before points are
				// added.
				response.Result = new();
				response.Response = LoadResponse.LoadResponseType.created_new;
			}

			return response;
		}

	}
}
