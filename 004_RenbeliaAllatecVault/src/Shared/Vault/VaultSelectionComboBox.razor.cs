using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Services;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Collections.Generic;
using System.Linq;
namespace Renbelia.Allatec.Vault.Shared.Vault
{
    public partial class VaultSelectionComboBox
    {
        /// <summary>
        /// Set if this combobox should select from the vault state or an internal value
        /// in this combobox.
        /// </summary>
        [Parameter]
        public bool SelectLocal { get; set; }
        /// <summary>
        /// Backing field so the setter can compare the old vault with the new one before
        /// overwriting it.
        /// </summary>
        private VaultProfile _value;

        [Parameter]
        public VaultProfile Value
        {
            // OnInitialized writes the backing field directly, so the initial value never reaches
            // the active vault or raises OnValueChanged.
            get => _value;
            set
            {
                // Captured before the assignment; checking afterwards would always report no
                // change.
                bool different_vault = value != _value;
                _value = value;
                // Unless local selection is on, every pick also changes the app-wide active vault,
                // so other views follow this combobox.
                if(!SelectLocal)
                    app_data.State.Vaults.Active = value;

                // only trigger event if this vault was changed.
                if (value != null && different_vault)
                    OnValueChanged.InvokeAsync(value);
            }
        }

        /// <summary>
        /// Callback for handling a vault change.
        /// </summary>
        [Parameter]
        public EventCallback<VaultProfile> OnValueChanged { get; set; }

        /// <summary>
        /// Callback for handling a vault locking action.
        /// </summary>
        [Parameter]
        public EventCallback OnLock { get; set; }

        /// <summary>
        /// When true, disable the combo box from selecting other vaults.
        /// </summary>
        [Parameter]
        public bool Disabled { get; set; }


        /// <summary>
        /// Set to True to show a button allowing this vault to be locked.
        /// </summary>
        [Parameter]
        public bool ShowLockOption { get; set; }

        /// <summary>
        /// Vault option to exclude.
        /// </summary>
        [Parameter]
        public VaultProfile Exclude { get; set; }

        /// <summary>
        /// When true, enables the unlock button to link to the main vault.
        /// </summary>
        [Parameter]
        public bool NavToLockedVaultButtonEnabled { get; set; }

        /// <summary>
        /// Styling applied to the root of this component.
        /// </summary>
        [Parameter]
        public string Style { get; set; }

        /// <summary>
        /// Provides the selection, excluding items if specified.
        /// </summary>
        /// <returns>The selection of vaults.</returns>
        public IEnumerable<VaultProfile> GetSelection()
        {
            // Reference comparison; a null Exclude leaves the full vault list.
            if (Exclude != null)
                return app_data.State.Vaults
                    .Where(x => x != Exclude);
            return app_data.State.Vaults;
        }
        /// <summary>
        /// The lock icon reads Value.IsUsingDefaultPassword and IsLoaded, so it stays hidden until
        /// a vault is selected.
        /// </summary>
        private bool ShowLock => (ShowLockOption && Value != null);
        protected override void OnInitialized()
        {
            // If the excluded vault is the active one, start on the first remaining vault instead;
            // this is null when nothing else exists.
            _value = Exclude == app_data.State.Vaults.Active ?
                    GetSelection().FirstOrDefault() : 
                    app_data.State.Vaults.Active;
            base.OnInitialized();
        }
        /// <summary>
        /// Only reachable from the unlocked-state button, so Value is non-null here.
        /// </summary>
        private void Lock()
        {
            Value.Unload();
            // A page refresh is requested so other views pick up the unloaded vault; OnLock is
            // raised afterwards and not awaited.
            rh.CallRequestRefresh();
            OnLock.InvokeAsync();
        }
        [Inject]
        private RefreshHelper rh { get; set; }
        [Inject]
        private NavigationManager nav { get; set; }
        [Inject]
        private AppData app_data { get; set; }
    }
}
