/*
 * Collects distinct textures and packs them into one mipmapped ARGB32 atlas. Pack must run before
 * any lookup or size property, since they all read state it creates. One index, taken from the
 * set's order at pack time, addresses both regions and sizes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.BW.Game.Unity.Rendering
{
  public class TextureAtlas
  {
    private Texture2D _atlas;
    private List<Vector2> _sizes;
    private List<Rect> _regions;
    private HashSet<Texture2D> _textures;
    private Dictionary<Texture2D, int> _entries;

    public TextureAtlas()
    {
      _textures = new HashSet<Texture2D>();
    }

    public void Add(Texture2D texture)
    {
      _textures.Add(texture);
    }

    public void Pack()
    {
      Texture2D[] textures = _textures.ToArray();

      Texture2D temp = new Texture2D(1, 1, TextureFormat.ARGB32, false);
      temp.name = "Texture Atlas temp tex";
      // Returns one UV rect in the 0 to 1 range per input texture, with 2 pixels of padding.
      Rect[] regions = temp.PackTextures(textures, 2);

      // Unlike temp, this copy has mipmaps, and Apply generates them.
      _atlas = new Texture2D(temp.width, temp.height, TextureFormat.ARGB32, true);
      _atlas.name = "Texture atlas";
      _atlas.SetPixels(temp.GetPixels());
      _atlas.Apply();
      Object.Destroy(temp);
      _atlas.filterMode = FilterMode.Bilinear;

      _regions = new List<Rect>(regions);

      _sizes = new List<Vector2>(textures.Length);

      _entries = new Dictionary<Texture2D, int>();
      for(int i = 0; i < textures.Length; i++)
      {
        _entries[textures[i]] = i;

        _sizes.Add(new Vector2(textures[i].width, textures[i].height));
      }
    }

    public int Find(Texture2D texture)
    {
      // Throws KeyNotFoundException for a texture that was not in the set at the last Pack.
      return _entries[texture];
    }

    public Rect GetRegion(int id)
    {
      return _regions[id];
    }

    public Texture AtlasTexture
    {
      get { return _atlas; }
    }

    public int Width
    {
      get { return _atlas.width; }
    }

    public int Height
    {
      get { return _atlas.height; }
    }

    public Vector2 GetSize(int id)
    {
      return _sizes[id];
    }

    internal float GetRatio(int id)
    {
      Vector2 size = _sizes[id];
      // Returns height over width: a 256 by 128 texture gives 0.5.
      return size.y / size.x;
    }
  }
}
