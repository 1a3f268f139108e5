/*
 * Encrypts text with AES under a key derived from a password, and reverses it. Each encryption
 * draws a fresh random 16-byte salt and IV. It derives the key with PBKDF2 (SHA-256, 100,000
 * iterations) and returns Base64 of the salt, then the IV, then the ciphertext. Decryption reads
 * those two prefixes back in the same order and lengths to rebuild the key. The generic overloads
 * add a System.Text.Json step around the string methods.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace AlriTra.Core.Helpers;

public static class AesJsonEncryptor
{
    public static async Task<string> EncryptJsonAsync(string json, string password)
    {
        var salt = new byte[16];
        RandomNumberGenerator.Fill(salt);
        using var aes = Aes.Create();

        // Explicitly pick the HashAlgorithm (SHA256) for key derivation
        using var keyDerivation = new Rfc2898DeriveBytes(password, salt, 100_000, HashAlgorithmName.SHA256);
        // Key length is the Aes instance's KeySize in bytes; decryption uses the same expression,
        // so both sides must agree on it.
        var key = keyDerivation.GetBytes(aes.KeySize / 8);
        aes.GenerateIV();
        var iv = aes.IV;

        using var encryptor = aes.CreateEncryptor(key, iv);
        using var ms = new MemoryStream();

        // Write salt and iv first
        ms.Write(salt, 0, salt.Length);
        ms.Write(iv, 0, iv.Length);

        // The crypto stream closes before ToArray so its final padded block is written; ToArray
        // still works on the MemoryStream after the crypto stream has closed it.
        await using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
        await using (var sw = new StreamWriter(cs))
        {
            await sw.WriteAsync(json);
        }

        return Convert.ToBase64String(ms.ToArray());
    }

    public static async Task<string> DecryptJsonAsync(string encryptedJson, string password)
    {
        try
        {
            byte[] allBytes = Convert.FromBase64String(encryptedJson);
            using var aes = Aes.Create();

            var salt = new byte[16];
            // Input shorter than the salt and IV makes these copies throw; that, like invalid
            // Base64, is wrapped below as a CryptographicException.
            Array.Copy(allBytes, 0, salt, 0, salt.Length);

            var iv = new byte[aes.BlockSize / 8];
            Array.Copy(allBytes, salt.Length, iv, 0, iv.Length);

            // Same explicit HashAlgorithmName choice
            using var keyDerivation = new Rfc2898DeriveBytes(password, salt, 100_000, HashAlgorithmName.SHA256);
            var key = keyDerivation.GetBytes(aes.KeySize / 8);

            using var decryptor = aes.CreateDecryptor(key, iv);
            // Ciphertext starts right after the salt and IV, e.g. at byte 32 with AES's 16-byte
            // block.
            using var ms = new MemoryStream(allBytes, salt.Length + iv.Length, allBytes.Length - salt.Length - iv.Length);
            using var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
            using var sr = new StreamReader(cs);

            return await sr.ReadToEndAsync();
        }
        catch (CryptographicException)
        {
            // Cryptographic errors, such as bad padding, are rethrown unchanged.
            throw;
        }
        catch (Exception ex)
        {
            throw new CryptographicException("Decryption failed. The password may be incorrect or the data may be corrupted.", ex);
        }
    }

    public static async Task<string> EncryptJsonAsync<T>(T obj, string password)
    {
        string json = JsonSerializer.Serialize(obj);
        return await EncryptJsonAsync(json, password);
    }

    public static async Task<T?> DecryptJsonAsync<T>(string encryptedJson, string password)
    {
        string json = await DecryptJsonAsync(encryptedJson, password);
        return JsonSerializer.Deserialize<T>(json);
    }
}
