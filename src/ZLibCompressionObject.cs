/*
 * Implements zlib deflate and inflate over whole byte arrays, driving the stream one byte of input
 * and output at a time, and builds client transfer helpers on top of them. GetDataToSend can
 * compress and then zero-pad to a multiple of ENCRYPTION_LENGTH, and GetClientData can decompress.
 * The conversion type picks the steps: 1 means compression, 2 the padding step and 3 both. The
 * transfer helpers return new arrays rather than the caller's buffer, except GetDataToSend on null
 * input.
 */
using System;
using System.Security.Cryptography;
using FT.Crypto;


namespace FT.Crypto
{
	/// <summary>
	/// Summary description for ZLibCompressionObject.
	/// </summary>
	public class ZLibCompressionObject
	{
		private static System.Array myArray;
		private static System.Object compressedValue;
		private static System.Object unCompressedValue;

		/// <summary>
		/// Block size for the padding in GetDataToSend: with type 2 or 3 the outgoing length is
		/// rounded up to a multiple of 8.
		/// </summary>
		public const byte ENCRYPTION_LENGTH = 8;
		
		public ZLibCompressionObject()
		{
		}

		public static byte[] CompressData(byte[] sbData)
		{
			zlib.ZStream stream=new zlib.ZStream();
			// Output capacity is ten times the input, so a 5-byte input gets 50 bytes and
			// compression stops when that space fills. Empty input gets a zero-length buffer,
			// skips both loops and returns an empty array.
			byte[] sbCompr=new byte[(sbData.Length)*10];
			if(stream==null) 
				stream=new zlib.ZStream();

			int err;

			err=stream.deflateInit(zlib.zlibConst.Z_DEFAULT_COMPRESSION);

			stream.next_in=sbData;
			stream.next_in_index=0;
			stream.next_out=sbCompr;
			stream.next_out_index=0;

            // Each pass offers one input byte and one output byte, so this runs until all input is
            // consumed or the buffer is full.
            while (stream.total_in != sbData.Length && stream.total_out < sbCompr.Length)
            { stream.avail_in = stream.avail_out = 1;
                err = stream.deflate(zlib.zlibConst.Z_NO_FLUSH);
            }

            // Flushes the remaining compressed data with Z_FINISH, again one output byte at a
            // time; it ends at Z_STREAM_END or when total_out reaches the buffer length, and any
            // other return keeps it looping.
            while (true) { 
            
                    if (stream.total_out >= stream.next_out.Length)
                        break;
                    stream.avail_out = 1;
                    err = stream.deflate(zlib.zlibConst.Z_FINISH);
                    if (err == zlib.zlibConst.Z_STREAM_END) break;
                    else if (err == zlib.zlibConst.Z_OK) continue;
                }

			stream.deflateEnd();

			// total_out counts the bytes actually written, so only that prefix of the oversized
			// buffer is returned.
			byte[] sbRetVal =new byte[(int)(stream.total_out)];
			Buffer.BlockCopy(stream.next_out, 0, sbRetVal, 0, sbRetVal.Length);

			stream.free();

			return sbRetVal;
		}

		public static byte[] UnCompressData(Byte[] sbComprData)
		{ 
			zlib.ZStream stream =  new zlib.ZStream();
			byte[] sbUncomprData = null;
		
			int err;

			err = stream.inflateInit();

			stream.next_in =  sbComprData;
			stream.next_in_index = 0;
		
			// Each outer pass inflates into a new chunk and appends it to the result, and it
			// repeats only while input remains and the last inflate returned Z_OK. Empty input
			// never enters the loop, so null is returned.
			while(stream.next_in_index < stream.next_in.Length)
			{
                

				stream.next_out_index = 0;
				// Reset per chunk so total_out measures the bytes written into the current chunk,
				// which is also how many get appended.
				stream.total_out = 0;
				// Chunk size is 100 times the remaining input; 20 compressed bytes give a
				// 2000-byte chunk, and output beyond that starts another pass.
				byte[] sbRawData = new byte[(stream.next_in.Length - stream.next_in_index)*100];
				stream.next_out = sbRawData;

				while(stream.total_out < sbRawData.Length &&
					stream.total_in < sbComprData.Length) 
				{
					stream.avail_in= stream.avail_out = 1;
					err = stream.inflate(zlib.zlibConst.Z_NO_FLUSH);
                    // Any return other than Z_OK, including Z_STREAM_END, ends this chunk.
                    if (err == zlib.zlibConst.Z_STREAM_END || err != zlib.zlibConst.Z_OK) break;
					
				}
				if(sbUncomprData == null)
				{
					sbUncomprData = new byte[(int)stream.total_out];
					Buffer.BlockCopy(stream.next_out, 0,  sbUncomprData, 0, sbUncomprData.Length);
				}
				else
				{
					byte[] TempBuffer = sbUncomprData;
					sbUncomprData = new byte[TempBuffer.Length + (int)stream.total_out];
					Buffer.BlockCopy(TempBuffer, 0,  sbUncomprData, 0, TempBuffer.Length);
					Buffer.BlockCopy(stream.next_out, 0,  sbUncomprData, TempBuffer.Length , sbUncomprData.Length - TempBuffer.Length);
				}
                // Stops decoding after stream end or an error; bytes already produced up to that
                // point stay in the result.
                if (err == zlib.zlibConst.Z_STREAM_END || err != zlib.zlibConst.Z_OK) break;
			}
			
			err = stream.inflateEnd();

			stream.free();

			return sbUncomprData;
		}

