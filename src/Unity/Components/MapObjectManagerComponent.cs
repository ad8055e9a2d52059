/*
 * Keeps a scene object for each map object of the game model in step with that model. Handlers
 * subscribed in InitializeComponent build a visual when a map object is added and destroy it when
 * one is removed, keep each pair in a list, and raise this component's own added and removed
 * events. Visuals come either from a wreck built by the unit manager or from a template loaded
 * from Resources by name. Each is wrapped in a root object placed under this component at the
 * field's scene position. Visibility or view changes re-run CheckVisibilities, which shows or
 * hides those roots by whether their hex lies in the visible area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.MapObjects;
using GalsaNia.BW.Game.Core.Utils;
using Pixelpracht.Geometry2D;
using GalsaNia.BW.Game.Unity.Terrain;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    [AddComponentMenu("GalsaNia/Battleworlds/MapObject Manager")]
    public class MapObjectManagerComponent : GameComponent
    {
        /// <summary>
        /// Square root of 3 divided by 3, about 0.577; used as the vertical scale of the grid
        /// texture, with one third as the horizontal scale.
        /// </summary>
        private static float HEX_HEIGHT = Mathf.Sqrt(3.0f) * (1f / 3f);
        private static Color HEX_GRID_COLOR = new Color(0.54901963f, 0.5686275f, 0.5882353f);
        /// <summary>
        /// When set, CheckVisibilities activates every map object root, whatever the visibility
        /// layer or view.
        /// </summary>
        public bool showAll = false;
        private GameViewComponent _view = null;

        /// <summary>
        /// Pairs a model map object with the root GameObject returned by CreateVisualMapObject for
        /// it.
        /// </summary>
        public class MapObjectInstance
        {
            public MapObject MapObject;
            public GameObject GameObject;
        }

        public GameObject DummyPrefab;

        /// <summary>
        /// Keyed by template Name; filled by LoadTemplates and, in the editor only, extended with
        /// dummy templates for unknown names.
        /// </summary>
        private Dictionary<string, ScriptableObjects.MapObjectTemplate> _templates;

        /// <summary>
        /// Liste {MapObject:GO}
        /// </summary>
        private List<MapObjectInstance> _mapObjectInstances;

        private TerrainRenderComponent _terrainRenderer;
        private UnitManagerComponent _unitManagerComponent;
        /// <summary>
        /// Backing delegates for the public events below, so this class can raise them itself.
        /// </summary>
        private EventHandler<MapObjectInstanceEventArgs> OnMapObjectInstanceAddedInvoker;
        private EventHandler<MapObjectInstanceEventArgs> OnMapObjectInstanceRemovedInvoker;

        /// <summary>
        /// Returns the live list rather than a copy, so callers see later additions and removals
        /// and must not change it while events are being handled.
        /// </summary>
        public IEnumerable<MapObjectInstance> GetMapObjectInstances()
        {
            return _mapObjectInstances;
        }

        public event EventHandler<MapObjectInstanceEventArgs> OnMapObjectInstanceAdded
        {
            add { OnMapObjectInstanceAddedInvoker += value; }
            remove { OnMapObjectInstanceAddedInvoker -= value; }
        }

        public event EventHandler<MapObjectInstanceEventArgs> OnMapObjectInstanceRemoved
        {
            add { OnMapObjectInstanceRemovedInvoker += value; }
            remove { OnMapObjectInstanceRemovedInvoker -= value; }
        }

        /// <summary>
        /// Fails without subscribing anything if the terrain renderer, unit manager or game view is
        /// missing. The template table and instance list are created here, so the add and remove
        /// handlers depend on this having run.
        /// </summary>
        public override bool InitializeComponent()
        {
            _terrainRenderer = GameApp.Components.Find<TerrainRenderComponent>();
            if (_terrainRenderer == null)
                return false;

            _unitManagerComponent = GameApp.Components.Find<UnitManagerComponent>();
            if (_unitManagerComponent == null)
                return false;

            _view = GameApp.Components.Find<GameViewComponent>();
            if (_view == null)
                return false;
            
            Game.Map.Visibility.CurrentVisiblityChanged += Visibility_OnVisiblityChanged;
            Game.MapObjects.OnMapObjectAdded += MapObjectManager_OnMapObjectAdded;
            Game.MapObjects.OnMapObjectRemoved += MapObjectManager_OnMapObjectRemoved;
            _view.ViewChanged += OnViewChanged;

            LoadTemplates();
            _mapObjectInstances = new List<MapObjectInstance>();

            return true;
        }

        /// <summary>
        /// Unsubscribes the same handlers InitializeComponent added and drops the template table;
        /// scene objects already created stay under this component.
        /// </summary>
        public override void DeinitializeComponent()
        {
            base.DeinitializeComponent();

            _terrainRenderer = null;
            _unitManagerComponent = null;

            Game.Map.Visibility.CurrentVisiblityChanged -= Visibility_OnVisiblityChanged;

            Game.MapObjects.OnMapObjectAdded -= MapObjectManager_OnMapObjectAdded;
            Game.MapObjects.OnMapObjectRemoved -= MapObjectManager_OnMapObjectRemoved;
            _view.ViewChanged -= OnViewChanged;

            _templates = null;
        }

        /// <summary>
        /// Finds the instance by reference equality on the map object; a map object with no
        /// instance is ignored.
        /// </summary>
        private void MapObjectManager_OnMapObjectRemoved(object sender, MapObjectEventArgs e)
        {
            MapObjectInstance instance = _mapObjectInstances.FirstOrDefault(ins => ins.MapObject == e.MapObject);
            if (instance != null)
            {
                // Listeners are told before the scene object is destroyed, so they can still reach
                // it.
                OnMapObjectInstanceRemovedInvoker?.Invoke(this, new MapObjectInstanceEventArgs(instance));
                Destroy(instance.GameObject);
                _mapObjectInstances.Remove(instance);
            }
        }

        private void MapObjectManager_OnMapObjectAdded(object sender, MapObjectEventArgs e)
        {
            // The guide unit's controller, if there is one, supplies the facing used for the new
            // visual.
            UnitController guideUnitController = _unitManagerComponent.GetUnitControllerByUnit(e.MapObject.GuideUnit);
            GameObject go = CreateVisualMapObject(e.MapObject, guideUnitController);
            MapObjectInstance instance = new MapObjectInstance { MapObject = e.MapObject, GameObject = go };
            _mapObjectInstances.Add(instance);
            // Raised after the instance is in the list, so handlers can already find it through
            // GetMapObjectInstances.
            OnMapObjectInstanceAddedInvoker?.Invoke(this, new MapObjectInstanceEventArgs(instance));
        }

        /// <summary>
        /// Builds an unparented visual for a map object and returns a new root that holds it,
        /// already positioned, rotated and parented under this component. Can throw outside the
        /// editor when the name matches no template.
        /// </summary>
        public GameObject CreateVisualMapObject(MapObject mapObject, UnitController guideUnitController = null)
        {
            string name = "";
            GameObject go = null;
            ScriptableObjects.MapObjectTemplate template;
            // Names of the form "_wreck_" plus a unit name are shown as that unit's wreck instead
            // of a template.
            if (mapObject.Name.StartsWith("_wreck_"))
            {
                // Removes every occurrence of the prefix, so "_wreck_Tank" gives "Tank".
                string unitName = mapObject.Name.Replace("_wreck_", "");
                go = _unitManagerComponent.CreateWreck(unitName);
                if (go == null)
                {
                    Logger.Log("Wreck for unit " + unitName + " is missing", LogLevel.Warning);
                    // With no wreck available, an inactive dummy stands in so a root object still
                    // exists for the instance list.
                    go = Instantiate(DummyPrefab.gameObject) as GameObject;
                    go.SetActive(false);
                }
                else
                {
                    go.transform.RotateAround(Vector3.left, Mathf.PI / 2);
                    go.SetActive(true);
                }
                name = "Wreck";
            }
            else
            {
                // May return an editor-made dummy template or throw KeyNotFoundException; see
                // GetMapObjectTemplateByTypename.
                template = GetMapObjectTemplateByTypename(mapObject.Name);
                go = Instantiate(template.GameObject) as GameObject;
                name = template.Name;
            }

            // Grid texture parameters are set on the shared material, so every object using that
            // material is affected.
            if (go.renderer != null)
            {
                if (go.renderer.sharedMaterial != null)
                {
                    go.renderer.sharedMaterial.SetTextureOffset("_GridTex",new Vector2(-0.005f,-.035f));
                    go.renderer.sharedMaterial.SetTextureScale("_GridTex", new Vector2(1f / 3f, HEX_HEIGHT));
                }
                else
                {
                    Debug.LogWarning("Can't set grid texture parameters on " + go.name +
                                     ", sharedMaterial seems to be null.");
                }
            }

            // The root carries the position and rotation; the visual keeps its own transform as a
            // child.
            GameObject mapObjectRoot = new GameObject(name);
            go.transform.parent = mapObjectRoot.transform;
            mapObjectRoot.transform.parent = transform;

            Vector3 spawnPosition = _unitManagerComponent.GetScenePositionOfField(mapObject.Position);
            // Only the horizontal position is taken from the field; height is forced to ground
            // level.
            spawnPosition.y = 0;
            mapObjectRoot.transform.localPosition = spawnPosition; 
            // With a guide unit, its yaw in degrees is converted to radians; otherwise each
            // Direction step turns by π/3, so Direction 2 gives 2π/3.
            mapObjectRoot.transform.RotateAround(Vector3.left, -Mathf.PI / 2);

            // setting spawn drection to the guide unit dirction or to unset direction
            if (guideUnitController == null)
                mapObjectRoot.transform.RotateAround(Vector3.up, (int) mapObject.Direction*Mathf.PI/3);
            else
                mapObjectRoot.transform.RotateAround(Vector3.up, guideUnitController.transform.eulerAngles.y*Mathf.PI/180);

            // Animators on the new visual start disabled.
            var animators = mapObjectRoot.GetComponentsInChildren<Animator>();
            foreach(var animator  in animators)
                animator.enabled = false;
            
            return mapObjectRoot;
        }

        /// <summary>
        /// Gibt ein MapObject Template zurück.
        /// </summary>
        /// <param name="typeName">Name des Templates</param>
        /// <returns></returns>
        private ScriptableObjects.MapObjectTemplate GetMapObjectTemplateByTypename(string typeName)
        {
            //gibt es das im dictionary?
            //ansonsten: Dummy
            if (_templates.ContainsKey(typeName))
            {
                return _templates[typeName];
            }
            else
            {
                // Unknown names: in the editor a dummy template is created, cached and saved as an
                // asset so later lookups find it; in a player build the lookup throws.
                Debug.LogWarning("MapObjectTemplate " + typeName + " not found.");
                // create map object if it doesn't exist in game
                // only in editor mode
                if (Application.isEditor)
                {
                    Debug.LogWarning("GetMapObjectTemplateByTypename "+typeName);
                    var mapObjectTemplate = ScriptableObject.CreateInstance<ScriptableObjects.MapObjectTemplate>();
                    mapObjectTemplate.Name = typeName;
                    mapObjectTemplate.GameObject = DummyPrefab;
                    _templates[typeName] = mapObjectTemplate;

                    // The asset is written under Resources/Mapobjects, while LoadTemplates loads
                    // from "MapObjects".
                    var path = "Assets/Resources/Mapobjects/MapObject_" + typeName + ".asset";
                    GameApp.Editor.UnityEditor.CreateAsset(mapObjectTemplate, path);
                    GameApp.Editor.UnityEditor.SetDirty(mapObjectTemplate);
                    return mapObjectTemplate;
                }
                else
                {
                    throw new KeyNotFoundException("unit type " + typeName + " unknown");
                }
            }
        }

        /// <summary>
        /// Laden der UnitTypen
        /// </summary>
        private void LoadTemplates()
        {
            //laden aus Resourcen
            _templates = new Dictionary<string, ScriptableObjects.MapObjectTemplate>();
            // Loads every MapObjectTemplate under a Resources folder named MapObjects; entries
            // that are null or have no Name are skipped, and a later duplicate Name replaces an
            // earlier one.
            var templates = UnityEngine.Resources.LoadAll("MapObjects", typeof(ScriptableObjects.MapObjectTemplate));
            foreach (ScriptableObjects.MapObjectTemplate template in templates)
            {
                if (template == null)
                    continue;
                if(template.Name!=null)
                    _templates[template.Name] = template;
            }
        }

        private void OnViewChanged(object sender, EventArgs e)
        {
            CheckVisibilities();
        }

        private void Visibility_OnVisiblityChanged(object sender, EventArgs e)
        {
            CheckVisibilities();
        }

        /// <summary>
        /// Runs on every view or visibility change and walks all direct children of this transform,
        /// which are the map object roots.
        /// </summary>
        private void CheckVisibilities()
        {
            // With no current visibility layer every root is hidden, unless showAll overrides it.
            var hideAll = Game.Map.Visibility.CurrentLayer == null;
            Rectangle2D visibleRect = _view.GetVisibleArea();
            // Widens the visible area by three fields on each side, so objects just off screen are
            // already active when scrolled into view.
            visibleRect.ApplyMargin(3, 3);

            foreach (Transform tr in transform)
            {
                if(showAll)
                    tr.gameObject.SetActive(true);
                else if (hideAll)
                    tr.gameObject.SetActive(false);
                else
                {
                    // Uses the root's world position converted to hex coordinates.
                    var hex = HexGrid.WorldToHex(tr.transform.position, GameComponent.HexEdge);
                    tr.gameObject.SetActive(visibleRect.Contains(hex.X, hex.Y));
                }
            }
        }
    }
}
