using BetterLists;
using BetterLists.Mail;

namespace Renbelia.Tests
{
    public class BetterListsTests : IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test, so each test gets its own temp folder, deleted with
        /// its contents in Dispose.
        /// </summary>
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
            // The plaintext must not appear in the file, so the list is stored encrypted.
            Assert.DoesNotContain("alpha", File.ReadAllText(file));

            var wrong = EncryptedJson.TryLoad<List<string>>(file, "wrong");
            Assert.Equal(LoadResponse.LoadResponseType.failed_to_decrypt, wrong.Response);
            Assert.Null(wrong.Result);
            // Loading a password-protected file without a password also counts as failing to
            // decrypt.
            Assert.Equal(LoadResponse.LoadResponseType.failed_to_decrypt, EncryptedJson.TryLoad<List<string>>(file).Response);
        }

        [Fact]
        public void ChangedCiphertext_DoesNotDecrypt()
        {
            var encrypted = AESThenHMAC.SimpleEncryptWithPassword(new byte[] { 1, 2, 3 }, "pw", EncryptionIterationLevel.weakest);
            Assert.Equal(new byte[] { 1, 2, 3 }, AESThenHMAC.SimpleDecryptWithPassword(encrypted, "pw", EncryptionIterationLevel.weakest));
            // Byte 40 lies in the ciphertext, which follows the 16-byte salt and the 16-byte IV.
            // The MAC check must therefore reject the change.
            encrypted[40] ^= 1;
            Assert.Null(AESThenHMAC.SimpleDecryptWithPassword(encrypted, "pw", EncryptionIterationLevel.weakest));
            // the iteration count is part of the key
            var text = AESThenHMAC.SimpleEncryptWithPassword("secret", "pw", EncryptionIterationLevel.weakest);
            Assert.Null(AESThenHMAC.SimpleDecryptWithPassword(text, "pw", EncryptionIterationLevel.standard));
        }

        [Fact]
        public async Task EncryptedFile_WithAnotherKey_FailsAsAWrongKey()
        {
            var file = Path.Combine(folder, "file.enc");
            await AesThenHmacFiles.Encrypt(new MemoryStream(new byte[100]), file, new byte[32]);
            using var input = File.OpenRead(file);
            // A file read with a different 32-byte key than it was written with must fail with the
            // wrong-key message.
            var error = await Assert.ThrowsAnyAsync<Exception>(() => AesThenHmacFiles.Decrypt(input, new MemoryStream(), Enumerable.Repeat((byte)1, 32).ToArray()));
            Assert.Equal("Given key was not correct.", error.Message);
        }

        [Fact]
        public async Task ManagedStream_WriteThatFillsTheRing_IsReadBack()
        {
            // Writes exactly the capacity passed to the constructor (65536 bytes), then reads it
            // all back on another thread.
            var stream = new ManagedStream(65536);
            var data = System.Security.Cryptography.RandomNumberGenerator.GetBytes(65536);
            stream.Write(data);
            var read = new byte[65536];
            var reader = Task.Run(() => stream.Read(read, 0, read.Length));
            // WhenAny returns the reader only if it finished within 10 seconds, so a blocked Read
            // fails the test instead of hanging it.
            Assert.Same(reader, await Task.WhenAny(reader, Task.Delay(TimeSpan.FromSeconds(10))));
            Assert.Equal(data, read);
        }

        [Fact]
        public async Task SocketTransfer_ServerThatRejectsTheReceiver_FailsTheSender()
        {
            // Points the LAN route address at loopback for this test.
            Environment.SetEnvironmentVariable("ALLATEC_VAULT_LAN_ROUTE_ADDRESS", "127.0.0.1");
            var sender = new SocketDataTransfer(58971);
            var server = sender.StartServer(10, SocketDataTransfer.CreateID());
            var flush = Task.Run(() => { sender.Send(new byte[10]); sender.Flush(); });
            // Waits up to 60 seconds for the server to listen on the port before the receiver
            // connects.
            Assert.True(SpinWait.SpinUntil(() => System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(x => x.Port == 58971), TimeSpan.FromSeconds(60)));

            var receiver = new SocketDataTransfer(58971, SocketDataTransfer.ModeType.recieve);
            // The receiver brings a fresh ID that differs from the server's. The server fails with
            // the mismatch, and the pending Flush must end faulted rather than hang.
            await Assert.ThrowsAnyAsync<Exception>(() => receiver.DownloadFromServer("127.0.0.1", _ => { }, SocketDataTransfer.CreateID()));
            Assert.Equal("Transfer ID does not match.", (await Assert.ThrowsAnyAsync<Exception>(() => server)).Message);
            Assert.True(SpinWait.SpinUntil(() => flush.IsCompleted, TimeSpan.FromSeconds(10)));
            Assert.True(flush.IsFaulted);
        }

        [Fact]
        public void Mailbox_OpensWithItsPasswordOnly()
        {
            var mailbox = new AsymmetricMailbox<string>("mailbox password");
            mailbox.AddItem("id", new LoadItem(new[] { "mail" }, EncryptionIterationLevel.weakest, null));
            var file = Path.Combine(folder, "mailbox.json");
            // The file is saved without a password; the items inside are opened with the mailbox's
            // own password.
            EncryptedJson.Save(mailbox, file, EncryptionIterationLevel.weakest);
            mailbox = EncryptedJson.TryLoad<AsymmetricMailbox<string>>(file).Result;

            var opened = mailbox.OpenItem("id", "mailbox password");
            Assert.Equal("id", opened.Key);
            Assert.Equal(new[] { "mail" }, opened.Value.Get<string[]>());
            Assert.False(mailbox.IsUsingDefaultPassword);
            Assert.ThrowsAny<Exception>(() => mailbox.OpenItem("id", "another password"));
            // A null password means the mailbox uses its default password.
            Assert.True(new AsymmetricMailbox<string>(null).IsUsingDefaultPassword);
        }

        [Fact]
        public void VirtualFolder_ItemsMoveBetweenFolders_AndSurviveSaveAndLoad()
        {
            var root = new VirtualFolder<string> { Name = "root" };
            var notes = root.AddFolder(new[] { "Notes" });
            // AddFolder takes a path, so Archive is created under the existing Notes folder.
            var archive = root.AddFolder(new[] { "Notes", "Archive" });
            notes.AddItem("item");
            // The item is removed from Notes before it goes into Archive, so Notes is empty after
            // loading.
            Assert.True(root.SearchAndRemoveItem("item"));
            archive.AddItem("item");

            var file = Path.Combine(folder, "folders.json");
            EncryptedJson.Save(root, file, EncryptionIterationLevel.weakest, "pw");
            var loaded = EncryptedJson.TryLoad<VirtualFolder<string>>(file, "pw").Result;

            Assert.Empty(loaded["Notes"].ViewItems());
            Assert.Equal(new[] { "item" }, loaded["Notes"]["Archive"].ViewItems());
            // Folder ids survive save and load; each id is 64 characters and differs between
            // folders.
            Assert.Equal(archive.Id, loaded["Notes"]["Archive"].Id);
            Assert.Equal(64, archive.Id.Length);
            Assert.NotEqual(notes.Id, archive.Id);
            Assert.Equal("Archive", loaded.GetFolderFromIdRecursive(archive.Id).Item2.Name);
        }
    }
}
