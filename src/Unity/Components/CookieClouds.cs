/*
 * Fills a 16x16 alpha-only texture with two layers of scrolling Perlin noise and hands it,
 * together with Scale, to the material of the Projector on the same object. Awake creates the
 * texture and fills it once. After that, Update advances the scroll offset by Speed per second and
 * refills the whole texture every frame.
 */
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    [AddComponentMenu("GalsaNia/Battleworlds/Light/Cookie Clouds")]
    public class CookieClouds : MonoBehaviour {

        private int _width = 16;
        private int _height = 16;

        public float _resolution = 6.0f;
        public float _resolution2 = 6.0f;

        public float Speed = 1.0f;
        public float Scale = 0.5f;

        private Texture2D _texture;
        private float _offset = 0.0f;

        private float _strength = 0.0f;
        private float timer = 0.0f; 

        
        public void Start()
        {

        }

        public void Awake()
        {
            _texture = new Texture2D(_width, _height, TextureFormat.Alpha8, false) { name = "cookie cloud texture" };

            rebuild();
        }

        public void Update()
        {
            timer += Time.deltaTime;

            _offset += (Time.deltaTime) * Speed;
            // Maps the sine of elapsed seconds from -1..1 onto 0..1, so a timer of 0 gives 0.5 and
            // a timer near 1.57 gives 1.
            _strength = (Mathf.Sin(timer) + 1.0f) * 0.5f;

            rebuild();
        }

        private void rebuild()
        {            
            var proj = GetComponent<Projector>();

             // write colors
             for (int x = 0; x < _width; x++)
             {
                for (int y = 0; y < _height; y++)
                {
                    // The first layer scrolls along x by _offset. A larger _resolution stretches
                    // the pattern, so neighbouring pixels differ less.
                    float c = Mathf.PerlinNoise((x + _offset) / _resolution, y / _resolution);
                    // The second layer scrolls along y and is scaled by 0.2 on top of a 0.3 lift,
                    // so c lands roughly between 0.3 and 1.5.
                    c += 0.3f + (0.2f  * Mathf.PerlinNoise(x / _resolution2, (y + _offset) / _resolution2));
                        
                    _texture.SetPixel(x, y, new Color(1.0f, 1.0f, 1.0f, c));                           
                }                
             }
            // Uploads the SetPixel writes; until this runs the projector keeps showing the
            // previous contents.
            _texture.Apply();

            proj.material.SetFloat("_CloudScale", Scale);
            proj.material.SetTexture("_MainTex", _texture);
        }
    }
}
