/*
 * Gathers the app's persisted state (launcher settings, API cache, vault profiles, key chain,
 * vanity queries and results, BIP39 recovery jobs) under a versioned folder in Documents. Each
 * part is read and written through its own loader. LoadAll's order matters: directories, then
 * settings, then the cache, then profiles, which take Settings, then vanity data, recovery jobs
 * and the benchmark, and only after that is IsLoaded set. Runtime.RunningVanities is rebuilt from
 * VanityQueryRequests, with one list per VaultItemType.
 */
using Bip39Fast.RecoveryCore;
using BetterLists;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Shared.Data.State.Bip39Recovery;
using Renbelia.Allatec.Vault.Data.State.LauncherSettings_;
using Renbelia.Allatec.Vault.Data.State.Profiles;
using Renbelia.Allatec.Vault.Data.State.Vanity;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Shared.Data.State.ApiCache;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;

namespace Renbelia.Allatec.Vault.Shared.Data.State_v2;

public class PVState
{
    const string SAVE_VERSION = "save_v2";
    public Dictionary<VaultItemType,VanityQueryList> VanityQueryRequests { get; set; } 
        = new Dictionary<VaultItemType, VanityQueryList>();
    public ApiCacheState ApiCache { get; set; } 
        = new ApiCacheState();
    public RuntimeState Runtime { get; private set; } = new RuntimeState();
    
    public static string LogsFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Allatec", "Vault", "Logs");
    /// <summary>
    /// SAVE_VERSION is part of the path, so changing it points loading and saving at a different
    /// folder.
    /// </summary>
    public static string DataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Allatec", "Vault", SAVE_VERSION);
    public bool IsLoaded { get; private set; } = false;
    public static bool IsRecoveryMode { get; set; } = false;
    public VaultGroupState Vaults { get; set; }
    public KeyChainState KeyChain { get; set; }
    public LauncherSettings? Settings { get; set; }
    public Dictionary<VaultItemType, VanityGenResults> VanityResults { get; set; }
    public Bip39RecoveryJobs Bip39Recovery { get; set; }

    public async Task LoadAll(IOsKeyProvider? os_key_provider = null)
    {
        EnsureDirectories();
        LoadLauncherSettings();
        LoadApiCache();
        // Must come after LoadLauncherSettings, because LoadProfiles passes Settings with the
        // null-forgiving operator.
        await LoadProfiles(os_key_provider);
        
        
        VanityQueryRequests = VanityQueriesLoader.Load(DataFolder).Result;
        // Adds an empty list for each item type that is missing, so later indexing by
        // VaultItemType cannot hit a missing key.
        PopulateQueryRequests(VanityQueryRequests);

        var vanity_results = VanityGenLoader.Load(DataFolder);
        // Rebuilds the running list from the requests just loaded. The earlier call inside
        // LoadProfiles saw the requests from before this load.
        UpdateRunningVanityQueries();
        VanityResults = vanity_results.Result;
        // VanityResults is assigned whether or not loading succeeded, but it is pushed into the
        // profiles only on success.
        if (vanity_results.Success)
            VaultProfile.PopulateVanityResults(VanityResults);

        var bip39_results = Bip39RecoveryJobsLoader.Load(DataFolder);
        Bip39Recovery = bip39_results.Result;
        
        Runtime.VanityBenchMark.InitBenchmark();
        IsLoaded = true;
    }

    public void SaveLauncherSettings()
    {
        LauncherSettingsLoader.Save(this.Settings!, DataFolder);
    }
    /// <summary>
    /// Dereferences Settings, Vaults and KeyChain, so it needs a completed load first.
    /// </summary>
    public void SaveAll()
    {
        LauncherSettingsLoader.Save(this.Settings!, DataFolder);
        ApiCacheLoader.Save(this.ApiCache, DataFolder);
        VanityQueriesLoader.Save(this.VanityQueryRequests,DataFolder);
        VanityGenLoader.Save(DataFolder, this.VanityResults);
        Bip39RecoveryJobsLoader.Save(DataFolder, this.Bip39Recovery);
        Vaults.SaveAll();
        KeyChain.Save();
    }

