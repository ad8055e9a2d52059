// The LZMA range decoder, written from the LZMA specification: only what src/SevenZip's
// BitTreeDecoder and BitDecoder need.
using System;
using System.IO;

namespace SevenZip.Compression.RangeCoder
{
    /// <summary>
    /// Range decoder state: Range and Code are 32-bit, and a byte is shifted in whenever Range
    /// drops below 2^24.
    /// </summary>
    public class Decoder
    {
        internal const uint TopValue = 1u << 24;

        public uint Range;
        public uint Code;

        private Stream _stream;

        /// <summary>
        /// Reads the 5 starting bytes: the first is always 0, the next four are Code (big-endian).
        /// </summary>
        public void Init(Stream stream)
        {
            _stream = stream;
            Range = 0xFFFFFFFF;
            Code = 0;
            if (ReadByte() != 0)
                throw new InvalidDataException("A range coded stream starts with a 0 byte.");
            for (int i = 0; i < 4; i++)
                Code = (Code << 8) | ReadByte();
            if (Code == Range)
                throw new InvalidDataException("The range coded stream is corrupt.");
        }

        public void ReleaseStream()
        {
            _stream = null;
        }

        internal void Normalize()
        {
            if (Range < TopValue)
            {
                Code = (Code << 8) | ReadByte();
                Range <<= 8;
            }
        }

        private uint ReadByte()
        {
            int b = _stream.ReadByte();
            if (b < 0)
                throw new EndOfStreamException("The range coded stream ended early.");
            return (uint)b;
        }
    }
}
