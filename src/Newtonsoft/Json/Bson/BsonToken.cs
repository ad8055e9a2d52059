/*
 * Defines an in-memory tree of BSON tokens. Objects and arrays hold child tokens, values carry a
 * raw object with its BsonType, and strings and regexes add encoding details. Adding a child to a
 * BsonObject or BsonArray also sets the child's Parent, so the tree can be walked upward.
 * CalculatedSize, and ByteCount on strings, start at zero and change only through their setters,
 * so callers must fill them before relying on them.
 */
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Bson
{
  internal abstract class BsonToken
  {
    private BsonToken _parent;
    public BsonToken Parent
    {
      get { return _parent; }
      set { _parent = value; }
    }

    private int _calculatedSize;
    public int CalculatedSize
    {
      get { return _calculatedSize; }
      set { _calculatedSize = value; }
    }

    public abstract BsonType Type { get; }
  }

  internal class BsonObject : BsonToken, IEnumerable<BsonProperty>
  {
    private readonly List<BsonProperty> _children = new List<BsonProperty>();

    /// <summary>
    /// Each property name is wrapped as a BsonString with includeLength false. The List keeps the
    /// order of Add calls and does not reject duplicate names.
    /// </summary>
    public void Add(string name, BsonToken token)
    {
      _children.Add(new BsonProperty {Name = new BsonString(name, false), Value = token});
      // A token added to two containers keeps Parent pointing at whichever container added it
      // last.
      token.Parent = this;
    }

    public override BsonType Type
    {
      get { return BsonType.Object; }
    }

    public IEnumerator<BsonProperty> GetEnumerator()
    {
      return _children.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  internal class BsonArray : BsonToken, IEnumerable<BsonToken>
  {
    private readonly List<BsonToken> _children = new List<BsonToken>();

    public void Add(BsonToken token)
    {
      _children.Add(token);
      token.Parent = this;
    }

    public override BsonType Type
    {
      get { return BsonType.Array; }
    }

    public IEnumerator<BsonToken> GetEnumerator()
    {
      return _children.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  internal class BsonValue : BsonToken
  {
    private object _value;
    /// <summary>
    /// The type is fixed at construction, and BsonValue does not check that the value matches it.
    /// </summary>
    private BsonType _type;

    public BsonValue(object value, BsonType type)
    {
      _value = value;
      _type = type;
    }

    public object Value
    {
      get { return _value; }
    }

    public override BsonType Type
    {
      get { return _type; }
    }
  }

  internal class BsonString : BsonValue
  {
    private int _byteCount;
    public int ByteCount
    {
      get { return _byteCount; }
      set { _byteCount = value; }
    }

    /// <summary>
    /// Only recorded here; object property names and regex pattern and options are created with it
    /// false.
    /// </summary>
    private bool _includeLength;
    public bool IncludeLength
    {
      get { return _includeLength; }
      set { _includeLength = value; }
    }

    public BsonString(object value, bool includeLength)
      : base(value, BsonType.String)
    {
      IncludeLength = includeLength;
    }
  }

  internal class BsonRegex : BsonToken
  {
    private BsonString _pattern;
    private BsonString _options;

    public BsonString Pattern
    {
      get { return _pattern; }
      set { _pattern = value; }
    }

    public BsonString Options
    {
      get { return _options; }
      set { _options = value; }
    }

    public BsonRegex(string pattern, string options)
    {
      Pattern = new BsonString(pattern, false);
      Options = new BsonString(options, false);
    }

    public override BsonType Type
    {
      get { return BsonType.Regex; }
    }
  }

  internal class BsonProperty
  {
    private BsonString _name;
    private BsonToken _value;

    public BsonString Name
    {
      get { return _name; }
      set { _name = value; }
    }

    public BsonToken Value
    {
      get { return _value; }
      set { _value = value; }
    }
  }
}
