/*
 * Kinds of token a JSON reader can produce: start and end markers for objects, arrays and
 * constructors, plus property names and values.
 */
using System;

namespace Newtonsoft.Json
{
    public enum JsonToken
    {
        None,
        StartObject,
        StartArray,
        StartConstructor,
        PropertyName,
        Comment,
        Raw,
        Integer,
        Float,
        String,
        Boolean,
        Null,
        Undefined,
        EndObject,
        EndArray,
        EndConstructor,
        Date,
        Bytes
    }
}
