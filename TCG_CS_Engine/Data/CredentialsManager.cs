/*
 * Saves the login username and password to one file encrypted with AES-CBC, loads them back into
 * two input fields, and deletes the file. The file holds a random 16-byte IV followed by the
 * ciphertext of username, newline, password. The key is derived from the machine and user names,
 * so the same file read under another machine or user gets a different key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace com.torbelio.Traveller
{
    /// <summary>
    /// Remembers the login form's username and password in an encrypted file under
    /// Application.persistentDataPath (key bound to this machine and OS user).
    /// </summary>
    public class CredentialsManager
    {
        private static string FilePath => Path.Combine(Application.persistentDataPath, "credentials.dat");

        /// <summary>
        /// SHA-256 gives 32 bytes, an AES-256 key; the same machine and user always give the same
        /// key.
        /// </summary>
        private static byte[] Key()
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes("DCS|" + Environment.MachineName + "|" + Environment.UserName));
        }

        /// <summary>Fills the two fields from the stored credentials, if any; a damaged file throws CryptographicException.</summary>
        public void UseStoredCredentials(InputField login, InputField password)
        {
            if (!File.Exists(FilePath)) return;
            var data = File.ReadAllBytes(FilePath);
            // Under 17 bytes there is an IV and no ciphertext at all.
            if (data.Length < 17) throw new CryptographicException("Stored credentials are damaged.");
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                var iv = new byte[16];
                Array.Copy(data, iv, 16);
                // DecryptCbc uses PKCS7 padding by default, so a wrong key or altered bytes
                // usually fail here with CryptographicException.
                var plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), iv);
                var parts = Encoding.UTF8.GetString(plain).Split('\n');
                // Exactly one newline is expected; the username is stored with its newlines
                // removed, so a password holding a newline also ends up here.
                if (parts.Length != 2) throw new CryptographicException("Stored credentials are damaged.");
                // A null field is skipped and the other is still filled.
                if (login != null) login.text = parts[0];
                if (password != null) password.text = parts[1];
            }
        }

        public void StoreCurrentCredentials(ClientSettings settings)
        {
            // Nothing is written, and any earlier file stays.
            if (settings == null) return;
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                // A new IV for each save; it goes in front of the ciphertext so loading can read
                // it back.
                aes.GenerateIV();
                // For username "ann" and password "pw", the plaintext "ann\npw" is 6 bytes, padded
                // to 16, so the file is 32 bytes.
                var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes((settings.WordPressUsername ?? "").Replace("\n", "") + "\n" + (settings.WordPressPassword ?? "")), aes.IV);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                var all = new byte[16 + cipher.Length];
                aes.IV.CopyTo(all, 0);
                cipher.CopyTo(all, 16);
                // Replaces any earlier file.
                File.WriteAllBytes(FilePath, all);
            }
        }

        public void DeleteStoredCredentials()
        {
            // Does nothing when there is no file.
            if (File.Exists(FilePath)) File.Delete(FilePath);
        }
    }
}
