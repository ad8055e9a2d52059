/*
 * Subtype byte written before BSON binary data: generic, function, the obsolete old binary form,
 * UUID, MD5, and user-defined from 0x80.
 */
using System;

namespace Newtonsoft.Json.Bson
{
    internal enum BsonBinaryType : byte
    {
        Binary = 0x00,
        Function = 0x01,

        [Obsolete("This type has been deprecated in the BSON specification. Use Binary instead.")]
        Data = 0x02,
        Uuid = 3, // 0x03
        Md5 = 5, // 0x05

        UserDefined = 128, // 0x80
    }
}
