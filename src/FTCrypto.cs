/*
 * Gives callers one object that turns strings or bytes into a stored form and back. The method is
 * chosen by the mode fixed at construction: FT keeps plain UTF-8 bytes, XceedZip goes through the
 * Xceed wrappers and ZLib goes through ZLibCompressionObject. Compression with XceedZip uses the
 * shared static wrapper. Instance uncompression builds a fresh ClsXceedZip per call, so it starts
 * from the first password on a new component. The static helpers convert stored data between modes
 * by decoding with one mode and re-encoding with another, or decode XceedZip data through the
 * static wrapper.
 */
using System;
using System.Text;

namespace FT.Crypto
{
	/// <summary>
	/// Summary description for FTCrypto.
	/// </summary>
	public class FTCrypto
	{
		public enum CryptoMode{FT, XceedZip, ZLib};
		/// <summary>
		/// Set only in the constructor, so one object always uses the same mode.
		/// </summary>
		private CryptoMode imode;
		public FTCrypto(CryptoMode mode)
		{
			imode =mode;
		}
 
		public byte[] Compress(string str)
		{
			byte[] dbdata = null;
			try
			{
				// Null input skips the switch and returns null.
				if(str != null)
				{
					switch (imode) 
					{
						case CryptoMode.FT:dbdata = Encoding.UTF8.GetBytes(str);
							break;
						case CryptoMode.XceedZip:dbdata = ClsXceedZipStatic.CompressData(Encoding.UTF8.GetBytes(str));
							break;
						case CryptoMode.ZLib:dbdata = ZLibCompressionObject.CompressData(Encoding.UTF8.GetBytes(str));
							break;
					}
				}
                
			}
			catch
			{
				throw;
			}
			return dbdata;
		}

		public byte[] Compress(byte[] data)
		{
			try
			{
				// For null input or FT mode the same array reference is returned unchanged.
				if(data != null)
				{
					switch (imode) 
					{
						case CryptoMode.FT:
							break;
						case CryptoMode.XceedZip:data = ClsXceedZipStatic.CompressData(data);
							break;
						case CryptoMode.ZLib:data = ZLibCompressionObject.CompressData(data);
							break;
					}
				}
			}
			catch
			{
				throw;
			}
			return data;
		}

		public string UnCompress(byte[] data)
		{
			// Null input returns this empty string rather than null.
			string str =string.Empty;
			try
			{
				if(data != null)
				{
					switch (imode) 
					{
						case CryptoMode.FT:str = Encoding.UTF8.GetString(data);
							break;
						case CryptoMode.XceedZip:
							// A new wrapper per call means a new component licensed with the first
							// key, with its password field starting at the first value each time.
							ClsXceedZip cls = new ClsXceedZip();
							byte[] dbtempdata = cls.UnCompressData(data);
							// If every Xceed attempt fails the wrapper returns null, and
							// Encoding.UTF8.GetString then throws ArgumentNullException.
							str = Encoding.UTF8.GetString(dbtempdata);
							break;
						case CryptoMode.ZLib:
							byte[] dbdata = ZLibCompressionObject.UnCompressData(data);
							str=System.Text.Encoding.UTF8.GetString(dbdata);
							break;
							
					}
				}
			}
			catch(Exception )
			{
				throw;
			}
			return str;
		}

        /// <summary>
        /// Byte-returning form of UnCompress; for FT mode, and for null input, it hands back the
        /// array passed in.
        /// </summary>
        public byte[] UnCompress(byte[] data,bool bReturnInBytes)
        {
            try
            {
                if (data != null)
                {
                    switch (imode)
                    {
                        case CryptoMode.XceedZip:
                            ClsXceedZip cls = new ClsXceedZip();
                            data = cls.UnCompressData(data);
                            break;
                        case CryptoMode.ZLib:
                            data = ZLibCompressionObject.UnCompressData(data);
                            break;

                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return data;
        }

       
        /// <summary>
        /// This method is to support code change to support old format.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="Currentformat"></param>
        /// <param name="Newformat"></param>
        /// <returns></returns>
        public static byte[] ConvertToFormat(byte[] data,CryptoMode Currentformat,CryptoMode Newformat)
        {
            byte[] dbRetData=null;
            try
            {
                if (data != null)
                {
                    // Matching formats return the input reference as it is, with no decode or
                    // re-encode.
                    if (Currentformat == Newformat)
                    {
                        dbRetData=data;
                        
                    }
                    else
                    {
                        byte[] dbDataTemp = null;

                        // First step brings the data back to raw bytes; FT data is already raw,
                        // and the default branch covers enum values outside the three names.
                        switch (Currentformat)
                        {
                            case CryptoMode.FT: dbDataTemp = data;
                                break;
                            case CryptoMode.XceedZip:
                                ClsXceedZip cls = new ClsXceedZip();
                                dbDataTemp = cls.UnCompressData(data);
                                
                                break;
                            case CryptoMode.ZLib:
                                dbDataTemp = ZLibCompressionObject.UnCompressData(data);
                                
                                break;
                            default:dbDataTemp=data;
                                break;
                        }

                        // Second step encodes the raw bytes in the target mode; for example,
                        // XceedZip to ZLib uncompresses with a new ClsXceedZip and then deflates
                        // the result with ZLibCompressionObject.
                        switch (Newformat)
                        {
                            case CryptoMode.FT: dbRetData= dbDataTemp;
                                break;
                            case CryptoMode.XceedZip:
                                ClsXceedZip cls = new ClsXceedZip();
                                // Compresses on a newly created component, not the shared static
                                // one that Compress uses.
                                dbRetData = cls.CompressData(dbDataTemp);

                                break;
                            case CryptoMode.ZLib:
                                dbRetData = ZLibCompressionObject.CompressData(dbDataTemp);

                                break;
                            default: dbRetData = dbDataTemp;
                                break;
                        }

                    }
                }
            }
            catch
            {
                throw;
            }
            return dbRetData;
        }
        /// <summary>
        /// Static XceedZip decode that needs no FTCrypto object; it goes through the shared static
        /// wrapper, so the first password is tried first on each call, and it reads the bytes as
        /// UTF-8.
        /// </summary>
        public static string UnCompressDataXceedZip(byte[] data)
        {
            string str = string.Empty;
            try
            {

                    byte[] dbtempdata = ClsXceedZipStatic.UnCompressData(data);
                    str = Encoding.UTF8.GetString(dbtempdata);
                

            }
            catch (Exception)
            {
                throw;
            }
            return str;
        }
        /// <summary>
        /// Same decode as above but returns the raw bytes, which are null when every attempt fails.
        /// </summary>
        public static byte[] UnCompressDataXceedZip(byte[] data,bool bReturnInBytes)
        {
            byte[] bdata = null;
            try
            {

                bdata = ClsXceedZipStatic.UnCompressData(data);


            }
            catch (Exception)
            {
                throw;
            }
            return bdata;
        }
	}
}
