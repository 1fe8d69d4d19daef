/*
 * xUnit tests that round-trip strings and byte arrays through FTCrypto in each CryptoMode. They
 * check that ZLib mode reads and writes the same format as .NET's ZLibStream, and that
 * ZLibCompressionObject's conversion types 1 to 3 shape the sent data differently. The Xceed path
 * runs through the stub's process-wide Licensed flag, which each test in the second class sets
 * itself before building an FTCrypto. That path covers the locked case, data under a second
 * password, ConvertToFormat chains and UnCompressDataXceedZip.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using FT.Crypto;
using Xunit;

namespace FT.Crypto.Tests
{
    public class FTCryptoTests
    {
        /// <summary>
        /// Holds a zero byte and a value above 127, so the byte round trips cover more than
        /// printable ASCII.
        /// </summary>
        internal static readonly byte[] Bytes = { 1, 2, 3, 250, 0, 7 };

        [Fact]
        public void FtModePassesTextAndBytesThrough()
        {
            FTCrypto crypto = new FTCrypto(FTCrypto.CryptoMode.FT);
            Assert.Equal("plain text", crypto.UnCompress(crypto.Compress("plain text")));
            // With true as the second argument, UnCompress is compared against a byte array rather
            // than a string.
            Assert.Equal(Bytes, crypto.UnCompress(crypto.Compress(Bytes), true));
            // In FT mode a null string compresses to null, but uncompressing null gives an empty
            // string, not null.
            Assert.Null(crypto.Compress((string)null));
            Assert.Equal("", crypto.UnCompress(null));
        }

        [Fact]
        public void ZLibModeRoundTripsAndShrinksRepetitiveInput()
        {
            FTCrypto crypto = new FTCrypto(FTCrypto.CryptoMode.ZLib);
            Assert.Equal("some text", crypto.UnCompress(crypto.Compress("some text")));
            Assert.Equal(Bytes, crypto.UnCompress(crypto.Compress(Bytes), true));

            // Compresses far enough that UnCompressData needs more than one output buffer.
            string repetitive = new string('a', 50000) + new string('b', 50000);
            byte[] packed = crypto.Compress(repetitive);
            // The 100000 characters must pack to fewer than 1000 bytes, better than 100 to 1.
            Assert.True(packed.Length < repetitive.Length / 100);
            Assert.Equal(repetitive, crypto.UnCompress(packed));
        }

        [Fact]
        public void ZLibModeWritesAndReadsStandardZlib()
        {
            byte[] text = Encoding.ASCII.GetBytes("standard zlib data, standard zlib data");
            FTCrypto crypto = new FTCrypto(FTCrypto.CryptoMode.ZLib);

            MemoryStream read = new MemoryStream();
            // ZLibStream reads the RFC 1950 format, with its header and Adler-32 trailer, so this
            // checks that ZLib mode's output is standard zlib.
            using (ZLibStream zip = new ZLibStream(new MemoryStream(crypto.Compress(text)), CompressionMode.Decompress))
                zip.CopyTo(read);
            Assert.Equal(text, read.ToArray());

            MemoryStream written = new MemoryStream();
            using (ZLibStream zip = new ZLibStream(written, CompressionLevel.Optimal))
                zip.Write(text, 0, text.Length);
            // The reverse direction: FTCrypto must read what ZLibStream wrote at its Optimal
            // level.
            Assert.Equal(text, crypto.UnCompress(written.ToArray(), true));
        }

        [Fact]
        public void DataToSendAndClientDataFollowTheConversionType()
        {
            byte[] data = Encoding.ASCII.GetBytes("client data client data client data");
            byte[] key = { 9, 8, 7 };

            // Conversion type 1 must give exactly CompressData's output, and GetClientData with
            // the same key and type must restore the input.
            byte[] compressed = ZLibCompressionObject.GetDataToSend(data, key, 1);
            Assert.Equal(ZLibCompressionObject.CompressData(data), compressed);
            Assert.Equal(data, ZLibCompressionObject.GetClientData(compressed, key, 1));

            byte[] padded = ZLibCompressionObject.GetDataToSend(data, key, 2);
            // The input is 35 bytes, so type 2 pads it with zero bytes up to 40, the next multiple
            // of 8, and leaves the data itself unchanged.
            Assert.Equal(40, padded.Length);
            Assert.Equal(data, padded[..data.Length]);
            Assert.All(padded[data.Length..], b => Assert.Equal(0, b));

            byte[] both = ZLibCompressionObject.GetDataToSend(data, key, 3);
            // The type 3 output is a multiple of 8 long while the type 1 output is not, so type 3
            // does more than compress, yet GetClientData still restores the input.
            Assert.Equal(0, both.Length % 8);
            Assert.NotEqual(0, compressed.Length % 8);
            Assert.Equal(data, ZLibCompressionObject.GetClientData(both, key, 3));
        }
    }

    // ClsXceedZipStatic and the Licensed switch are process-wide, so every XceedZip test stays in this one class.
    public class XceedZipTests
    {
        [Fact]
        public void LockedStandInGivesNull()
        {
            // Licensed is static and xUnit fixes no order for these tests, so this test resets it
            // to false rather than relying on its starting value.
            XceedZipLib.XceedCompressionClass.Licensed = false;
            // With the stub locked, its Compress leaves dest null, and FTCrypto hands that null
            // back as its result.
            Assert.Null(new FTCrypto(FTCrypto.CryptoMode.XceedZip).Compress("locked"));
        }

        [Fact]
        public void XceedZipModeRoundTripsTextAndBytes()
        {
            XceedZipLib.XceedCompressionClass.Licensed = true;
            FTCrypto crypto = new FTCrypto(FTCrypto.CryptoMode.XceedZip);
            byte[] packed = crypto.Compress("xceed text");
            // The output must differ from the raw ASCII bytes; the stub always adds at least its
            // leading format byte.
            Assert.NotEqual(Encoding.ASCII.GetBytes("xceed text"), packed);
            Assert.Equal("xceed text", crypto.UnCompress(packed));
            Assert.Equal(FTCryptoTests.Bytes, crypto.UnCompress(crypto.Compress(FTCryptoTests.Bytes), true));
        }

        [Fact]
        public void DataUnderTheSecondPasswordStillUncompresses()
        {
            XceedZipLib.XceedCompressionClass.Licensed = true;
            object source = Encoding.ASCII.GetBytes("second password");
            object dest;
            // Encrypts under this password directly with the stub, then checks that a default
            // XceedZip FTCrypto can still open the data.
            new XceedZipLib.XceedCompressionClass { EncryptionPassword = "ENCRYPTION-PASSWORD-2" }.Compress(ref source, out dest, true);
            Assert.Equal("second password", new FTCrypto(FTCrypto.CryptoMode.XceedZip).UnCompress((byte[])dest));
        }

        [Fact]
        public void ConvertToFormatGoesRoundAllFormats()
        {
            XceedZipLib.XceedCompressionClass.Licensed = true;
            byte[] data = Encoding.ASCII.GetBytes("stored data stored data");
            // Converting stored bytes from FT to ZLib must give data that ZLib mode reads back to
            // the original.
            byte[] zlib = FTCrypto.ConvertToFormat(data, FTCrypto.CryptoMode.FT, FTCrypto.CryptoMode.ZLib);
            Assert.Equal(data, new FTCrypto(FTCrypto.CryptoMode.ZLib).UnCompress(zlib, true));
            byte[] xceed = FTCrypto.ConvertToFormat(zlib, FTCrypto.CryptoMode.ZLib, FTCrypto.CryptoMode.XceedZip);
            // Chains ZLib into XceedZip and then back to FT, which must restore the original
            // bytes.
            Assert.Equal(data, FTCrypto.ConvertToFormat(xceed, FTCrypto.CryptoMode.XceedZip, FTCrypto.CryptoMode.FT));
            // When the source and target modes match, the same array instance comes back, not a
            // copy.
            Assert.Same(zlib, FTCrypto.ConvertToFormat(zlib, FTCrypto.CryptoMode.ZLib, FTCrypto.CryptoMode.ZLib));
        }

        [Fact]
        public void UnCompressDataXceedZipReadsConvertedData()
        {
            XceedZipLib.XceedCompressionClass.Licensed = true;
            byte[] data = Encoding.ASCII.GetBytes("converted data");
            byte[] xceed = FTCrypto.ConvertToFormat(data, FTCrypto.CryptoMode.FT, FTCrypto.CryptoMode.XceedZip);
            Assert.Equal("converted data", FTCrypto.UnCompressDataXceedZip(xceed));
            // Without a second argument the result is a string; with true it is the original byte
            // array.
            Assert.Equal(data, FTCrypto.UnCompressDataXceedZip(xceed, true));

            // Every call tries the first password again, not only the first call in the process.
            object source = data;
            object dest;
            new XceedZipLib.XceedCompressionClass { EncryptionPassword = "ENCRYPTION-PASSWORD-1" }.Compress(ref source, out dest, true);
            Assert.Equal(data, FTCrypto.UnCompressDataXceedZip((byte[])dest, true));
            // The second identical call shows the first password is tried again rather than
            // skipped after one use.
            Assert.Equal(data, FTCrypto.UnCompressDataXceedZip((byte[])dest, true));
        }
    }
}
