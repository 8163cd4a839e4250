/*
 * Searches for a Banano address that matches one of the active vanity queries by deriving accounts
 * from one fresh random seed at indexes counting up from 0. Each index reports progress every
 * CallbackInterval steps, checks every query's regex against the address, and returns the first
 * match with its seed, index and query. A null result means no match was found before max_index or
 * the inherited kill flag was set; dummy runs skip matches and so always scan the full range.
 */
using BetterLists;
using Renbelia.Allatec.Vault.Data.State.Vanity;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Utility;
using Nano.Net;
using System;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Vanity.VanityGenerators
{
    public class BananoVanityGen : VanityGenerator
    {
        public override NewVaultItemArgs RunVanityCpu(VanityQueryList queries, int thread_id, VanityGenSettings settings, uint max_index = uint.MaxValue, bool dummy = false)
        {
            // The seed is created once per call, so all indexes in this run share it and a match
            // is fully described by Seed and Index.
            byte[] master_seed = Utils.GenerateSeed().HexStringToByteArray();
            // The hex stored in Seed is Convert.ToHexString of these same bytes, so it is
            // uppercase regardless of how GenerateSeed formatted it.
            var mss = Convert.ToHexString(master_seed);

            for (uint i = 0; i < max_index; i++)
            {
                Account ret = new Account(master_seed, i, "ban");

                // Fires at index 0 and then every CallbackInterval indexes, for example 0, 1000,
                // 2000 with an interval of 1000; an interval of 0 throws DivideByZeroException.
                if (i % settings.CallbackInterval == 0)
                    settings.StatusCallback?.Invoke(new VanityProgress() { ProcessedCount = i, ThreadId = thread_id});

                int query_count = 0;
                // Queries are re-read from View on every index, so queries added or removed while
                // running take effect on the next address.
                foreach (VanityQuery or in queries.View())
                {
                    query_count++;
                    if (or.VanityRegex.IsMatch(ret.Address))
                    {
                        if (dummy == true)
                            continue;

                        return new NewBananoAccountArgs()
                        {
                            Account = ret,
                            Index = i,
                            Seed = mss,
                            Vanity = or,
                            DateAdded = System.DateTime.UtcNow,
                        };
                    }
                }

                if (query_count == 0)
                    System.Threading.Thread.Sleep(100);

                if (kill == true)
                    return null;
            }

            return null;
        }
    }
}
