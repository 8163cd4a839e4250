/*
 * Named iteration counts passed to the password-based encryption and challenge helpers.
 */
using System.Security.Cryptography;

namespace BetterLists
{
    public enum EncryptionIterationLevel
    {
        weakest = 1,
        standard = 10000,
        strong = 1000000,
        stronger = 50000000
    }
}
