using Microsoft.AspNetCore.Components.Web;

namespace Renbelia.Allatec.Vault.Utility;

public static class EventHelper
{
  /// <summary>
  /// Delay invocation of a Blazor Method by 100ms to ensure the Blaxor modal form is up to date
  /// </summary>
  public static async Task InvokeIfEnter(KeyboardEventArgs e, Action action)
  {
    // Any other key returns at once without calling action.
    if (e.Code == "Enter" || e.Code == "NumpadEnter")
    {
      // action runs on a thread-pool thread after the wait, not on the caller's context.
      await Task.Run(() =>
      {
        Thread.Sleep(100);
        action.Invoke();
      });
    }
  }
  /// <summary>
  /// Delay invocation of a Blazor Method by the given milliseconds to ensure the Blaxor modal form is up to date
  /// </summary>
  public static async Task InvokeDelayed(Action action, int milliseconds = 100)
  {
    await Task.Run(() =>
    {
      // Negative delays are clamped to zero.
      Thread.Sleep(Math.Max(0, milliseconds));
      action.Invoke();
    });
  }
}
