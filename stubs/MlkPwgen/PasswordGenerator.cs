// Stand-in for MlkPwgen (not served): random codes drawn from a given alphabet with a
// cryptographic random number generator.
using System.Security.Cryptography;

namespace MlkPwgen
{
    public static class PasswordGenerator
    {
        public static string Generate(int length, string allowed)
        {
            var chars = new char[length];
            for (var i = 0; i < length; i++)
                chars[i] = allowed[RandomNumberGenerator.GetInt32(allowed.Length)];
            return new string(chars);
        }
    }
}
