/*
 * Represents a node for a set of JSON schemas, with child nodes for properties, pattern
 * properties, items and additional properties. Combine returns a new node whose schema set is this
 * node's schemas plus one more, and it copies the child collections so the original node stays
 * unchanged. Id is derived from the schemas' InternalId values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Utilities;
using Newtonsoft.Json.Serialization;
using System.Linq;

namespace Newtonsoft.Json.Schema {
  internal class JsonSchemaNode
  {
    public string Id { get; private set; }
    public ReadOnlyCollection<JsonSchema> Schemas { get; private set; }
    public Dictionary<string, JsonSchemaNode> Properties { get; private set; }
    public Dictionary<string, JsonSchemaNode> PatternProperties { get; private set; }
    public List<JsonSchemaNode> Items { get; private set; }
    public JsonSchemaNode AdditionalProperties { get; set; }

    public JsonSchemaNode(JsonSchema schema)
    {
      Schemas = new ReadOnlyCollection<JsonSchema>(new[] { schema });
      Properties = new Dictionary<string, JsonSchemaNode>();
      PatternProperties = new Dictionary<string, JsonSchemaNode>();
      Items = new List<JsonSchemaNode>();

      Id = GetId(Schemas);
    }

    private JsonSchemaNode(JsonSchemaNode source, JsonSchema schema)
    {
      // Union drops a schema that is already present, so combining a node with one of its own
      // schemas gives the same set and Id.
      Schemas = new ReadOnlyCollection<JsonSchema>(source.Schemas.Union(new[] { schema }).ToList());
      // The dictionaries and the list are new, but the child nodes in them are shared with the
      // source.
      Properties = new Dictionary<string, JsonSchemaNode>(source.Properties);
      PatternProperties = new Dictionary<string, JsonSchemaNode>(source.PatternProperties);
      Items = new List<JsonSchemaNode>(source.Items);
      AdditionalProperties = source.AdditionalProperties;

      Id = GetId(Schemas);
    }

    public JsonSchemaNode Combine(JsonSchema schema)
    {
      return new JsonSchemaNode(this, schema);
    }

    public static string GetId(IEnumerable<JsonSchema> schemata)
    {
      // Ids are sorted ordinally before they are joined, so combining order does not change the
      // result; e.g. InternalIds b and a give a-b.
      return string.Join("-", schemata.Select(s => s.InternalId).OrderBy(id => id, StringComparer.Ordinal).ToArray());
    }
  }
}
