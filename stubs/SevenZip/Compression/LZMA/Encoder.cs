// A small replacement of the outside LZMA coder, handing on to the NuGet package SharpCompress.
// Only what ResourceManager.PackBase64 calls is here.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    /// <summary>
    /// LZMA encoder with SharpCompress's default settings and no end marker (the caller stores the
    /// size). WriteCoderProperties writes the 5 property bytes of exactly those settings, so it may
    /// come before Code, as the callers do it.
    /// </summary>
    public class Encoder
    {
        private readonly LzmaEncoderProperties _properties = new LzmaEncoderProperties();

        public void WriteCoderProperties(Stream outStream)
        {
            byte[] properties;
            using (LzmaStream probe = LzmaStream.Create(_properties, false, new MemoryStream()))
                properties = probe.Properties;
            outStream.Write(properties, 0, properties.Length);
        }

        /// <summary>
        /// Compresses inSize bytes of inStream (all that is left when inSize is negative) into
        /// outStream. outSize and progress are not used. outStream is left open.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            using (LzmaStream lzma = LzmaStream.Create(_properties, false, new KeepOpenStream(outStream)))
            {
                byte[] buffer = new byte[81920];
                long left = inSize < 0 ? long.MaxValue : inSize;
                while (left > 0)
                {
                    int read = inStream.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
                    if (read <= 0)
                    {
                        if (inSize >= 0)
                            throw new EndOfStreamException("The input ended before inSize bytes.");
                        break;
                    }
                    lzma.Write(buffer, 0, read);
                    left -= read;
                }
            }
            outStream.Flush();
        }

        // Passes writes on but ignores Dispose, so finishing the LZMA stream does not close the
        // caller's output.
        private sealed class KeepOpenStream : Stream
        {
            private readonly Stream _inner;
            public KeepOpenStream(Stream inner) { _inner = inner; }
            public override bool CanRead { get { return false; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position
            {
                get { throw new NotSupportedException(); }
                set { throw new NotSupportedException(); }
            }
            public override void Flush() { _inner.Flush(); }
            public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { _inner.Write(buffer, offset, count); }
            public override void WriteByte(byte value) { _inner.WriteByte(value); }
        }
    }
}
