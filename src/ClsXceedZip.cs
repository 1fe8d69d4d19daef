/*
 * Wraps one licensed Xceed compression component per object and gives byte-array compress and
 * uncompress calls on it, each run under a lock on that component. Both calls retry when the
 * component returns no output. Uncompression tries the stored password, then the second password,
 * then relicenses with the second and third keys. Compression repeats once and then relicenses the
 * same way. The password field is shared state: after any UnCompressData call it holds the second
 * password, so later calls on the same object start from it.
 */
using System;

namespace FT.Crypto
{    
    class ClsXceedZip
    {
        /// <summary>
        /// Created and licensed with the first key in the constructor, and also used as the lock
        /// object, so calls on one instance run one at a time while separate instances do not block
        /// each other.
        /// </summary>
        XceedZipLib.XceedCompressionClass XCeedCompDB;
        string sEncryptionPassword = "ENCRYPTION-PASSWORD-1";

        internal ClsXceedZip()
        {
            try
            {
                XCeedCompDB = new XceedZipLib.XceedCompressionClass();
                XCeedCompDB.License("XCEED-LICENSE-KEY-1");
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        //This method UnCompresses a given bytes array and Returns uncompressed Object
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        internal byte[] UnCompressData(byte[] data)
        {
            try
            {
                Object vSource = data;
                Object vDest;

                // License and password are properties of the shared component, so setting them and
                // calling Uncompress are kept together under one lock.
                lock (XCeedCompDB)
                {
                    XCeedCompDB.License("XCEED-LICENSE-KEY-1");
                    XCeedCompDB.EncryptionPassword = sEncryptionPassword;
                    XCeedCompDB.Uncompress(ref vSource, out vDest, true);
                    // A null result is the only failure signal checked; each later attempt runs
                    // only while vDest is still null.
                    if (vDest == null)
                    {
                        sEncryptionPassword = "ENCRYPTION-PASSWORD-2";
                        XCeedCompDB.EncryptionPassword = sEncryptionPassword;
                        XCeedCompDB.Uncompress(ref vSource, out vDest, true);
                    }

                    // Set whether or not an attempt succeeded, so even a success with the first
                    // password leaves the second one stored for the next call on this object.
                    sEncryptionPassword = "ENCRYPTION-PASSWORD-2";
                    if (vDest == null)
                    {
                        XCeedCompDB.License("XCEED-LICENSE-KEY-2");
                        XCeedCompDB.EncryptionPassword = sEncryptionPassword;
                        XCeedCompDB.Uncompress(ref vSource, out vDest, true);
                    }

                    if (vDest == null)
                    {
                        XCeedCompDB.License("XCEED-LICENSE-KEY-3");
                        XCeedCompDB.EncryptionPassword = sEncryptionPassword;
                        XCeedCompDB.Uncompress(ref vSource, out vDest, true);
                    }
                }
                // If all four attempts produce nothing, the cast of null hands null back to the
                // caller.
                return (byte[])vDest;

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// This method Compresses the byte array and returns the Compressed bytes.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        internal byte[] CompressData(byte[] data)
        {
            try
            {
                Object vSource = data;
                Object vDest;

                lock (XCeedCompDB)
                {

                    XCeedCompDB.License("XCEED-LICENSE-KEY-1");
                    // No EncryptionPassword is set here, so the component uses whatever an earlier
                    // UnCompressData on this object left, or its initial value on a fresh object.
                    XCeedCompDB.Compress(ref vSource, out vDest, true);
                    if (vDest == null)
                    {
                        XCeedCompDB.Compress(ref vSource, out vDest, true);
                    }

                    if (vDest == null)
                    {
                        XCeedCompDB.License("XCEED-LICENSE-KEY-2");
                        XCeedCompDB.Compress(ref vSource, out vDest, true);
                    }

                    if (vDest == null)
                    {
                        XCeedCompDB.License("XCEED-LICENSE-KEY-3");
                        XCeedCompDB.Compress(ref vSource, out vDest, true);
                    }


                }

                return (byte[])vDest;
            }
            catch
            {
                throw;
            }
        }
    }
}
