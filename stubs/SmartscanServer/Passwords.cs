// Stand-in for the Smartscan server, for running and testing the app here (not the real server).
// Password check as the app's Services/AuthService.cs does it: PasswordFormat 0 = clear text, 1 = PBKDF2-SHA256
// (BouncyCastle, password bytes per Pkcs5PasswordToBytes, salt = UTF-16LE bytes of the salt string,
// 1000 iterations, 512-bit key, Base64) compared with the stored value TrimEnd()'ed.
using System;
using System.Text;
using System.Text.Json.Nodes;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;

namespace SmartscanServer
{
    public static class Passwords
    {
        public static bool Check(string password, JsonObject user)
        {
            var stored = (Store.Text(user["Password"]) ?? string.Empty).TrimEnd();
            var format = user["PasswordFormat"] is JsonValue v && v.TryGetValue<int>(out var f) ? f : -1;
            if (format == 0)
                return password == stored;
            if (format == 1)
                return Hash(password, Store.Text(user["PasswordSalt"]) ?? string.Empty) == stored;
            return false; // 2 = encrypted: not supported by the stand-in
        }

        public static string Hash(string password, string salt)
        {
            var gen = new Pkcs5S2ParametersGenerator(new Sha256Digest());
            gen.Init(PbeParametersGenerator.Pkcs5PasswordToBytes(password.ToCharArray()), Encoding.Unicode.GetBytes(salt), 1000);
            var key = (KeyParameter)gen.GenerateDerivedMacParameters(64 * 8);
            return Convert.ToBase64String(key.GetKey());
        }
    }
}
