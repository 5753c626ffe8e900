/*
 * Validates logins against local user records held by the IDataManager registered with
 * DependencyService. Authenticate calls ValidateUser, which loads an active user with one of the
 * allowed roles and hands the entered password to CheckPassword. CheckPassword compares it
 * according to that user's own stored format: Clear compares directly, Encrypted decrypts the
 * stored value with the site secret, and Hashed runs PBKDF2-SHA256 over the entered password with
 * the stored salt. PasswordFormat set by the constructor does not steer that comparison. Static
 * helpers also apply PKCS#1 RSA with an embedded PEM public key.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Selvenor.Smartscan.Models;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Services
{
    public partial class AuthService : IAuthService
    {
        /// <summary>
        /// The PBKDF2 settings must match those used when the stored hashes were made, otherwise no
        /// login will match.
        /// </summary>
        private const int Iterations = 1000;
        private const int SaltByteSize = 64;
        private const int HashByteSize = 64;

        /// <summary>
        /// Defaults PasswordFormat to Hashed.
        /// </summary>
        public AuthService():this(MembershipPasswordFormat.Hashed)
        {
        }

        public AuthService(MembershipPasswordFormat passwordFormat)
        {
            // The data manager is resolved once per instance, and every user lookup goes through
            // it.
            dataManager = DependencyService.Get<IDataManager>();
            PasswordFormat = passwordFormat;
        }

        /// <summary>
        /// Null or empty falls back to the default, for example ("", "10") gives "10"; whitespace
        /// counts as a real value.
        /// </summary>
        private string GetConfigValue(string configValue, string defaultValue)
        {
            return string.IsNullOrEmpty(configValue) ? defaultValue : configValue;
        }

        public bool EnablePasswordReset { get; private set; }

        public bool EnablePasswordRetrieval{ get; private set; }

        public bool RequiresQuestionAndAnswer{ get; private set; }

        public MembershipPasswordFormat PasswordFormat {get; private set; }


        private readonly IDataManager dataManager;

        /// <summary>
        /// The active flag is passed through, and the lookup also requires one of the tenant roles.
        /// </summary>
        public User GetUser(string username, bool active)
        {
            return dataManager.GetUserByUsername(username, active);
        }

        /// <summary>
        /// There is no active filter here, so an inactive user with a matching role can still be
        /// returned.
        /// </summary>
        public User GetUser(string username)
        {
            return dataManager.GetUserByUsername(username);
        }

        public bool ValidateUser(string username, string password)
        {
            // Blank usernames and passwords are rejected before the data store is queried.
            if ((string.IsNullOrWhiteSpace(username)) || (string.IsNullOrWhiteSpace(password)))
                return false;

            // Null here covers an unknown username, an inactive user or a user without an allowed
            // role.
            var user = dataManager.GetUserByUsername(username, true);

            if(user == null)
                return false;

            // Each user's stored format decides how the entered password is compared.
            var isPasswordCorrect = CheckPassword(password, user.Password, user.PasswordSalt, (MembershipPasswordFormat)user.PasswordFormat) && user.IsActive;
            return isPasswordCorrect;
        }

        private bool CheckPassword(string password, string storedPassword, string storedSalt, MembershipPasswordFormat storedPasswordFormat)
        {
            string plainPassword = password;
            var passwordStored = storedPassword;

            // A format that is none of these two leaves both strings untouched, so the raw entered
            // password is compared with the stored value.
            if (storedPasswordFormat == MembershipPasswordFormat.Encrypted)
            {
                passwordStored = UnEncodePassword(storedPassword, storedPasswordFormat);
            }
            else if (storedPasswordFormat == MembershipPasswordFormat.Hashed)
            {
                plainPassword = EncodePassword(password, storedSalt, storedPasswordFormat);
            }

            // Stored values are trimmed at the end, in case fixed-width columns pad them with
            // spaces.
            return plainPassword == passwordStored.TrimEnd();
        }

        /// <summary>
        /// The result has the same form as a stored password, so CheckPassword can compare strings
        /// directly.
        /// </summary>
        private string EncodePassword(string password, string passwordSalt, MembershipPasswordFormat passwordFormat)
        {
            string encodedPassword = password;

            switch (passwordFormat)
            {
                case MembershipPasswordFormat.Clear:
                    break;
                case MembershipPasswordFormat.Encrypted:
                    // The UTF-16 bytes of the password are AES-encrypted with the IV in front,
                    // then Base64-encoded.
                    encodedPassword = Convert.ToBase64String(EncryptPassword(Encoding.Unicode.GetBytes(password)));
                    break;
                case MembershipPasswordFormat.Hashed:
                    // The salt is the UTF-16 bytes of the stored salt string, not bytes decoded
                    // from it.
                    var salt = Encoding.Unicode.GetBytes(passwordSalt);
                    var gen = new Pkcs5S2ParametersGenerator(new Sha256Digest());
                    // Each password character becomes a single byte under BouncyCastle's PKCS#5
                    // conversion, unlike the UTF-16 salt bytes; 1000 iterations of HMAC-SHA256
                    // follow.
                    gen.Init(PbeParametersGenerator.Pkcs5PasswordToBytes(password.ToCharArray()), salt, Iterations);
                    // The length is given in bits: 64 bytes × 8 = 512 bits, which is 88 Base64
                    // characters.
                    var key = (KeyParameter)gen.GenerateDerivedMacParameters(HashByteSize * 8);
                    var hash = key.GetKey();
                    encodedPassword = Convert.ToBase64String(hash);
                    break;
                // Any value outside the three formats throws SecurityException.
                default:
                    throw new SecurityException("Unsupported password format.");
            }



            return encodedPassword;
        }

        /// <summary>
        /// This reverses only the Encrypted form: Base64 decode, AES decrypt with the IV taken from
        /// the first block, then UTF-16 decode. A hashed value cannot be reversed and throws.
        /// </summary>
        private string UnEncodePassword(string encodedPassword, MembershipPasswordFormat passwordFormat)
        {
            string unencodedPassword = encodedPassword;

            switch (passwordFormat)
            {
                case MembershipPasswordFormat.Clear:
                    break;
                case MembershipPasswordFormat.Encrypted:
                    unencodedPassword = Encoding.Unicode.GetString(DecryptPassword(Convert.FromBase64String(unencodedPassword)));
                    break;
                case MembershipPasswordFormat.Hashed:
                    throw new SecurityException("Cannot unencode a hashed password.");
                default:
                    throw new SecurityException("Unsupported password format.");
            }

            return unencodedPassword;
        }

        /// <summary>
        /// The result is 64 random bytes, and the true argument makes BouncyCastle seed the
        /// SHA256PRNG generator itself.
        /// </summary>
        private byte[] CreateRandomSalt()
        {
            var rand = SecureRandom.GetInstance("SHA256PRNG", true);
            var salt = new byte[HashByteSize];
            rand.NextBytes(salt);
            return salt;
        }

        /// <summary>
        /// Two hex characters make one byte, for example "0aFF" gives {0x0A, 0xFF}. An odd trailing
        /// character is dropped because Length / 2 truncates, and a non-hex pair throws
        /// FormatException.
        /// </summary>
        private static byte[] HexToByte(string hexString)
        {
            var returnBytes = new byte[hexString.Length / 2];
            for (var i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }

        /// <summary>
        /// After validation succeeds, the user is re-read with the role-filtered lookup; a failed
        /// validation returns null.
        /// </summary>
        public User Authenticate(string username, string password)
        {
            if (ValidateUser(username,password))
                return GetUser(username);
            return null;
        }

        /// <summary>
        /// The PEM key is parsed again on every call. A single PKCS#1 v1.5 block is produced, so
        /// the UTF-8 input must be at least 11 bytes shorter than the key's modulus, or
        /// ProcessBlock throws.
        /// </summary>
        public static string RsaEncryptWithPublic(string clearText)
        {
            var bytesToEncrypt = Encoding.UTF8.GetBytes(clearText);

            var encryptEngine = new Pkcs1Encoding(new RsaEngine());

            using (var txtreader = new StringReader(RsaPublicKey))
            {
                // PemReader returns a general object, and the cast throws if the PEM holds
                // anything other than an asymmetric key.
                var keyParameter = (AsymmetricKeyParameter)new PemReader(txtreader).ReadObject();
                encryptEngine.Init(true, keyParameter);
            }

            var encrypted = Convert.ToBase64String(encryptEngine.ProcessBlock(bytesToEncrypt, 0, bytesToEncrypt.Length));
            return encrypted;
        }

        /// <summary>
        /// Initialising for decryption with the public key reverses a block produced with the
        /// matching private key, then strips the PKCS#1 padding and reads the remainder as UTF-8.
        /// </summary>
        public static string RsaDecryptWithPublic(string base64Input)
        {
            var bytesToDecrypt = Convert.FromBase64String(base64Input);

            var decryptEngine = new Pkcs1Encoding(new RsaEngine());

            using (var txtreader = new StringReader(RsaPublicKey))
            {
                var keyParameter = (AsymmetricKeyParameter)new PemReader(txtreader).ReadObject();

                decryptEngine.Init(false, keyParameter);
            }

            // The input must be exactly one Base64-encoded RSA block; longer input is not split
            // into several blocks.
            var decrypted = Encoding.UTF8.GetString(decryptEngine.ProcessBlock(bytesToDecrypt, 0, bytesToDecrypt.Length));
            return decrypted;
        }

        
        /// <summary>
        /// A public key in PEM form, read by both RSA methods above.
        /// </summary>
        public static string RsaPublicKey = "-----BEGIN PUBLIC KEY-----\r\nMIGeMA0GCSqGSIb3DQEBAQUAA4GMADCBiAKBgGb3Ppo5GD1wHWZRmr/qlanhBfEd\r\nUf947+zqJreRlwY9ed5/FDKjewTT/wsdv7kSMH2UvvbaCI5mAIy0UB/Y3cBi72T0\r\n2ZH0eXpbaWMeDHabCGaD99lC7T2G+ebo9v2QYaAYY2gfuOvbA2P+vaaXGQktlHgS\r\nlfQWZd5TVGIFchv9AgMBAAE=\r\n-----END PUBLIC KEY-----";
    }
} 
