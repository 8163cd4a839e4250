using Bip39Fast.RecoveryCore;
using Renbelia.Allatec.Vault.Data.State.Vanity;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using Renbelia.Allatec.Vault.Shared.General.RegexEntry;

namespace Renbelia.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which matters because DataFolder.Load
    /// takes no folder and all of them share it.
    /// </summary>
    [Collection(nameof(DataFolder))]
    public class GeneratorTests : IDisposable
    {
        private readonly DataFolder folder = new DataFolder();

        public void Dispose() => folder.Dispose();

        [Fact]
        public async Task PrefixQuery_FindsAnAccount_ThatIsSavedAndSurvivesReload()
        {
            var state = await DataFolder.Load();
            // The "Starts With" search's phrase "1" comes after the address prefix, as the
            // assertion below checks.
            var search = IRegexSearch.FromName("Starts With", BaseRegexSearchSettings.Banano);
            search.KeyPhrase = "1";
            Assert.Empty(search.ValidateKeyPhrase());
            var query = new VanityQuery { VanityRegex = search.GetRegex() };
            var type = VaultItemType.Banano;
            state.VanityResults[type].TryAddGroup(query);
            state.VanityQueryRequests[type].TryAdd(query);
            state.UpdateRunningVanityQueries();

            state.Runtime.VanityGenerator.Start(VanityGenSettings.ComputeMethod.cpu, type, state.Runtime.RunningVanities[type], state.VanityResults[type]);
            // Polls every 100 ms, up to 600 times (about 60 seconds), and stops as soon as one
            // result appears.
            for (int i = 0; i < 600 && !state.VanityResults[type].GetResults(query).Any(); i++) { await Task.Delay(100); }
            // Stops the generator whether or not a result came; if none did, First below throws.
            state.Runtime.VanityGenerator.Stop();

            var found = (NewBananoAccountArgs)state.VanityResults[type].GetResults(query).First();
            // the search skips the prefix, "ban_1" or "ban_3"
            Assert.Matches("^ban_[13]1", found.Account.Address);
            // Rebuilds the account from the stored seed and index, so the result must be
            // reproducible from those two values, not only from its address.
            Assert.Equal(found.Account.Address, NewBananoAccountArgs.FromSeed(found.Seed, found.Index).Account.Address);
            var item = DataFolder.Store(state.Vaults.Active, found);
            state.SaveAll();

            // Loads afresh from the data folder, so only what SaveAll wrote is seen from here on.
            state = await DataFolder.Load();
            Assert.Contains(query, state.VanityQueryRequests[type].View());
            Assert.Contains(state.VanityResults[type].GetResults(query), x => ((NewBananoAccountArgs)x).Account.Address == found.Account.Address);
            var vault = state.Vaults.Active;
            Assert.Equal(found.Account.Address, (string)vault.GetItem(vault.GetFromId(item.Id)).Values["Address"].Data);
        }

        [Fact]
        public void CombinedSearches_ListEachSearchOnce()
        {
            var starts = IRegexSearch.FromName("Starts With", BaseRegexSearchSettings.Banano);
            starts.KeyPhrase = "1";
            var contains = IRegexSearch.FromName("Contains", BaseRegexSearchSettings.Banano);
            contains.KeyPhrase = "abc";
            var combined = Renbelia.Allatec.Vault.Utility.Regex.RegexGenDescription.Combine(new[] { starts.GetRegex(), contains.GetRegex() });
            // Each search is listed once, in the order of the array passed in.
            Assert.Equal(new[] { "1", "abc" }, combined.Searches.Select(x => x.KeyPhrase));
        }

        [Fact]
        public void InvalidRegex_IsRefusedByItsCreator()
        {
            var search = IRegexSearch.FromName("Regex", BaseRegexSearchSettings.Banano);
            search.KeyPhrase = "1(abc";
            Assert.Contains(search.ValidateKeyPhrase(), x => x.StartsWith("Invalid pattern"));
            search.KeyPhrase = "1abc";
            Assert.Empty(search.ValidateKeyPhrase());
        }
    }
}
