// Stand-in for the Nano.Net library: only the members this program calls. Keys and addresses
// are computed for real: Blake2b and the Ed25519 point arithmetic come from BouncyCastle,
// Nano's Ed25519 over Blake2b-512 is put together in Ed25519.cs.
namespace Nano.Net
{
    public class Account
    {
        public byte[] PublicKey { get; }
        public string Address { get; }

        public Account(string seed, uint index, string prefix = "nano") : this(seed.HexStringToByteArray(), index, prefix) { }

        public Account(byte[] seed, uint index, string prefix = "nano") : this(Utils.DerivePrivateKey(seed, Utils.GetIndexBytes(index)), prefix) { }

        public Account(byte[] private_key, string prefix = "nano")
        {
            PublicKey = Utils.PublicKeyFromPrivateKey(private_key);
            Address = Utils.AddressFromPublicKey(PublicKey, prefix);
        }
    }
}
