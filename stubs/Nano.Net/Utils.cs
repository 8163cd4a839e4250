// Stand-in for the Nano.Net library (see Account.cs): seeds, key derivation and the
// Nano/Banano address format.
using System;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Digests;

namespace Nano.Net
{
    public static class Utils
    {
        private const string ALPHABET = "13456789abcdefghijkmnopqrstuwxyz";

        public static string GenerateSeed() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32));

        public static byte[] GetIndexBytes(uint index) => BitConverter.GetBytes(index).Reverse().ToArray();

        public static byte[] DerivePrivateKey(byte[] seed, byte[] index_bytes) => Blake2b(256, seed.Concat(index_bytes).ToArray());

        public static byte[] PublicKeyFromPrivateKey(byte[] private_key) => Ed25519.PublicKey(Blake2b(512, private_key));

        public static string AddressFromPublicKey(byte[] public_key, string prefix = "nano")
        {
            var checksum = Blake2b(40, public_key).Reverse().ToArray();
            return prefix + "_" + Encode(public_key, 52) + Encode(checksum, 8);
        }

        public static byte[] PublicKeyFromAddress(string address)
        {
            var body = address.Substring(address.IndexOf('_') + 1);
            return Decode(body.Substring(0, 52), 32);
        }

        public static bool IsAddressValid(string address, string prefix = "nano")
        {
            if (address is null || !address.StartsWith(prefix + "_") || address.Length != prefix.Length + 61) { return false; }
            var body = address.Substring(prefix.Length + 1);
            if (body[0] != '1' && body[0] != '3') { return false; }
            if (body.Any(c => ALPHABET.IndexOf(c) < 0)) { return false; }
            return AddressFromPublicKey(PublicKeyFromAddress(address), prefix) == address;
        }

        public static byte[] HexStringToByteArray(this string hex) => Convert.FromHexString(hex);

        internal static byte[] Blake2b(int bits, byte[] data)
        {
            var blake = new Blake2bDigest(bits);
            blake.BlockUpdate(data, 0, data.Length);
            var ret = new byte[bits / 8];
            blake.DoFinal(ret, 0);
            return ret;
        }

        // big-endian base32 of the bytes, left-padded with zero bits to chars * 5 bits
        private static string Encode(byte[] bytes, int chars)
        {
            var number = new BigInteger(bytes, isUnsigned: true, isBigEndian: true);
            var ret = new char[chars];
            for (int i = chars - 1; i >= 0; i--) { ret[i] = ALPHABET[(int)(number & 31)]; number >>= 5; }
            return new string(ret);
        }

        private static byte[] Decode(string text, int length)
        {
            BigInteger number = 0;
            foreach (var c in text) { number = (number << 5) | ALPHABET.IndexOf(c); }
            var bytes = number.ToByteArray(isUnsigned: true, isBigEndian: true);
            var ret = new byte[length];
            Array.Copy(bytes, Math.Max(0, bytes.Length - length), ret, Math.Max(0, length - bytes.Length), Math.Min(length, bytes.Length));
            return ret;
        }
    }
}