    static void EnsureDirectories()
    {
        if (!Directory.Exists(DataFolder))
            Directory.CreateDirectory(DataFolder);

        if(!Directory.Exists(LogsFolder))
            Directory.CreateDirectory(LogsFolder);
    }
    public void LoadLauncherSettings()
    {
        EnsureDirectories();

        Settings = LauncherSettingsLoader.Load(DataFolder).Result;
            if (Settings == null)
                throw new Exception("Failed to read profile settings.");
    }
    void LoadApiCache()
    {
        ApiCache = ApiCacheLoader.Load(DataFolder).Result;

        if (ApiCache == null)
            throw new Exception("Failed to load API cache.");
    }
    public async Task LoadProfiles(IOsKeyProvider? os_key_provider = null)
    {
        Vaults = await VaultGroupState.Load(DataFolder, Settings!, os_key_provider);
            if (Vaults == null)
                throw new Exception("Failed to load profiles.");

        // The key chain lives in a "keychain" subfolder of DataFolder, separate from the vault
        // profiles.
        KeyChain = await KeyChainState.Load(Path.Combine(DataFolder, "keychain"));
        UpdateRunningVanityQueries();
    }

    public async Task ResetKeychain()
    {
        // The recursive delete leaves no profile directory, so the Load that follows creates a
        // fresh key-chain profile.
        if (Directory.Exists(Path.Combine(DataFolder, "keychain")))
            Directory.Delete(Path.Combine(DataFolder, "keychain"), true);
        KeyChain = await KeyChainState.Load(Path.Combine(DataFolder, "keychain"));
        KeyChain.Profile.UpdateFileSystem();
    }

    public static void PopulateQueryRequests(Dictionary<VaultItemType, VanityQueryList> vanity_query_requests)
    {
        // Adds only the missing item types. Existing query lists are kept.
        foreach (VaultItemType vit in Enum.GetValues<VaultItemType>())
        {
            if (!vanity_query_requests.ContainsKey(vit))
                vanity_query_requests.Add(vit, new VanityQueryList());
        }
    }

    public static void ApplyPreloadFixes()
    {
    }

    public void UpdateRunningVanityQueries()
    {
        // Clears the map and fills it again: each type gets a new list, and every query requested
        // for that type is added with TryAdd. Calling PopulateQueryRequests inside the loop makes
        // sure the indexer lookup finds the key.
        Runtime.RunningVanities.Clear();
        foreach (VaultItemType vit in Enum.GetValues<VaultItemType>())
        {
            Runtime.RunningVanities.Add(vit, new VanityQueryList());
            PopulateQueryRequests(VanityQueryRequests);
            foreach (var q in VanityQueryRequests[vit].View())
                Runtime.RunningVanities[vit].TryAdd(q);
        }
    }
    public List<KeyValuePair<VanityQuery, SurrogateDictionary<NewVaultItemArgs>>>
    GetAllVanityJobsAndResults(VaultItemType vit)
    {
        // Starts from the stored results for this type, then adds every running query that has no
        // entry yet, paired with an empty dictionary. That way a query still running shows up with
        // zero results.
        var QueriesAndResults = this.VanityResults[vit].GetAll();
        foreach (var q in Runtime.RunningVanities[vit].View())
        {
            if(!QueriesAndResults.Where(j=>j.Key == q).Any())
                QueriesAndResults.Add(new KeyValuePair<VanityQuery, SurrogateDictionary<NewVaultItemArgs>>(
                    q,
                    SurrogateDictionary<NewVaultItemArgs>.Create<NewVaultItemArgs, object>(
                        new Dictionary<NewVaultItemArgs, object>()
                        )
                    )
                );
        }
        return QueriesAndResults;
    }
}
