/*
 * Parses the first argument as a CryptoMode name, compresses the optional second argument, prints
 * the result as hyphenated hex or "null", then prints it uncompressed again.
 */
using System;
using FT.Crypto;

namespace Example
{
    class Program
    {
        // dotnet run --project example -- <FT|ZLib|XceedZip> [text]
        static void Main(string[] args)
        {
            FTCrypto crypto = new FTCrypto((FTCrypto.CryptoMode)Enum.Parse(typeof(FTCrypto.CryptoMode), args[0]));
            byte[] data = crypto.Compress(args.Length > 1 ? args[1] : null);
            Console.WriteLine(data == null ? "null" : BitConverter.ToString(data));
            Console.WriteLine(crypto.UnCompress(data));
        }
    }
}
