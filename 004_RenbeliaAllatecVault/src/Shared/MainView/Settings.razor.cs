/*
 * Code-behind for a MudBlazor view that shows settings and an about page in a carousel. It reads
 * the app version once at startup, can open the logs folder in Windows Explorer, and offers two
 * contact links. When the settings allow online activity, a link opens directly through
 * Utils.OpenUrl. Otherwise a QrCode_Dialog shows the same link, so it can be opened from another
 * device.
 */
using BetterLists;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;
using Renbelia.Allatec.Vault.Utility;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Utility.Regex;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Threading.Tasks;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;

namespace Renbelia.Allatec.Vault.Shared.MainView;

public partial class Settings
{
    #region Constants

    private const string RENBELIA_URL = "https://www.company.example/";
    private const string ALLATEC_EMAIL = "mailto:support@product.example?subject=Allatec%20Vault%20Banano%20Edition%20Open%20Beta%20Inquiry";

    #endregion Constants

    /// <summary>
    /// Moved by index: GoToSettings selects slide 0 and GoToAbout selects slide 1.
    /// </summary>
    MudCarousel<object> carousel;

    #region Parameters

    [Inject]
    private IVersionProvider version_p { get; set; }
    [Inject]
    private IDialogService dialog_service { get; set; }
    [Inject]
    private MudTheme Theme { get; set; }
    [Inject]
    private AppData app_data { get; set; }

    [Inject]
    ISnackbar snack_bar { get; set; }

    private string Link { get; set; }
    private string Target { get; set; } = "_self";
    private string card_style = "display: inline-block; margin: 10px;";
    private Typo card_typo = Typo.button;
    private string version;

    #endregion Parameters

    #region Component Events

    protected override async Task OnInitializedAsync()
    {
        // Awaited once per component instance, so version stays null until the provider's task
        // completes.
        this.version = await this.version_p.Version;
    }

    #endregion Component Events

    #region Functions

    void OpenLogsFolder()
    {
        // Passes the logs folder path to explorer.exe with the /n and /e switches, which open it
        // in a new Explorer window.
        Process.Start("explorer.exe", string.Format("/n, /e, {0}", AppData.LogsFolder));
    }

    void GoToAbout()
    {
        carousel.MoveTo(1);
    }
    void GoToSettings()
    {
        carousel.MoveTo(0);
    }

    void OnClick1()
    {
        // Both link handlers check AllowOnlineActivity on each click, so a change to the setting
        // takes effect immediately. When it is false, no link is opened and only the dialog
        // appears.
        if (app_data.State.Settings.AllowOnlineActivity)
        {
            Utils.OpenUrl(RENBELIA_URL);
        }
        else
        {
            // Text is the short label shown in the dialog; Payload carries the full link.
            dialog_service.Show<QrCode_Dialog>(
                    "Offline Mode Link",
                    new DialogParameters() { { "Text", "www.company.example" }, { "Payload", RENBELIA_URL } });
        }
    }

    void OnClick2()
    {
        if (app_data.State.Settings.AllowOnlineActivity)
        {
            Utils.OpenUrl(ALLATEC_EMAIL);
        }
        else 
        {
            // Payload is the complete mailto link, with its preset subject line, not just the
            // address shown as Text.
            dialog_service.Show<QrCode_Dialog>(
                    "Offline Mode Link",
                    new DialogParameters() { { "Text", "support@product.example"}, { "Payload", ALLATEC_EMAIL } });
        }
    }

    void RunTest()
    {
        // Builds a one-item query list and a one-item results set, serializes them with
        // BetterLists, and deserializes the results again.
        VanityQueryList list = new VanityQueryList();
        VanityQuery query = new VanityQuery() { VanityRegex = new RegexGenDescription() { Regex = ".*aaa" } };
        list.TryAdd(query);

        var test = BetterLists.Serializer.SerializeObject(query);
        var list_serialized = BetterLists.Serializer.SerializeObject(list);

        var account = new Nano.Net.Account(new byte[32], "nano");

        NewBananoAccountArgs arg = new NewBananoAccountArgs()
        {
            Account = account,
            Seed = new byte[32].BytesToHex(),
            DateAdded = DateTime.Now,
            Index = 0,
            Vanity = new VanityQuery() { VanityRegex = new RegexGenDescription() { Regex = ".*aaa" } },
        };
        
        VanityGenResults<NewBananoAccountArgs> results = new VanityGenResults<NewBananoAccountArgs>();
        results.Add(arg, out bool added);

        var serialized = BetterLists.Serializer.SerializeObject(results);

        var deserialized = BetterLists.Serializer.DeserializeObject<VanityGenResults<NewBananoAccountArgs>>(serialized);
    }

    private async Task RunBreakerBenchmark()
    {
        this.snack_bar.Add("Starting benchmark...", Severity.Info);
        var sw1 = new Stopwatch();
        var sb = new StringBuilder();
    }

    #endregion Functions
}