        /// <summary>
        /// This method extract the data from the client sent data array
        /// based on the given conversion type.
        /// </summary>
        /// <param name="bClientData"></param>
        /// <param name="bKey"></param>
        /// <param name="nConvType"></param>
        /// <returns></returns>
        public static byte[] GetClientData(byte[] bClientData,byte[] bKey ,int nConvType)
        {
                // Works on a copy so the caller's array is not modified; a null array throws here
                // when Length is read.
                byte[] bDataToReturn = new byte[bClientData.Length];
                Buffer.BlockCopy(bClientData,0,bDataToReturn,0,bDataToReturn.Length);

                if(nConvType == 2 || nConvType == 3)
                {
                    byte[] bKey1 = new byte[bKey.Length];
                    Buffer.BlockCopy(bKey,0,bKey1,0,bKey1.Length);
                }
                // Types 1 and 3 inflate the data; type 2 passes the bytes through unchanged, and
                // other values return a plain copy.
                if (nConvType == 1 || nConvType == 3)
                {
                    byte[] UnCompressedData = UnCompressData(bDataToReturn);
                    bDataToReturn = new byte[UnCompressedData.Length];

                    Buffer.BlockCopy(UnCompressedData, 0, bDataToReturn, 0, bDataToReturn.Length);

                }
                byte[] bVal = new byte[bDataToReturn.Length];
                Buffer.BlockCopy(bDataToReturn,0,bVal,0,bDataToReturn.Length);

                return bVal;
        }

        public static byte[] GetDataToSend(byte[] bClientData, byte[] bKey, short nConvType)
        {
            if (bClientData == null)
                return bClientData;


            byte[] bDataToSend = new byte[bClientData.Length];
            Buffer.BlockCopy(bClientData, 0, bDataToSend, 0, bDataToSend.Length);

            // Compression comes first, so with type 3 the padding below applies to the compressed
            // bytes.
            if (nConvType == 1 || nConvType == 3)
            {
                byte[] CompressedData = CompressData(bDataToSend);
                bDataToSend = new byte[CompressedData.Length];
                Buffer.BlockCopy(CompressedData, 0, bDataToSend, 0, bDataToSend.Length);
            }
            if (nConvType == 2 || nConvType == 3)
            {
                // With type 2 or 3 a null key throws here when Length is read.
                byte[] KeyToSend = new byte[bKey.Length];
                Buffer.BlockCopy(bKey, 0, KeyToSend, 0, KeyToSend.Length);

                // Pads with the zero bytes of the new array up to the next multiple of 8: 13 bytes
                // give 13 % 8 = 5, so 3 are added for 16. A length already divisible by 8,
                // including an empty array, is left as it is.
                if (bDataToSend.Length % ENCRYPTION_LENGTH != 0)
                {
                    byte[] ActualDataTransfer = new byte[bDataToSend.Length + (ENCRYPTION_LENGTH - (bDataToSend.Length % ENCRYPTION_LENGTH))];
                    Buffer.BlockCopy(bDataToSend, 0, ActualDataTransfer, 0, bDataToSend.Length);
                    bDataToSend = ActualDataTransfer;
                }
            }



            // Returned as a new array even when no step ran.
            byte[] RetData = new byte[bDataToSend.Length];
            Buffer.BlockCopy(bDataToSend, 0, RetData, 0, bDataToSend.Length);

            return RetData;
        }
	}
}
