using System.Security.Cryptography;

namespace BetterLists
{
    /// <summary>
    /// Random strings from the operating system's cryptographic generator.
    /// </summary>
    public class CryptoRandom
    {
        private const string ALPHA_NUMERIC = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        public string GetAlphaNumeric(int length)
        {
            return RandomNumberGenerator.GetString(ALPHA_NUMERIC, length);
        }
    }
}
