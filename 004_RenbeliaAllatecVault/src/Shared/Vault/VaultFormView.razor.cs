/*
 * Edits a list of name/value pairs held as one flat string list, where pair n sits at index 2n
 * (name) and 2n+1 (value). The parameter list is copied into edit_key_values at startup and on
 * each change of edit mode, so edits work on a copy. TryCommit runs Validate, shows the first
 * error in a snackbar, and only on success writes the copy back into KeyValues and raises
 * OnEditCommit. When IsCryptoAddressList is set, names come from selects, one per pair, instead of
 * the flat list.
 */
using Renbelia.Allatec.Vault.Shared.Utility;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BetterLists.Lists;
using Nano.Net;

namespace Renbelia.Allatec.Vault.Shared.Vault
{
    public partial class VaultFormView
    {
        const string delete_icon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16 9v10H8V9h8m-1.5-6h-5l-1 1H5v2h14V4h-3.5l-1-1zM18 7H6v12c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7z\"/>";
        const string add_icon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";

        [Parameter] public List<string>? KeyValues { get; set; }

        BlazorList<SelectCustom> selects = null!;

        public List<string> edit_key_values { get; set; } = null!;
        [Parameter] public string Header { get; set; } = null!;
        [Inject] ISnackbar snack_bar { get; set; } = null!;
        [Parameter] public string KeyWidth { get; set; } = "100px";
        [Parameter] public string KeyLabel { get; set; } = "Name";
        [Parameter] public string ValueLabel { get; set; } = "Value";
        [Parameter] public EventCallback<List<string>> OnEditCommit { get; set; }
        [Parameter] public EventCallback OnEditCancel { get; set; }
        [Parameter] public bool HideButtons { get; set; }
        [Parameter] public bool IsCryptoAddressList { get; set; }

        protected override void OnInitialized()
        {
            selects = new BlazorList<SelectCustom>();

            // KeyValues must be non-null here, since the List constructor throws on null.
            edit_key_values = new List<string>(KeyValues!);
            base.OnInitialized();
        }

        bool is_edit_mode_backing = false;
        [Parameter]
        public bool IsEditMode
        {
            get => is_edit_mode_backing;
            set
            {
                // Only a real change re-copies KeyValues, discarding unsaved edits whether the
                // mode turns on or off.
                if (value == is_edit_mode_backing)
                    return;

                if (KeyValues != null)
                    edit_key_values = new List<string>(KeyValues);

                is_edit_mode_backing = value;
            }
        }
        IEnumerable<string> Validate()
        {
            {
                int i = 0;
                bool is_ban_flag = false;
                foreach (var ekv_in in edit_key_values)
                {
                    string ekv = ekv_in;

                    // Even indices are names; i / 2 + 1 gives the 1-based entry number, e.g. i = 3
                    // is the value of entry 2.
                    bool is_key = i % 2 == 0;

                    if (IsCryptoAddressList & is_key)
                    {
                        // Reading selects by pair index requires one select per pair.
                        ekv = selects[i / 2].GetValue();

                        // A "BAN" name marks the following value for Banano address checking.
                        if (ekv == "BAN")
                            is_ban_flag = true;
                    }

                    if (is_key && string.IsNullOrEmpty(ekv))
                        yield return $"Entry {i / 2 + 1}: Name cannot be empty.";

                    if (!is_key && string.IsNullOrEmpty(ekv))
                    {
                        yield return $"Entry {i / 2 + 1}: Value cannot be empty.";
                        // Resets the flag so it cannot carry into the next pair, and still
                        // advances i before skipping the rest.
                        is_ban_flag = false;
                        i++;
                        continue;
                    }


                    if (is_ban_flag && !is_key)
                    {
                        bool status = Nano.Net.Utils.IsAddressValid(ekv, "ban");
                        if (!status)
                        {
                            yield return $"Address {i / 2 + 1} is not a valid Banano address.";
                        }
                        is_ban_flag = false;
                    }

                    i++;
                }
            }
        }
        async Task CancelEdit()
        {
            IsEditMode = false;
            await OnEditCancel.InvokeAsync();
        }
        public void ClearEdit()
        {
            edit_key_values?.Clear();
        }
        public async Task<bool> TryCommit()
        {
            // Validate is lazy, so this runs the checks twice; First yields the same message Any
            // found.
            if (Validate().Any())
            {
                snack_bar.Add(Validate().First(), Severity.Error);
                return false;
            }

            // Refills the caller's list in place rather than replacing it.
            KeyValues!.Clear();
            KeyValues.AddRange(edit_key_values);

            if (IsCryptoAddressList && KeyValues.Any())
            {
                // Select k overwrites the name at index 2k, e.g. keys[1] goes to KeyValues[2].
                var keys = selects.Select(x => x.GetValue()).ToList();

                for (var i = 0; i < keys.Count; i++)
                {
                    KeyValues[i * 2] = keys[i];
                }
            }

            await OnEditCommit.InvokeAsync(KeyValues);
            return true;
        }
        void Add()
        {
            edit_key_values.Add("");
            edit_key_values.Add("");
        }
        void Delete(int index)
        {
            // The first removal shifts the next element into index, so two removals drop index and
            // its successor; an even index removes one whole pair.
            edit_key_values.RemoveAt(index);
            edit_key_values.RemoveAt(index);
        }
    }
}
