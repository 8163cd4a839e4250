using BetterLists;
using BetterLists.Mail;

namespace Renbelia.Tests
{
    public class BetterListsTests : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public void EncryptedList_RoundTrips_AndWrongPasswordFailsToDecrypt()
        {
            var file = Path.Combine(folder, "list.json");
            EncryptedJson.Save(new List<string> { "alpha", "beta" }, file, EncryptionIterationLevel.weakest, "right");

            var loaded = EncryptedJson.TryLoad<List<string>>(file, "right");
            Assert.Equal(LoadResponse.LoadResponseType.loaded_full, loaded.Response);
            Assert.Equal(new[] { "alpha", "beta" }, loaded.Result);
            Assert.DoesNotContain("alpha", File.ReadAllText(file));

            var wrong = EncryptedJson.TryLoad<List<string>>(file, "wrong");
            Assert.Equal(LoadResponse.LoadResponseType.failed_to_decrypt, wrong.Response);
            Assert.Null(wrong.Result);
            Assert.Equal(LoadResponse.LoadResponseType.failed_to_decrypt, EncryptedJson.TryLoad<List<string>>(file).Response);
        }

        [Fact]
        public void ChangedCiphertext_DoesNotDecrypt()
        {
            var encrypted = AESThenHMAC.SimpleEncryptWithPassword(new byte[] { 1, 2, 3 }, "pw", EncryptionIterationLevel.weakest);
            Assert.Equal(new byte[] { 1, 2, 3 }, AESThenHMAC.SimpleDecryptWithPassword(encrypted, "pw", EncryptionIterationLevel.weakest));
            encrypted[40] ^= 1;
            Assert.Null(AESThenHMAC.SimpleDecryptWithPassword(encrypted, "pw", EncryptionIterationLevel.weakest));
            // the iteration count is part of the key
            var text = AESThenHMAC.SimpleEncryptWithPassword("secret", "pw", EncryptionIterationLevel.weakest);
            Assert.Null(AESThenHMAC.SimpleDecryptWithPassword(text, "pw", EncryptionIterationLevel.standard));
        }

        [Fact]
        public void Mailbox_OpensWithItsPasswordOnly()
        {
            var mailbox = new AsymmetricMailbox<string>("mailbox password");
            mailbox.AddItem("id", new LoadItem(new[] { "mail" }, EncryptionIterationLevel.weakest, null));
            var file = Path.Combine(folder, "mailbox.json");
            EncryptedJson.Save(mailbox, file, EncryptionIterationLevel.weakest);
            mailbox = EncryptedJson.TryLoad<AsymmetricMailbox<string>>(file).Result;

            var opened = mailbox.OpenItem("id", "mailbox password");
            Assert.Equal("id", opened.Key);
            Assert.Equal(new[] { "mail" }, opened.Value.Get<string[]>());
            Assert.False(mailbox.IsUsingDefaultPassword);
            Assert.ThrowsAny<Exception>(() => mailbox.OpenItem("id", "another password"));
            Assert.True(new AsymmetricMailbox<string>(null).IsUsingDefaultPassword);
        }

        [Fact]
        public void VirtualFolder_ItemsMoveBetweenFolders_AndSurviveSaveAndLoad()
        {
            var root = new VirtualFolder<string> { Name = "root" };
            var notes = root.AddFolder(new[] { "Notes" });
            var archive = root.AddFolder(new[] { "Notes", "Archive" });
            notes.AddItem("item");
            Assert.True(root.SearchAndRemoveItem("item"));
            archive.AddItem("item");

            var file = Path.Combine(folder, "folders.json");
            EncryptedJson.Save(root, file, EncryptionIterationLevel.weakest, "pw");
            var loaded = EncryptedJson.TryLoad<VirtualFolder<string>>(file, "pw").Result;

            Assert.Empty(loaded["Notes"].ViewItems());
            Assert.Equal(new[] { "item" }, loaded["Notes"]["Archive"].ViewItems());
            Assert.Equal(archive.Id, loaded["Notes"]["Archive"].Id);
            Assert.Equal(64, archive.Id.Length);
            Assert.NotEqual(notes.Id, archive.Id);
            Assert.Equal("Archive", loaded.GetFolderFromIdRecursive(archive.Id).Item2.Name);
        }
    }
}
