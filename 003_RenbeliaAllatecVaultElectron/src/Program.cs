using ElectronNET.API;
using ElectronNET.API.Entities;
using MudBlazor;
using MudBlazor.Services;
using Renbelia;
using Renbelia.Allatec.Vault.Electron.Interfaces;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Data.State.RestorePoints;
using Renbelia.Allatec.Vault.Shared.Data.State_v2;
using Renbelia.Allatec.Vault.Shared.Services;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseElectron(args);
builder.WebHost.UseStaticWebAssets();

var os_key_provider = new WindowsHello();
var app_data = new AppData();
// State must be loaded before AddServices, which reads the theme from the loaded settings.
await app_data.State.LoadAll(os_key_provider);
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
Program.AddServices(builder.Services, app_data, os_key_provider);

var app = builder.Build();
app.UseStaticFiles();
app.UseAntiforgery();
// Requests for the site root go to the dashboard.
app.MapGet("/", () => Results.Redirect("/mainview/dashboard"));
app.MapRazorComponents<Renbelia.Allatec.Vault.Electron.App>().AddInteractiveServerRenderMode();

// Under Electron the server is started without blocking, so the window can be opened against it.
// Otherwise the app runs as a plain web app.
if (HybridSupport.IsElectronActive)
{
    await app.StartAsync();
    await Electron.WindowManager.CreateWindowAsync(new BrowserWindowOptions { Width = 1280, Height = 800 });
    await app.WaitForShutdownAsync();
}
else
{
    await app.RunAsync();
}

public partial class Program
{
    /// <summary>
    /// The services the components inject, around the loaded state; the helpers that components
    /// subscribe to belong to one page (circuit) each.
    /// </summary>
    public static void AddServices(IServiceCollection services, AppData app_data, IOsKeyProvider os_key_provider)
    {
        var theme = new MudTheme();
        theme.SetFromSettings(app_data.State.Settings.Theme);
        services.AddMudServices();
        services.AddSingleton(app_data);
        services.AddSingleton(theme);
        // .Result blocks startup until the restore points are read. They are read once and shared
        // by every page.
        services.AddSingleton(RestorePointsLoader.Load(PVState.DataFolder).Result);
        services.AddScoped<ContextMenuService>();
        services.AddScoped<VaultClipboard>();
        services.AddScoped<RefreshHelper>();
        services.AddSingleton(os_key_provider);
        services.AddSingleton<IFolderPicker, FolderPicker>();
        services.AddSingleton<IRestartSoftware, RestartSoftware>();
        services.AddSingleton<IVersionProvider, VersionProvider>();
    }
}
