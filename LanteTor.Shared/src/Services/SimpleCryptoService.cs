using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace LanteTor.Shared.Services
{
    /// <summary>
    /// Encrypts short texts with a key and IV both derived from the password, so the same text and
    /// password always give the same output.
    /// </summary>
    public static class SimpleCryptoService
    {
        /// <summary>
        /// Encrypts specified plain text using Rijndael symmetric key algorithm
        /// and returns a base64-encoded result.
        /// </summary>
        /// <param name="textToEncrypt">
        /// Plain text to be encrypted.</param>
        /// <param name="encryptionPassword">
        /// Pass Phrase to derive the encryption key from.</param>
        internal static string Encrypt(string textToEncrypt, string encryptionPassword)
        {
            //Simple symmetric cipher - not that we are concerned with security as this is a consumer application with open source key-code
            //(for easy revocation, not that we would)
            var algorithm = GetAlgorithm(encryptionPassword);

            //Null or Empty, return empty string
            if (textToEncrypt == null || textToEncrypt == "") return "";

            //Encrypt into memory and return as b64
            byte[] cipher;
            // The password is derived before the empty check, so a null password throws even for
            // empty text.
            using (var encryptor = algorithm.CreateEncryptor(algorithm.Key, algorithm.IV)) cipher = InMemoryCrypt(Encoding.UTF8.GetBytes(textToEncrypt), encryptor);
            return Convert.ToBase64String(cipher);
        }


        /// <summary>
        /// Decrypts specified ciphertext using Rijndael symmetric key algorithm.
        /// </summary>
        /// <param name="encryptedText">
        /// B64 String previously returned from Encrypt.</param>
        /// <param name="encryptionPassword">
        /// Pass Phrase to derive the encryption key from.</param>
        internal static string Decrypt(string encryptedText, string encryptionPassword)
        {
            //Simple symmetric cipher - not that we are concerned with security as this is a consumer application with open source key-code
            //(for easy revocation, not that we would)
            var algorithm = GetAlgorithm(encryptionPassword);
          
            //Null or Empty, return empty string
            if (encryptedText == null || encryptedText == "") return "";

            //Decrypt the b64 text in memory
            byte[] cipher;
            // Throws if the text is not valid Base64, or if the padding check fails, as with a
            // wrong password.
            using (var decryptor = algorithm.CreateDecryptor(algorithm.Key, algorithm.IV)) 
                cipher = InMemoryCrypt(Convert.FromBase64String(encryptedText), decryptor);
            return Encoding.UTF8.GetString(cipher);
        }

        private static byte[] InMemoryCrypt(byte[] data, ICryptoTransform transform)
        {
            // The crypto stream must be disposed before ToArray, since disposing writes the final
            // padded block.
            MemoryStream memory = new MemoryStream();
            using (Stream stream = new CryptoStream(memory, transform, CryptoStreamMode.Write))
                stream.Write(data, 0, data.Length);
            return memory.ToArray();
        }

        //Placeholder salt, replace with the real value
        static readonly byte[] salt = new byte[]
       {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
       };

        /// <summary>
        /// Key bytes are taken first and IV bytes next from one derivation stream; swapping the
        /// order changes both and breaks existing ciphertext.
        /// </summary>
        private static RijndaelManaged GetAlgorithm(string encryptionPassword)
        {
            //Get factory for additional key derivation
            var factory = new Rfc2898DeriveBytes(encryptionPassword, salt);

            var result = new RijndaelManaged();
            // Sizes come from the algorithm defaults, in bits; for example 256/8 = 32 key bytes
            // and 128/8 = 16 IV bytes.
            int keyLength = result.KeySize / 8;
            int ivLength = result.BlockSize / 8;

            //Generate the key and IV
            result.Key = factory.GetBytes(keyLength);
            result.IV = factory.GetBytes(ivLength);
            return result;
        }
    }
}
