// A small replacement of the outside LZMA coder, handing on to the NuGet package SharpCompress.
// Only what ResourceManager.UnpackBase64 calls is here.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    /// <summary>
    /// LZMA decoder: SetDecoderProperties takes the 5 property bytes, Code writes outSize bytes.
    /// </summary>
    public class Decoder
    {
        private byte[] _properties;

        public void SetDecoderProperties(byte[] properties)
        {
            if (properties == null || properties.Length < 5)
                throw new ArgumentException("LZMA needs 5 property bytes.", nameof(properties));
            _properties = new byte[5];
            Array.Copy(properties, _properties, 5);
        }

        /// <summary>
        /// Decodes from the current position of inStream until outSize bytes are written to
        /// outStream (until the end marker when outSize is negative). inSize and progress are not
        /// used, as in the original coder; the callers pass the whole buffer's length. Both streams
        /// are left open. Too little data throws.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            if (_properties == null)
                throw new InvalidOperationException("SetDecoderProperties was not called.");
            long written = 0;
            using (LzmaStream lzma = LzmaStream.Create(_properties, inStream, -1, outSize, true))
            {
                byte[] buffer = new byte[81920];
                while (outSize < 0 || written < outSize)
                {
                    int want = outSize < 0 ? buffer.Length : (int)Math.Min(buffer.Length, outSize - written);
                    int read = lzma.Read(buffer, 0, want);
                    if (read <= 0)
                        break;
                    outStream.Write(buffer, 0, read);
                    written += read;
                }
            }
            if (outSize >= 0 && written < outSize)
                throw new InvalidDataException("The LZMA data ended after " + written + " of " + outSize + " bytes.");
        }
    }
}
