/*
 * Stores small string values as AES-encrypted files in a per-application folder under local
 * application data. A write derives a key from the configured session password, puts a fresh IV in
 * front of the ciphertext and writes the bytes. A read loads the file, splits off the IV and
 * decrypts. If the configured session file is missing, the constructor seeds it with the encrypted
 * text "True". Any failure during a read turns into an empty string.
 */
using ApplicationInsights.Core.Interfaces;
using Configurations;
using AlriTra.Core.Contracts.Services;
using System.Security.Cryptography;

namespace AlriTra.Core.Services
{
    public class UserSessionFileService : IUserSessionFileService
    {
        /// <summary>
        /// The salt is fixed, so the same password always derives the same key for every file; the
        /// IV is drawn afresh for each write.
        /// </summary>
        private static readonly byte[] Salt = System.Text.Encoding.ASCII.GetBytes("SESSION_SALT_PLACEHOLDER");
        
        public UserSessionFileService()
        {
            // This runs on every construction, so creating the service can touch the file system
            // and run the key derivation.
            EnsureFileExists(ConfigurationManager.SessionSettings.FileName);
        }

        public void WriteFile(string value, string fileName)
        {
            var filepath = GetLocalStateFilePath(fileName);

            var encrypted = EncryptData(value, ConfigurationManager.SessionSettings.Password);

            WriteEncryptedDataToFile(encrypted, filepath);
        }

        public string ReadFile(string fileName)
        {
            try
            {
                if (FileExists(ConfigurationManager.SessionSettings.FileName))
                {
                    // A missing or unreadable file makes ReadEncryptedDataFromFile return null,
                    // which DecryptData cannot use. That exception, like any other raised while
                    // decrypting, lands in the catch and yields an empty string.
                    return DecryptData(ReadEncryptedDataFromFile(GetLocalStateFilePath(fileName)), ConfigurationManager.SessionSettings.Password);
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        public bool FileExists(string fileName)
        {
            return File.Exists(GetLocalStateFilePath(fileName));
        }

        private static string GetLocalStateFilePath(string fileName)
        {
            try
            {
                // The path is LocalApplicationData\BaseDirectory\PackageName\TargetFolder, taken
                // from the session settings.
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), GetFolderPath());

                // CreateDirectory does nothing if the folder already exists, so every lookup,
                // FileExists included, makes sure the folder is there.
                Directory.CreateDirectory(folder);
                return Path.Combine(folder, $"{fileName}");
            }
            catch (Exception ex) 
            {
                // On failure the path is empty. File.Exists then reports false, and writing to it
                // throws.
                return string.Empty;
            }
        }

        //encrypt 
        private static byte[] EncryptData(string input, string password)
        {
            // Each call re-runs the 50000-iteration derivation, so every encryption and decryption
            // pays that cost.
            using var aes = CreateAes(password);
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
            using var ms = new MemoryStream();
            // A random IV per write, stored ahead of the ciphertext, keeps two files from sharing
            // a key stream.
            aes.GenerateIV();
            // A 128-bit block gives a 16-byte IV, so the file holds 16 bytes of IV followed by the
            // ciphertext.
            ms.Write(aes.IV, 0, aes.IV.Length);

            using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
            {
                cs.Write(inputBytes, 0, inputBytes.Length);
                // FlushFinalBlock writes the padded last block before ToArray reads the stream
                // out.
                cs.FlushFinalBlock();
            }

            return ms.ToArray();
        }

        //decrypt
        private static string DecryptData(byte[] input, string password)
        {
            using var aes = CreateAes(password);
            // Takes the first 16 bytes as the IV, since aes.IV.Length is already 16 from the block
            // size. Input shorter than 16 bytes throws here.
            aes.IV = input[..aes.IV.Length];
            // The memory stream covers only the bytes after the IV, which are the ciphertext.
            using var ms = new MemoryStream(input, aes.IV.Length, input.Length - aes.IV.Length);
            using var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read);
            using var sr = new StreamReader(cs, System.Text.Encoding.UTF8); // read the stream
            return sr.ReadToEnd();
        }

        //write to file
        private static void WriteEncryptedDataToFile(byte[] encryptedData, string outputFile)
        {
            // FileMode.Create truncates an existing file, so an older, longer value leaves no
            // trailing bytes.
            using var fs = new FileStream(outputFile, FileMode.Create, FileAccess.Write, FileShare.None);
            fs.Write(encryptedData, 0, encryptedData.Length);
        }

        //read from file
        private static byte[] ReadEncryptedDataFromFile(string inputFile)
        {
            try
            {
                return File.ReadAllBytes(inputFile);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        //AES settings & key derivation.

        private static Aes CreateAes(string password)
        {
            // The key is the first 32 bytes of a PBKDF2 stream with 50000 iterations; the IV is set
            // per file by EncryptData and DecryptData.
            var rfc = new Rfc2898DeriveBytes(password, Salt, 50000);
            Aes aes = Aes.Create();
            aes.KeySize = 256;
            aes.BlockSize = 128;
            // 256 / 8 gives 32 key bytes from the PBKDF2 stream. KeySize is set first, so the
            // length drawn matches the key size.
            aes.Key = rfc.GetBytes(aes.KeySize / 8);
            aes.Padding = PaddingMode.PKCS7;
            // CFB mode with PKCS7 padding. Encryption and decryption share this method, so
            // changing it changes how existing files must be read.
            aes.Mode = CipherMode.CFB;
            return aes;
        }

        private static string GetFolderPath()
        {
            // The parts are joined with literal backslashes, then combined with the local
            // application data folder.
            return $@"{ConfigurationManager.SessionSettings.BaseDirectory}\{ConfigurationManager.SessionSettings.PackageName}\{ConfigurationManager.SessionSettings.TargetFolder}";
        }

        private void EnsureFileExists(string fileName)
        {
            if (!FileExists(fileName))
            {
                // The bool true renders as "True", which a first read of the session file returns.
                WriteFile(true.ToString(), fileName);
            }
        }
    }
}
