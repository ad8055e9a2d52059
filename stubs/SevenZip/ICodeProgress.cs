// Part of a small replacement of the outside LZMA coder (the coding hands on to SharpCompress).
// The game only passes null for it, so it has no members.
namespace SevenZip
{
    /// <summary>
    /// The progress argument of Encoder.Code and Decoder.Code. The game always passes null, and the
    /// coders do not report progress.
    /// </summary>
    public interface ICodeProgress
    {
    }
}
