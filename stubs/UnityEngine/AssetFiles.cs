// Stand-in for the Unity engine API (only what the game calls); draws and sounds nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    // The engine's own assets in dataPath/Resources besides text, in a plain text form of the
    // stand-in (the art is missing, so these are blank placeholders that carry the game's values):
    //
    // X.asset, a ScriptableObject: a line "type: Full.Type.Name", then "Member: value" lines for its
    // public fields and properties. Values: numbers, true/false, text, enum names, "r,g,b,a" (0..1)
    // for a Color, "x,y" / "x,y,z" for vectors, a shader name for a Material, a Resources path for
    // a GameObject (a prefab); comma-separated values for an array.
    //
    // X.prefab, a GameObject: one object a line, indented two spaces a level under its parent:
    // its name, then "tag=T" and the type names of its components, e.g. "model tag=Unit Animation";
    // "Member=value" after a component sets its field (a list of clips: Resources paths, comma-separated;
    // "Transform" picks the object's own transform; a GameObject or component of the prefab itself:
    // its path under the root, e.g. "damage/light"; a Mesh: a blank mesh of that name).
    //
    // Both load once and are assets, not scene objects: Instantiate makes the scene copy.
    internal static class AssetFiles
    {
        private static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();

        internal static readonly string[] Extensions = { ".asset", ".prefab" };

        internal static Object Load(string basePath)
        {
            lock (Cache)
            {
                foreach (string ext in Extensions)
                {
                    string file = Path.GetFullPath(basePath + ext);
                    if (!File.Exists(file)) continue;
                    if (!Cache.TryGetValue(file, out Object asset))
                    {
                        asset = ext == ".asset" ? LoadScriptableObject(file) : LoadPrefab(file);
                        Cache[file] = asset;
                    }
                    return asset;
                }
                return null;
            }
        }

        private static ScriptableObject LoadScriptableObject(string file)
        {
            string[] lines = File.ReadAllLines(file);
            ScriptableObject asset = null;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int colon = line.IndexOf(':');
                if (colon < 0) throw new FormatException(file + ": not a \"Member: value\" line: " + line);
                string key = line.Substring(0, colon).Trim();
                string value = line.Substring(colon + 1).Trim();
                if (asset == null)
                {
                    if (key != "type") throw new FormatException(file + ": the first line must name the type");
                    Type type = FindType(value, typeof(ScriptableObject));
                    asset = (ScriptableObject)Activator.CreateInstance(type, true);
                    asset.name = Path.GetFileNameWithoutExtension(file);
                    // The engine's serializer leaves no string empty as null.
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                        if (f.FieldType == typeof(string) && f.GetValue(asset) == null) f.SetValue(asset, "");
                    foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                        if (p.PropertyType == typeof(string) && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetValue(asset) == null) p.SetValue(asset, "");
                    continue;
                }
                SetMember(asset, key, value, file);
            }
            if (asset == null) throw new FormatException(file + ": empty asset");
            Engine.CallMessage(asset, "Awake");
            Engine.CallMessage(asset, "OnEnable");
            return asset;
        }

        private static void SetMember(object target, string name, string value, string file, GameObject root = null)
        {
            Type type = target.GetType();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo field = type.GetField(name, flags);
            if (field != null)
            {
                field.SetValue(target, Parse(field.FieldType, value, root));
                return;
            }
            PropertyInfo property = type.GetProperty(name, flags);
            if (property == null || !property.CanWrite) throw new FormatException(file + ": " + type.Name + " has no member " + name);
            property.SetValue(target, Parse(property.PropertyType, value, root));
        }

        private static object Parse(Type type, string value, GameObject root)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            if (type == typeof(string)) return value;
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(Color))
            {
                float[] v = Floats(value, 4);
                return new Color(v[0], v[1], v[2], v[3]);
            }
            if (type == typeof(Vector2))
            {
                float[] v = Floats(value, 2);
                return new Vector2(v[0], v[1]);
            }
            if (type == typeof(Vector3))
            {
                float[] v = Floats(value, 3);
                return new Vector3(v[0], v[1], v[2]);
            }
            if (type == typeof(Material)) return new Material(Shader.Find(value)) { name = value };
            if (type == typeof(Mesh)) return new Mesh { name = value };
            Transform part = root == null ? null : root.transform.Find(value);
            if (part != null && type == typeof(GameObject)) return part.gameObject;
            if (part != null && typeof(Component).IsAssignableFrom(type)) return part.gameObject.GetComponent(type);
            if (type == typeof(GameObject)) return Resources.Load(value) as GameObject;
            if (type == typeof(List<AudioClip>)) return new List<AudioClip>(Array.ConvertAll(value.Split(','), path => Resources.Load(path) as AudioClip));
            if (type.IsArray)
            {
                string[] parts = value.Split(',');
                Array array = Array.CreateInstance(type.GetElementType(), parts.Length);
                for (int i = 0; i < parts.Length; i++) array.SetValue(Parse(type.GetElementType(), parts[i].Trim(), root), i);
                return array;
            }
            return Convert.ChangeType(value, type, c);
        }

        private static float[] Floats(string value, int count)
        {
            string[] parts = value.Split(',');
            if (parts.Length != count) throw new FormatException("\"" + value + "\" needs " + count + " numbers");
            float[] result = new float[count];
            for (int i = 0; i < count; i++) result[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
            return result;
        }

        private static GameObject LoadPrefab(string file)
        {
            var parents = new List<GameObject>();
            GameObject root = null;
            var members = new List<Action>();
            foreach (string raw in File.ReadAllLines(file))
            {
                if (raw.Trim().Length == 0 || raw.Trim().StartsWith("#")) continue;
                int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
                string[] tokens = raw.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (depth > parents.Count || (root != null && depth == 0)) throw new FormatException(file + ": bad indentation: " + raw);
                GameObject go = new GameObject(tokens[0]);
                if (depth > 0) go.transform.parent = parents[depth - 1].transform;
                else { root = go; root.activeSelf = false; }
                Component last = null;
                for (int i = 1; i < tokens.Length; i++)
                {
                    int eq = tokens[i].IndexOf('=');
                    if (tokens[i].StartsWith("tag=")) go.tag = tokens[i].Substring(4);
                    else if (eq > 0)
                    {
                        Component target = last;
                        string name = tokens[i].Substring(0, eq), value = tokens[i].Substring(eq + 1);
                        members.Add(() => SetMember(target, name, value, file, root));
                    }
                    else last = tokens[i] == "Transform" ? go.transform : go.AddComponentInternal(FindType(tokens[i], typeof(Component)));
                }
                parents.RemoveRange(depth, parents.Count - depth);
                parents.Add(go);
            }
            if (root == null) throw new FormatException(file + ": empty prefab");
            // Members are set once the whole tree stands, so they may name its objects.
            foreach (Action set in members) set();
            // Built inactive, so no component of the asset wakes: its copies wake as they are made.
            root.activeSelf = true;
            Engine.Unregister(root);
            return root;
        }

        private static Type FindType(string name, Type baseType)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                {
                    if (t != null && (t.FullName == name || t.Name == name) && baseType.IsAssignableFrom(t)) return t;
                }
            }
            throw new FormatException("No " + baseType.Name + " type named " + name);
        }
    }
}
