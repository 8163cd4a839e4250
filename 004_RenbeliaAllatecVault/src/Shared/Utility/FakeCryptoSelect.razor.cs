/*
 * Keeps a component reference to an OfflineModeLink, whose public Show triggers its link.
 */
using Microsoft.AspNetCore.Components;

namespace Renbelia.Allatec.Vault.Shared.Utility {
    public partial class FakeCryptoSelect : ComponentBase {

        #region Members
        OfflineModeLink upgrade_link;
        #endregion


    }
}
