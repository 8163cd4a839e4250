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
await app_data.State.LoadAll(os_key_provider);
var theme = new MudTheme();
theme.SetFromSettings(app_data.State.Settings.Theme);

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddMudServices();
builder.Services.AddSingleton(app_data);
builder.Services.AddSingleton(theme);
builder.Services.AddSingleton(RestorePointsLoader.Load(PVState.DataFolder).Result);
builder.Services.AddSingleton<ContextMenuService>();
builder.Services.AddSingleton<VaultClipboard>();
builder.Services.AddSingleton<RefreshHelper>();
builder.Services.AddSingleton<IOsKeyProvider>(os_key_provider);
builder.Services.AddSingleton<IFolderPicker, FolderPicker>();
builder.Services.AddSingleton<IRestartSoftware, RestartSoftware>();
builder.Services.AddSingleton<IVersionProvider, VersionProvider>();

var app = builder.Build();
app.UseStaticFiles();
app.UseAntiforgery();
app.MapGet("/", () => Results.Redirect("/mainview/dashboard"));
app.MapRazorComponents<Renbelia.Allatec.Vault.Electron.App>().AddInteractiveServerRenderMode();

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
