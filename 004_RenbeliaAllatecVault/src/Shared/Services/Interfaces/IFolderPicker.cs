/*
 * Platform service that picks a folder, picks files, or picks a save location.
 */
namespace Renbelia.Allatec.Vault.Shared.Services.Interfaces
{
    public interface IFolderPicker
    {
        Task<string?> PickFolder();

        Task<string[]?> PickFile();

        Task<string?> SaveAsFile(string title, string file_name);
    }
}
