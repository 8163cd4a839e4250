/*
 * Shared app state: fixed folder paths for logs and save data, the current PVState, the layout
 * reference, and a redraw callback that RefreshPage invokes when one is set.
 */
using Renbelia.Allatec.Vault.Shared.Data.State_v2;
using Renbelia.Allatec.Vault.Shared.Layouts;

namespace Renbelia.Allatec.Vault.Services;

public class AppData
{
  const string SAVE_VERSION = "save_v2";
  /// <summary>
  /// Changing SAVE_VERSION points DataFolder at a different folder.
  /// </summary>
  public static string LogsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Allatec", "Vault", "Logs");
  public static string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Allatec", "Vault", SAVE_VERSION);
  public Action? UpdateMain { get; set; }
  public MainLayout Layout { get; set; }

  public void RefreshPage() => UpdateMain?.Invoke();
  public void UnloadAll()
  {
    // From here State is null until reassigned, and RefreshPage does nothing until UpdateMain is
    // set again.
    State = null;
    UpdateMain = null;
  }
  public PVState State { get; set; } = new PVState();
}
