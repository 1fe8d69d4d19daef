// Stand-in for the zlib.net library (namespace zlib), which no registry here serves.
// It holds only what FT.Crypto calls and hands the work to the machine's zlib (libz.so.1).
using System;
using System.Runtime.InteropServices;

namespace zlib
{
    public sealed class zlibConst
    {
        public const int Z_NO_FLUSH = 0;
        public const int Z_FINISH = 4;
        public const int Z_OK = 0;
        public const int Z_STREAM_END = 1;
        public const int Z_DEFAULT_COMPRESSION = -1;
    }

    public sealed unsafe class ZStream
    {
        public byte[] next_in;
        public int next_in_index;
        public int avail_in;
        public long total_in;
        public byte[] next_out;
        public int next_out_index;
        public int avail_out;
        public long total_out;

        // zlib's z_stream, kept in unmanaged memory for the stream's life, since zlib checks its address.
        [StructLayout(LayoutKind.Sequential)]
        private struct z_stream
        {
            public byte* next_in;
            public uint avail_in;
            public CULong total_in;
            public byte* next_out;
            public uint avail_out;
            public CULong total_out;
            public IntPtr msg, state, zalloc, zfree, opaque;
            public int data_type;
            public CULong adler, reserved;
        }

        private static class Native
        {
            [DllImport("libz.so.1")] internal static extern IntPtr zlibVersion();
            [DllImport("libz.so.1")] internal static extern int deflateInit_(z_stream* strm, int level, IntPtr version, int stream_size);
            [DllImport("libz.so.1")] internal static extern int deflate(z_stream* strm, int flush);
            [DllImport("libz.so.1")] internal static extern int deflateEnd(z_stream* strm);
            [DllImport("libz.so.1")] internal static extern int inflateInit_(z_stream* strm, IntPtr version, int stream_size);
            [DllImport("libz.so.1")] internal static extern int inflate(z_stream* strm, int flush);
            [DllImport("libz.so.1")] internal static extern int inflateEnd(z_stream* strm);
        }

        private z_stream* strm;

        public ZStream()
        {
            strm = (z_stream*)NativeMemory.AllocZeroed((nuint)sizeof(z_stream));
        }

        public int deflateInit(int level)
        {
            return Native.deflateInit_(strm, level, Native.zlibVersion(), sizeof(z_stream));
        }

        public int deflate(int flush)
        {
            return Step(false, flush);
        }

        public int deflateEnd()
        {
            return Native.deflateEnd(strm);
        }

        public int inflateInit()
        {
            return Native.inflateInit_(strm, Native.zlibVersion(), sizeof(z_stream));
        }

        public int inflate(int flush)
        {
            return Step(true, flush);
        }

        public int inflateEnd()
        {
            return Native.inflateEnd(strm);
        }

        /// <summary>
        /// Unlike zlib.net, which is fully managed, this stub holds the stream in native memory
        /// that stays allocated until free() is called, and any call after free() goes through a
        /// null pointer.
        /// </summary>
        public void free()
        {
            NativeMemory.Free(strm);
            strm = null;
        }

        // Points zlib at the managed buffers for one call, then moves the indexes and counts by what it took and gave.
        private int Step(bool inflating, int flush)
        {
            fixed (byte* pin = next_in, pout = next_out)
            {
                strm->next_in = pin + next_in_index;
                strm->avail_in = (uint)avail_in;
                strm->total_in = new CULong((nuint)total_in);
                strm->next_out = pout + next_out_index;
                strm->avail_out = (uint)avail_out;
                strm->total_out = new CULong((nuint)total_out);

                int err = inflating ? Native.inflate(strm, flush) : Native.deflate(strm, flush);

                next_in_index += avail_in - (int)strm->avail_in;
                avail_in = (int)strm->avail_in;
                total_in = (long)strm->total_in.Value;
                next_out_index += avail_out - (int)strm->avail_out;
                avail_out = (int)strm->avail_out;
                total_out = (long)strm->total_out.Value;
                return err;
            }
        }
    }
}
