/*
 * Immutable pair of a name and a struct value, both set in the constructor and exposed through
 * getter-only properties.
 */
namespace Newtonsoft.Json.Utilities
{
  internal class EnumValue<T> where T : struct
  {
    private string _name;
    private T _value;

    public string Name
    {
      get
      {
        return _name;
      }
    }

    public T Value
    {
      get
      {
        return _value;
      }
    }

    public EnumValue(string name, T value)
    {
      _name = name;
      _value = value;
    }
  }
}
