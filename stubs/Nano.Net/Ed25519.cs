// Stand-in for the Nano.Net library (see Account.cs): the Ed25519 public key of an expanded
// secret, as Nano computes it (the secret is hashed with Blake2b-512 instead of SHA-512).
using System.Numerics;

namespace Nano.Net
{
    internal static class Ed25519
    {
        private static readonly BigInteger P = BigInteger.Pow(2, 255) - 19;
        private static readonly BigInteger D = Mod(-121665 * Inverse(121666));
        private static readonly BigInteger D2 = Mod(2 * D);
        private static readonly BigInteger BX = BigInteger.Parse("15112221349535400772501151409588531511454012693041857206046113283949847762202");
        private static readonly BigInteger BY = BigInteger.Parse("46316835694926478169428394003475163141307993866256225615783033603165251855960");
        // the base point times 2^i, for i from 0 to 254
        private static readonly (BigInteger X, BigInteger Y, BigInteger Z, BigInteger T)[] BASE_DOUBLINGS = BaseDoublings();

        public static byte[] PublicKey(byte[] expanded_secret)
        {
            var a = expanded_secret[..32];
            a[0] &= 248; a[31] &= 127; a[31] |= 64;
            var scalar = new BigInteger(a, isUnsigned: true);

            var result = (X: BigInteger.Zero, Y: BigInteger.One, Z: BigInteger.One, T: BigInteger.Zero);
            for (int i = 0; scalar > 0; i++, scalar >>= 1)
            {
                if (!scalar.IsEven) { result = Add(result, BASE_DOUBLINGS[i]); }
            }

            var z_inv = Inverse(result.Z);
            var x = Mod(result.X * z_inv);
            var y = Mod(result.Y * z_inv);
            var ret = new byte[32];
            y.ToByteArray(isUnsigned: true).CopyTo(ret, 0);
            if (!x.IsEven) { ret[31] |= 0x80; }
            return ret;
        }

        private static (BigInteger X, BigInteger Y, BigInteger Z, BigInteger T)[] BaseDoublings()
        {
            var ret = new (BigInteger X, BigInteger Y, BigInteger Z, BigInteger T)[255];
            ret[0] = (BX, BY, BigInteger.One, Mod(BX * BY));
            for (int i = 1; i < ret.Length; i++) { ret[i] = Add(ret[i - 1], ret[i - 1]); }
            return ret;
        }

        private static (BigInteger X, BigInteger Y, BigInteger Z, BigInteger T) Add((BigInteger X, BigInteger Y, BigInteger Z, BigInteger T) p, (BigInteger X, BigInteger Y, BigInteger Z, BigInteger T) q)
        {
            var a = Mod((p.Y - p.X) * (q.Y - q.X));
            var b = Mod((p.Y + p.X) * (q.Y + q.X));
            var c = Mod(p.T * D2 * q.T);
            var d = Mod(2 * p.Z * q.Z);
            BigInteger e = b - a, f = d - c, g = d + c, h = b + a;
            return (Mod(e * f), Mod(g * h), Mod(f * g), Mod(e * h));
        }

        private static BigInteger Mod(BigInteger n)
        {
            var r = n % P;
            return r.Sign < 0 ? r + P : r;
        }

        private static BigInteger Inverse(BigInteger n) => BigInteger.ModPow(Mod(n), P - 2, P);
    }
}
