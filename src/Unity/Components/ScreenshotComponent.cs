/*
 * Saves screenshots in two ways. Pressing F2 captures the screen to a timestamped PNG. A satellite
 * capture queues orthographic camera positions over the map, and LateUpdate renders one of them
 * per frame into a numbered PNG file. CaptureSatelite builds the camera, render texture and
 * position queue once and fills the queue from the map bounds returned by GetWorldBounds.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using GalsaNia.BW.Game.Unity.Components;

namespace GalsaNia.BW.Game.Unity.Components
{
    [AddComponentMenu("GalsaNia/Battleworlds/Screenshot Camera")]
    public class ScreenshotComponent : MonoBehaviour
    {

        public GameObject unitHUD;
        public GameObject ingameHUD;
        public int resWidth = 1024;
        public int resHeight = 1024;
        public int startIndex = 0;
        /// <summary>
        /// startIndex and maxCount select which tiles of the satellite grid are queued, counted row
        /// by row; file numbers start at startIndex.
        /// </summary>
        public int maxCount = 10;

        /// <summary>
        /// Only its culling mask is copied to the satellite camera.
        /// </summary>
        public Camera camera;

        private GameObject go;
        private Camera cam;
        /// <summary>
        /// Tile step in world units; it is also the camera height, and halved it gives the
        /// orthographic size.
        /// </summary>
        private int hexPerScreen = 50;
        private float yScale;
        private float yOffset;
        /// <summary>
        /// Camera tilt in degrees about the x axis.
        /// </summary>
        private int phi = 50;
        private int cnt = 0;
        private RenderTexture targetTexture;
        private Texture2D screenShot;
        private int width;
        private int height;
        private string filetag;
        private Queue<Vector3> camPositions;
        private string basefilename;



        public void Update()
        {
            if (Input.GetKeyUp(KeyCode.F2))
            {
                Application.CaptureScreenshot(getFileName());
            }
        }

        public void LateUpdate()
        {

            // One queued position is used per frame: the shot is rendered into the off-screen
            // texture, read back into screenShot and written as a PNG named with filetag and cnt.
            if (camPositions != null && camPositions.Count > 0)
            {
                go.transform.localPosition = camPositions.Dequeue();

                cam.targetTexture = targetTexture;
                cam.Render();
                // ReadPixels reads from the active render texture, so targetTexture is made active
                // before reading and reset afterwards.
                RenderTexture.active = targetTexture;
                screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
                cam.targetTexture = null;
                RenderTexture.active = null;
                byte[] bytes = screenShot.EncodeToPNG();
                string filename = this.basefilename + "screenshot_" + filetag + "_" + cnt + ".png";
                System.IO.File.WriteAllBytes(filename, bytes);
                cnt++;
            }

        }

        /// <summary>
        /// Width is the x span and height the z span between the world centres of hex (0,0) and the
        /// last hex, at scale 1.
        /// </summary>
        public Rect GetWorldBounds()
        {
            var terrain = (TerrainRenderComponent)UnityEngine.Object.FindObjectOfType(typeof(TerrainRenderComponent));
            var map = terrain.Game.Map.Grounds;
            var min = Terrain.HexGrid.HexToWorldPos(new Core.Hex(0,0), 1);
            var max = Terrain.HexGrid.HexToWorldPos(new Core.Hex(map.Width - 1, map.Height - 1), 1);
            return new Rect(min.x, min.y, Mathf.Abs(max.x - min.x), Mathf.Abs(max.z - min.z));
        }

        private void CaptureSatelite()
        {
            Rect bounds = GetWorldBounds();
            // Camera, textures and map size are set up on the first call only; later calls reuse
            // them and only refill the queue.
            if (go == null)
            {
                go = new GameObject();
                cam = go.AddComponent<Camera>();
                cam.tag = null;
                // With phi 50, yScale is 1/sin 50° ≈ 1.305 and yOffset ≈ 65.3, the row step along
                // z that makes up for the tilted view.
                yScale = 1f / Mathf.Sin(phi * Mathf.Deg2Rad);
                yOffset = hexPerScreen * yScale;
                filetag = DateTime.Now.Ticks.ToString();
                Debug.Log("YOffset "+yOffset);
                go.transform.localRotation = Quaternion.Euler(new Vector3(phi, 0f, 0f));
                cam.cullingMask = camera.cullingMask;
                cam.orthographic = true;
                cam.orthographicSize = hexPerScreen / 2;
                cam.nearClipPlane = .3f;
                cam.farClipPlane = 1000;
                targetTexture = new RenderTexture(resWidth,resHeight, 24);
                targetTexture.Create();
                screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
                width = (int)bounds.width;
                height = (int) bounds.height;
                camPositions = new Queue<Vector3>();

            }            
            int index = 0;
            cnt = startIndex;
            // Rows start at ≈ 57.6 and continue while y is below height × yScale; columns start at
            // 25 and step by 50, so a width of 120 gives columns at x = 25 and 75. Each tile gets
            // a running index.
            for (float y = (yOffset + hexPerScreen) / 2; y < (height) * yScale; y += yOffset)
            {
                for (int x = hexPerScreen/2; x < width; x += hexPerScreen)
                {
                    if (index >= startIndex && index < startIndex + maxCount)
                        camPositions.Enqueue(new Vector3( x, hexPerScreen, -y ));
                    index++;
                }
            }

        }

        private string getFileName()
        {
            string tag = System.DateTime.Now.Ticks.ToString();
            // Saved to the parent directory of the data path, with a timestamp so screenshots don't overwrite each other.
            return Path.Combine(System.IO.Directory.GetParent(Application.dataPath).FullName, "screenshot_" + tag + ".png");
        }



    }
}
