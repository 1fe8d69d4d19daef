// Stand-in for Xceed's compression component (COM library XceedZipLib), which no registry here serves.
// It packs with ZLibStream and, under an EncryptionPassword, encrypts with AES. Its licence check stays
// in force: License verifies no key, and only a test's own call sets Licensed.
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace XceedZipLib
{
    public class XceedCompressionClass
    {
        public static bool Licensed;

        public string EncryptionPassword { get; set; }

        public void License(string key)
        {
        }

        // Output: a first byte, 0 plain or 1 encrypted; then, when encrypted, the salt and the IV; then the data.
        public void Compress(ref object source, out object dest, bool endOfData)
        {
            dest = null;
            if (!Licensed || !(source is byte[] data))
                return;
            MemoryStream packed = new MemoryStream();
            using (ZLibStream zip = new ZLibStream(packed, CompressionLevel.Optimal))
                zip.Write(data, 0, data.Length);
            MemoryStream output = new MemoryStream();
            if (string.IsNullOrEmpty(EncryptionPassword))
            {
                output.WriteByte(0);
                output.Write(packed.ToArray());
            }
            else
            {
                byte[] salt = RandomNumberGenerator.GetBytes(16);
                using Aes aes = CreateAes(salt);
                output.WriteByte(1);
                output.Write(salt);
                output.Write(aes.IV);
                output.Write(aes.EncryptCbc(packed.ToArray(), aes.IV));
            }
            dest = output.ToArray();
        }

        // Gives null for data not in this form or that the password does not open.
        public void Uncompress(ref object source, out object dest, bool endOfData)
        {
            dest = null;
            if (!Licensed || !(source is byte[] data) || data.Length == 0)
                return;
            try
            {
                byte[] packed;
                if (data[0] == 0)
                    packed = data[1..];
                else if (data[0] == 1 && !string.IsNullOrEmpty(EncryptionPassword))
                {
                    using Aes aes = CreateAes(data[1..17]);
                    packed = aes.DecryptCbc(data[33..], data[17..33]);
                }
                else
                    return;
                MemoryStream output = new MemoryStream();
                using (ZLibStream zip = new ZLibStream(new MemoryStream(packed), CompressionMode.Decompress))
                    zip.CopyTo(output);
                dest = output.ToArray();
            }
            catch (Exception)
            {
            }
        }

        private Aes CreateAes(byte[] salt)
        {
            Aes aes = Aes.Create();
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(EncryptionPassword, salt, 10000, HashAlgorithmName.SHA256, 32);
            return aes;
        }
    }
}
