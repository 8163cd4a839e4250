// Stand-in for the Nano.Net library (see Account.cs): the Ed25519 public key of an expanded
// secret, as Nano computes it (the secret is hashed with Blake2b-512 instead of SHA-512). The
// point multiplication is BouncyCastle's (its Ed25519 only offers it inside the SHA-512 key
// derivation, so its base-point multiplication is called directly).
using System;
using System.Reflection;

namespace Nano.Net
{
    internal static class Ed25519
    {
        private static readonly Action<byte[], byte[], int> scalar_mult_base_encoded = (Action<byte[], byte[], int>)typeof(Org.BouncyCastle.Math.EC.Rfc8032.Ed25519)
            .GetMethod("ScalarMultBaseEncoded", BindingFlags.NonPublic | BindingFlags.Static, new[] { typeof(byte[]), typeof(byte[]), typeof(int) })
            .CreateDelegate(typeof(Action<byte[], byte[], int>));

        public static byte[] PublicKey(byte[] expanded_secret)
        {
            var a = expanded_secret[..32];
            a[0] &= 248; a[31] &= 127; a[31] |= 64;
            var ret = new byte[32];
            scalar_mult_base_encoded(a, ret, 0);
            return ret;
        }
    }
}
