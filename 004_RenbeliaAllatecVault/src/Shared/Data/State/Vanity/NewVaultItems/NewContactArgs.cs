/*
 * Collects the fields of a new contact entry and turns them into a vault item. The caller fills
 * the string properties and the two lists, then calls ToVaultItem. ToVaultItem attaches a hidden
 * "Settings" entry that marks the item as a NewContact, and stores the whole object as one
 * Newtonsoft JSON string under "Contact". Clear resets the object for reuse, and Clone makes a
 * copy whose lists are separate from this one's.
 */
using Bip39Fast.RecoveryCore;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using static Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault.VaultFileSystem;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;

public class NewContactArgs : NewVaultItemArgs
{
    /// <summary>
    /// Free-form extra entries. Clone gives the copy its own list, so adding to the clone's list
    /// leaves this one unchanged.
    /// </summary>
    [DataMember]
    public List<String> CustomFields = new();

    [DataMember]
    public List<String> CryptoFields = new();

    /// <summary>
    /// Clone does not copy Vanity, so a clone starts with this property unset.
    /// </summary>
    public override VanityQuery? Vanity { get; set; }
    /// <summary>
    /// The category is fixed, so every contact goes under Contacts whatever its field values are.
    /// </summary>
    public override VaultCategory? Category => VaultCategory.Contacts;
    public override VaultItemType? SubCategory => null;

    // Information
    public override string Name { get; set; }
    [DataMember]
    public string Title { get; set; } = "";
    [DataMember]
    public string Suffix { get; set; } = "";
    [DataMember]
    public string Nickname { get; set; } = "";
    [DataMember]
    public string FirstName { get; set; } = "";
    [DataMember]
    public string MiddleName { get; set; } = "";
    [DataMember]
    public string LastName { get; set; } = "";
    [DataMember]
    public string UserName { get; set; } = "";
    [DataMember]
    public string Relationship { get; set; } = "";
    [DataMember]
    public string Company { get; set; } = "";
    [DataMember]
    public string Email { get; set; } = "";
    [DataMember]
    public string Phone { get; set; } = "";
    [DataMember]
    public string Address1 { get; set; } = "";
    [DataMember]
    public string Address2 { get; set; } = "";
    [DataMember]
    public string Address3 { get; set; } = "";
    [DataMember]
    public string CityTown { get; set; } = "";
    [DataMember]
    public string StateProvince { get; set; } = "";
    [DataMember]
    public string ZipPostalCode { get; set; } = "";
    [DataMember]
    public string Country { get; set; } = "";

    // PreviewPage
    public override bool PreviewEnabled => false;
    /// <summary>
    /// PreviewEnabled is false, so the preview text is always empty.
    /// </summary>
    public override string GetPreview()
    {
        return "";
    }

    // Clear
    public void Clear()
    {
        // Name goes back to null while every other text field goes back to an empty string. The
        // lists are emptied in place rather than replaced, so anything else holding these same
        // list objects sees them emptied too.
        Name = null;
        CustomFields.Clear();
        CryptoFields.Clear();

        Title = "";
        Suffix = "";
        Nickname = "";
        FirstName = "";
        MiddleName = "";
        LastName = "";
        UserName = "";
        Relationship = "";
        Company = "";
        Email = "";
        Phone = "";
        Address1 = "";
        Address2 = "";
        Address3 = "";
        CityTown = "";
        StateProvince = "";
        ZipPostalCode = "";
        Country = "";
    }

    // To Vault Item
    public override VaultItem ToVaultItem(VaultItemDescription desc)
    {
        // Step 1: Create the vault item
        var item = new VaultItem();

        // Step 2: Initialize values
        item.Values = new();
        // The description is assigned before the "Type" tag is added, because Properties is
        // reached through item.Description.
        item.Description = desc;

        // Step 3: Add extra data to Description
        item.Description.Properties.Add("Type", "Contact");

        // Step 4: Add settings to item
        item.Values.Add("Settings", new VaultItemData(null,
            VaultItemDataFlags.IsNotShown,
            VaultItemDataFlags.BaseVersion(1),
            VaultItemDataFlags.SpecialVersion(1),
            VaultItemDataFlags.VaultItemDataType(VaultItemType.NewContact)
            ));

        // Step 5: Add data to item
        item.Values.Add("Contact", new VaultItemData(JsonConvert.SerializeObject(this),
            VaultItemDataFlags.FormatContactJSON));


        // Finish
        return item;
    }

    /// <summary>
    /// Copies every contact field plus DateAdded from the base class. The two lists get new List
    /// instances holding the same strings, so list edits on either object stay separate. Vanity is
    /// not copied.
    /// </summary>
    public NewContactArgs Clone()
    {
        var item = new NewContactArgs()
        {
            // Info
            Title = Title,
            Suffix = Suffix,
            Nickname = Nickname,
            Relationship = Relationship,

            // Meta
            DateAdded = DateAdded,

            // Name
            Name = Name,
            FirstName = FirstName,
            MiddleName = MiddleName,
            LastName = LastName,
            UserName = UserName,

            // Contact
            Company = Company,
            Email = Email,
            Phone = Phone,

            // Address
            Address1 = Address1,
            Address2 = Address2,
            Address3 = Address3,
            CityTown = CityTown,
            StateProvince = StateProvince,
            ZipPostalCode = ZipPostalCode,
            Country = Country,

            // Arrays
            CustomFields = new List<String>(CustomFields),
            CryptoFields = new List<String>(CryptoFields),
        };
        return (item);
    }
}
