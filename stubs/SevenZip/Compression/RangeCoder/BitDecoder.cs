// The LZMA adaptive bit decoder, written from the LZMA specification: an 11-bit probability
// that moves by 1/32 (5 move bits) towards each decoded bit.
namespace SevenZip.Compression.RangeCoder
{
    public struct BitDecoder
    {
        private const int NumBitModelTotalBits = 11;
        private const uint BitModelTotal = 1u << NumBitModelTotalBits;
        private const int NumMoveBits = 5;

        // Probability of a 0 bit, in units of 1/2048.
        private uint _prob;

        public void Init()
        {
            _prob = BitModelTotal >> 1;
        }

        public uint Decode(Decoder rangeDecoder)
        {
            uint bound = (rangeDecoder.Range >> NumBitModelTotalBits) * _prob;
            uint bit;
            if (rangeDecoder.Code < bound)
            {
                rangeDecoder.Range = bound;
                _prob += (BitModelTotal - _prob) >> NumMoveBits;
                bit = 0;
            }
            else
            {
                rangeDecoder.Range -= bound;
                rangeDecoder.Code -= bound;
                _prob -= _prob >> NumMoveBits;
                bit = 1;
            }
            rangeDecoder.Normalize();
            return bit;
        }
    }
}
