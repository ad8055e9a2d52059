/*
 * Mirrors the game core's units in the Unity scene as prefab instances, each with a UnitController
 * and HUD, and keeps their visuals in step with core events. Handlers subscribed in
 * InitializeComponent react to unit, visibility, view and turn events. Newly added units are only
 * queued, and UpdateComponent builds them in batches; GetUnitControllerByUnit builds a
 * still-queued unit on demand. The component also tracks the selected and hovered units, drives
 * the range and highlight overlays, fades units that stand near moving or static fade sources,
 * counts busy units, and moves dead units into a corpse node that sinks them away.
 * InitializeComponent must succeed before anything else runs, and DeinitializeComponent removes
 * the same subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;
using GalsaNia.BW.Game.Unity.Components.Projectiles;
using GalsaNia.BW.Game.Unity.ScriptableObjects;
using GalsaNia.BW.Game.Unity.Terrain;
using GalsaNia.BW.Game.Unity.Extensions;
using GalsaNia.BW.Game.Unity.Rendering;
using GalsaNia.BW.Game.Core.Highlights;
using Logger = GalsaNia.BW.Game.Core.Utils.Logger;
using LogLevel = GalsaNia.BW.Game.Core.Utils.LogLevel;
using Object = UnityEngine.Object;

using Pixelpracht.Geometry2D;
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Unity.Components
{
	[AddComponentMenu("GalsaNia/Battleworlds/Unit Manager")]
    public class UnitManagerComponent : GameComponent
	{        
        /// <summary>
        /// Set in InitializeComponent; supplies field positions, water level, normals and visual
        /// grounds for the placement helpers below.
        /// </summary>
        private TerrainRenderComponent _terrain = null;
        private BridgeRenderComponent _bridges = null;
        private GameViewComponent _view = null;
                
        /// <summary>
        /// Kept as core units, not controllers, and resolved to a controller on each use; both
        /// references are cleared in UnitManager_OnUnitRemoved when their unit goes away.
        /// </summary>
        private Unit _selectedUnit;
        private Unit _hoveredUnit;
        /// <summary>
        /// Units announced by OnUnitAdded but not yet built; UpdateComponent drains it in batches,
        /// GetUnitControllerByUnit pulls single units out early, and IsLoadingComplete stays false
        /// while it holds any unit.
        /// </summary>
        private Queue<Unit> _unitsToAdd; 
        /// <summary>
        /// Stays null until the first SetUnitBusy call creates it, which is why HasBusyUnits and
        /// DestructionComplete check for null.
        /// </summary>
        private HashSet<UnitController> _busyUnits;
        /// <summary>
        /// Only raises the flag; UpdateComponent runs the actual pass next frame, so several
        /// requests in one frame cost a single UpdateVisibilities call.
        /// </summary>
        public void ForceVisibilityUpdate()
        {
            forceVisibilityUpdate = true;
        }

        public TerrainRenderComponent Terrain
        {
            get { return _terrain; }
        }

        /// <summary>
        /// Rebuilt from the full unit and map object lists after spawns, orders, removals and
        /// highlight changes; the last argument passed is always the inverted highlight flag.
        /// </summary>
        private Core.Highlights.UnitOverlay unitOverlay;        
        /// <summary>
        /// Cleared and redrawn only by ShowUnitRanges.
        /// </summary>
        private Core.Highlights.AttackRangeOverlay globalRangeOverlay;
        private bool unitHighlightActive;
        public bool UnitHighlightActive
        {
            get{ return unitHighlightActive;}
        }
        public bool ShowUnitRangeState
        {
            get { return _showUnitRangeState; }
        }
        /// <summary>
        /// Last state handed to ShowUnitRanges, reapplied after deaths, removals, visualized orders
        /// and turn starts so the range display survives those redraws.
        /// </summary>
        private bool _showUnitRangeState = false;

        /// <summary>
        /// Texture, die für alle HUDs benutzt werden soll
        /// </summary>
        public Texture2D HUDTexture;

        /// <summary>
        /// Prefab für die HUD (Kugeln über den Einheiten etc.)
        /// </summary>
        public GameObject UnitHUDPrefab;

        /// <summary>
        /// Die Transform für den Elternknoten aller HUDs
        /// </summary>
        public Transform HUDParent;

        /// <summary>
        /// Nodeen für die Wracks
        /// </summary>
        public Transform CorpseNode;

        public Color[] UnitColors;
        /// <summary>
        /// When true, units get a scene object but no UnitController or HUD, so
        /// GetUnitControllerByUnit finds nothing for them.
        /// </summary>
        public bool createVisualsOnly = false;
        /// <summary>
        /// One-shot switch: UpdateComponent resets it to false and then recolours every unit with
        /// its team entry from UnitColors.
        /// </summary>
        public bool ApplyDebugColors = false;
        public float UnitScale = 1.0f;
        public float HUDScale = 1.0f;
        public Material TrailMaterial;


        private bool forceVisibilityUpdate = false;
        /// <summary>
        /// Filled by LoadEffects keyed by asset name; ApplyEffects looks the fire prefabs up here,
        /// so they have to be present in the loaded Effects resources.
        /// </summary>
        private Dictionary<string, Object> effects;
        /// <summary>
        /// Snapshot of all UnitControllers below this object, rebuilt after each spawn batch and
        /// each on-demand build; it is null before the first spawn and after DeinitializeComponent,
        /// which every loop over it checks.
        /// </summary>
        private UnitController[] controllers;
        /// <summary>
        /// ApplyEffects reads object names of the form "&amp;" + attachment type + "_" + effect
        /// type and matches the parts against these constants; for example "&amp;effect_fireBig"
        /// gets the Effect_Fire_Big prefab.
        /// </summary>
        private const string ATTACHMENT_TYPE_EFFECT = "effect";
        private const string EFFECT_TYPE_FIRE = "fireSmall";
        private const string EFFECT_TYPE_FIRE_BIG = "fireBig";
        private const string PREFAB_EFFECT_FIRE = "Effect_Fire";
        private const string PREFAB_EFFECT_FIRE_BIG = "Effect_Fire_Big";

        /// <summary>
        /// Controllers switched to dynamic by SetUnitDynamic; UpdateFadedUnits fades units on and
        /// around their current hexes.
        /// </summary>
        public List<UnitController> _fadeSources = new List<UnitController>();
        /// <summary>
        /// Controllers currently drawn below their maximum transparency, remembered so they can be
        /// restored once no source is near.
        /// </summary>
        private HashSet<UnitController> _fadedUnits = new HashSet<UnitController>();

        /// <summary>
        /// Core unit to controller lookup, written in addControllers and cleared per unit in
        /// DestructionComplete.
        /// </summary>
        private Dictionary<Unit, UnitController> _unitControllerOfUnit = new Dictionary<Unit, UnitController>();

        /// <summary>
        /// True while _staticFadeSources has entries, letting the per-frame fade code skip the
        /// dictionary work entirely.
        /// </summary>
        private bool _hasStaticFadeSources = false;
        /// <summary>
        /// For each target controller, the world positions that fade it; unlike _fadeSources these
        /// stay until RemoveStaticFadeSources drops the target.
        /// </summary>
        private Dictionary<UnitController, HashSet<Vector3>> _staticFadeSources = new Dictionary<UnitController, HashSet<Vector3>>();
        
        /// <summary>
        /// Konstruktor
        /// </summary>
        public UnitManagerComponent()                
        {
           // The queue exists from construction, so IsLoadingComplete and OnUnitAdded can be used
           // before InitializeComponent runs.
           this._unitsToAdd = new Queue<Unit>();
           unitHighlightActive = false;
        }

        /// <summary>
        /// Returns false before subscribing to any event when one of the three required components
        /// is missing; the two overlays are created only after all subscriptions succeed.
        /// </summary>
        public override bool InitializeComponent()
        {
            LoadEffects();
            _terrain = GameApp.Components.Find<TerrainRenderComponent>();
            _bridges = GameApp.Components.Find<BridgeRenderComponent>();
            _view = GameApp.Components.Find<GameViewComponent>();

            if (_terrain == null || _bridges == null || _view == null)
            {
                return false;
            }

            // Alle Events registrieren
            this.Game.Units.OnUnitChangedTeam += this.UnitManager_OnUnitChanged;

            this.Game.Map.Units.OnAreaChanged += this.Units_OnAreaChanged;
            
            this.Game.Units.OnUnitAdded += this.UnitManager_OnUnitAdded;
            this.Game.Units.OnUnitRemoved += this.UnitManager_OnUnitRemoved;
            this.Game.Units.OnUnitSelected += this.UnitManager_OnUnitSelected;
            this.Game.Units.OnUnitHighlighted += this.UnitManager_OnUnitHighlighted;

            this.Game.Map.Visibility.CurrentVisiblityChanged += this.Visibility_CurrentVisiblityChanged;
            
            this.Game.Units.OnUnitOrderVisualized += this.Units_OnUnitOrderVisualized;
            this.Game.Units.OnUnitOrderReceived += this.Units_OnUnitOrderReceived;
            this.Game.Units.FocusOnUnit += this.Units_FocusOnUnit;
            this.Game.Units.OnUnitDied += this.Units_OnUnitDied;
            this.Game.Units.OnUnitChangedDisplayedStatus += this.Units_OnUnitChangedDisplayedStatus;
            this.Game.Units.OnUnitHiddenChanged += this.Units_OnUnitHiddenChanged;
            
          
            _view.ViewChanged += this.View_OnViewChanged;

            this.Game.Processor.TurnStarted += this.OnTurnStarted;
            this.Game.Processor.TurnEnded += this.OnTurnEnded;
            unitOverlay = new Core.Highlights.UnitOverlay(this.Game.Map.Highlights, this.Game.Map.Visibility);
            globalRangeOverlay = new Core.Highlights.AttackRangeOverlay(this.Game.Map.Highlights, this.Game.Map.Visibility);
            return true;
        }

        /// <summary>
        /// Lets the controller play the death visuals first, then redraws ranges and highlights
        /// from the stored states so the overlays are rebuilt from the current unit list.
        /// </summary>
        private void Units_OnUnitDied(object sender, DieEventArgs e)
        {
            GetUnitControllerByUnit(e.Unit).VisualizeDead();
            ShowUnitRanges(ShowUnitRangeState);
            SetHightlight(UnitHighlightActive);
        }

        /// <summary>
        /// Defers the work to the forceVisibilityUpdate flag instead of updating at once.
        /// </summary>
        private void Units_OnUnitChangedDisplayedStatus(object sender, Core.Units.UnitEventArgs.UnitEventArgs e)
        {
            forceVisibilityUpdate = true;
        }

        /// <summary>
        /// Redraws the unit overlay as soon as an order arrives, before it is visualized.
        /// </summary>
        private void Units_OnUnitOrderReceived(object sender, Core.Units.UnitEventArgs.UnitEventArgs e)
        {
            unitOverlay.ShowUnitHighlights(this.Game.Units.GetUnits(),this.Game.MapObjects.GetMapObjects(), this, !unitHighlightActive);
        }

        /// <summary>
        /// Unlike the order-received handler, this one also redraws attack ranges, since a
        /// visualized order can change where a unit stands.
        /// </summary>
        private void Units_OnUnitOrderVisualized(object sender, Core.Units.UnitEventArgs.UnitEventArgs e)
        {
            unitOverlay.ShowUnitHighlights(this.Game.Units.GetUnits(), this.Game.MapObjects.GetMapObjects(), this, !unitHighlightActive);
            ShowUnitRanges(_showUnitRangeState);
        }

        /// <summary>
        /// Re-evaluates only this unit's fade, because being hidden lowers its maximum transparency
        /// from 1.0 to 0.5 in UpdateFadedUnit.
        /// </summary>
        private void Units_OnUnitHiddenChanged(object sender, HiddenEventArgs e)
        {
            UpdateFadedUnit(GetUnitControllerByUnit(e.Unit).transform);
        }

        /// <summary>
        /// Unsubscribes exactly the handlers InitializeComponent added and clears the unit overlay;
        /// nulling controllers makes the update, visibility and turn loops return early from then
        /// on.
        /// </summary>
        public override void DeinitializeComponent()
        {
            base.DeinitializeComponent();
            _terrain = null;
            _bridges = null;
            
            //Events deregistrieren
            this.Game.Units.OnUnitChangedTeam -= this.UnitManager_OnUnitChanged;

            this.Game.Map.Units.OnAreaChanged -= this.Units_OnAreaChanged;

            this.Game.Units.OnUnitAdded -= this.UnitManager_OnUnitAdded;
            this.Game.Units.OnUnitRemoved -= this.UnitManager_OnUnitRemoved;
            this.Game.Units.OnUnitSelected -= this.UnitManager_OnUnitSelected;
            this.Game.Units.OnUnitHighlighted -= this.UnitManager_OnUnitHighlighted;
            this.Game.Map.Visibility.CurrentVisiblityChanged -= this.Visibility_CurrentVisiblityChanged;
            
            this.Game.Units.OnUnitOrderVisualized -= this.Units_OnUnitOrderVisualized;
            this.Game.Units.OnUnitOrderReceived -= this.Units_OnUnitOrderReceived;
            this.Game.Units.FocusOnUnit -= this.Units_FocusOnUnit;
            this.Game.Units.OnUnitDied -= this.Units_OnUnitDied;
            this.Game.Units.OnUnitChangedDisplayedStatus -= this.Units_OnUnitChangedDisplayedStatus;
            this.Game.Units.OnUnitHiddenChanged -= this.Units_OnUnitHiddenChanged;
            _view.ViewChanged -= this.View_OnViewChanged;
            

            // Markierungen entfernen
            unitOverlay.Clear(HighlightSet.Behavior.Instant);

            //Controller entfernen
            controllers = null;
        }

        /// <summary>
        /// Loads every asset under the Effects resources folder keyed by its name; Dictionary.Add
        /// throws ArgumentException if two assets share a name.
        /// </summary>
        private void LoadEffects()
        {
            effects = new Dictionary<string, Object>();
            Object[] effectsTemp = null;

            effectsTemp = UnityEngine.Resources.LoadAll("Effects");

            foreach (Object effect in effectsTemp)
            {
                effects.Add(effect.name, effect);
            }
        }

        private void Units_OnAreaChanged(object sender, Core.AreaChangeEventArgs e)
        {
        }

        /// <summary>
        /// Wraps the hex in a one-element path at index 0 with swimming off, so no water lift is
        /// applied; both neighbour indices fall out of range and count as bridge fields, so a
        /// street hex below height zero is always raised onto the bridge.
        /// </summary>
        public Vector3 GetScenePositionOfField(GalsaNia.BW.Game.Core.Hex hex)
        {
            bool temp;
            return GetScenePositionOfField(new Core.Hex[] { hex }, 0, out temp, false);
        }

        /// <summary>
        /// Path overload with swimming on; the belowBridge result is discarded.
        /// </summary>
        public Vector3 GetScenePositionOfField(Core.Hex[] pathHexes, int index)
        {
            bool belowBridge;
            return GetScenePositionOfField(pathHexes, index, out belowBridge);
        }

        /// <summary>
        /// Example: a street hex at y = -2 whose path neighbours are both in range and not streets
        /// keeps belowBridge true and its terrain height (a unit passing under a bridge); if either
        /// neighbour is a street or outside the path, it becomes a bridge crossing and the bridges
        /// component sets the height. Otherwise, when swimming, a field below the water level is
        /// raised to the water surface.
        /// </summary>
        public Vector3 GetScenePositionOfField(Core.Hex[] pathHexes, int index, out bool belowBridge, bool swimming = true)
        {
            var waterLevel = _terrain.GetWaterLevel();
            var hex = pathHexes[index];
            var result = _terrain.GetScenePositionOfField(hex);
            belowBridge = result.y < 0 && IsBridgeField(pathHexes, index);

            if (belowBridge &&
                (IsBridgeField(pathHexes, index - 1) ||
                IsBridgeField(pathHexes, index + 1)))
            {
                belowBridge = false;
                _bridges.ModifyGroundHeight(hex, ref result.y);
            }
            else if (swimming && waterLevel > result.y)
            {
                result.y = waterLevel;
            }

            return result;
        }

        /// <summary>
        /// Street fields, bridges included, use a straight up normal so units on them stand level
        /// instead of following the terrain slope.
        /// </summary>
        public Vector3 GetSceneNormalOfField(Core.Hex hex)
        {
            return this.Game.Map.Streets[hex] > 0 ? Vector3.up : _terrain.GetNormalOfField(hex);
        }
        
        /// <summary>
        /// Indices outside the path count as bridge fields, so the first and last path hexes are
        /// treated as joined to a bridge on their open side.
        /// </summary>
        private bool IsBridgeField(Core.Hex[] pathHexes, int index)
        {
            return index < pathHexes.Length && index >= 0 ? this.Game.Map.Streets[pathHexes[index]] > 0 : true;
        }
        
        /// <summary>
        /// Returns the ground definition's minimap colour with its alpha set to the ground's dust
        /// strength.
        /// </summary>
        public Color GetDustColorOfField(GalsaNia.BW.Game.Core.Hex pos)
        {
            var def = this.Game.Map.Grounds.GetGroundDefinitionOfField(pos);
            var ground = _terrain.GetVisualGround(def.MapID);
            var d = def.DustStrength*100;
            var col = def.MinimapColor;
            return new Pixelpracht.Drawing.Color(def.MinimapColor){Alpha = def.DustStrength}.ToUnityColor();;
        }
        

        /// <summary>
        /// Updatet die Visibiliäten aller Einheiten neu
        /// </summary>
        public void UpdateVisibilities()
        {
            // For each non-null controller, refreshes its on-screen state against the current view
            // area and its visibility with hidden units treated as not visible.
            if (this.controllers == null)
            {
                return;
            }

            // Fetched once and shared by all controllers in this pass.
            Rectangle2D viewArea = _view.GetVisibleArea();
            for (int count = this.controllers.Length, i = 0; i < count; i++)
            {
                UnitController controller = this.controllers[i];
                if (controller != null)
                {
                    controller.UpdateOnScreen(viewArea);
                    controller.VisibilityUpdate(this.IsVisible(controller.GetUnit(), false));
                }
            }
        }

        private void View_OnViewChanged(object sender, EventArgs e)
        {
            UpdateVisibilities();
        }

        /// <summary>
        /// Notifies each controller of the turn change, then reapplies the stored range and
        /// highlight states for the new current player.
        /// </summary>
        private void OnTurnStarted(object sender, GameProcessorEventArgs e)
        {
            if (this.controllers == null)
            {
                return;
            }

            for(int count = this.controllers.Length, i = 0; i < count; i++)
            {
                UnitController controller = this.controllers[i];
                if (controller != null)
                {
                    controller.TurnChanged();
                }
            }
            ShowUnitRanges(ShowUnitRangeState);
            SetHightlight(UnitHighlightActive);
        }

        /// <summary>
        /// Same controller notification as OnTurnStarted, but the overlays are not redrawn here.
        /// </summary>
        private void OnTurnEnded(object sender, PlayerEventArgs e)
        {
            if (this.controllers == null)
            {
                return;
            }

            for (int count = this.controllers.Length, i = 0; i < count; i++)
            {
                UnitController controller = this.controllers[i];
                if (controller != null)
                {
                    controller.TurnChanged();
                }
            }
        }

        private void Visibility_CurrentVisiblityChanged(object sender, EventArgs e)
        {
            this.UpdateVisibilities();
        }

        /// <summary>
        /// Checks in order: on map, a current visibility layer exists, the unit's field is visible
        /// in that layer, the unit is displayed, and, unless ignoreHidden is set, the unit is not
        /// hidden from the layer's team. A null unit is never visible.
        /// </summary>
        public bool IsVisible(Unit unit, bool ignoreHidden)
        {
            if (unit != null)
            {
                if (!unit.Placement.IsOnMap)
                {
                    return false;
                }

                if (this.Game.Map.Visibility.CurrentLayer == null)
                {
                    return false;
                }

                if (!this.Game.Map.Visibility.CurrentLayer.IsVisible(unit.Placement.Position))
                {
                    return false;
                }

                if (!unit.Displayed)
                {
                    return false;
                }

                // With ignoreHidden set, a hidden unit on a visible field still counts as visible.
                if (ignoreHidden)
                {
                    return true;
                }

                if (unit.IsHiddenFor(this.Game.Map.Visibility.CurrentLayer.Team))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the hover mark from the old unit to the new one (null clears it) and tells the
        /// selected unit's controller what is now hovered.
        /// </summary>
        private void UnitManager_OnUnitHighlighted(object sender, UnitEventArgs e)
        {
            if (_hoveredUnit != null)
            {
                UnitController controller = GetUnitControllerByUnit(_hoveredUnit);
                if (controller != null) controller.SetHovered(false);
            }

            _hoveredUnit = e.Unit;

            if (_hoveredUnit != null)
            {
                UnitController controller = GetUnitControllerByUnit(_hoveredUnit);
                if (controller != null) controller.SetHovered(true);
            }

            if (_selectedUnit != null)
            {
                UnitController controller = GetUnitControllerByUnit(_selectedUnit);
                if (controller != null) controller.SetHoveredUnit(_hoveredUnit);
            }
        }

        /// <summary>
        /// Clears the selection mark on the previous unit, selects the new one and passes it the
        /// current hover so its display matches at once; a null unit just deselects.
        /// </summary>
        private void UnitManager_OnUnitSelected(object sender, UnitEventArgs e)
        {
            UnitController controller = GetUnitControllerByUnit(_selectedUnit);
            if (controller != null)
            {
                controller.SetSelected(false);
            }

            _selectedUnit = e.Unit;

            controller = GetUnitControllerByUnit(_selectedUnit);
            if (controller != null)
            {
                controller.SetSelected(true);
                controller.SetHoveredUnit(_hoveredUnit);
            }
            if (GameApp.Mode == GameApplication.ApplicationMode.Debug)
            {
                if (Input.GetKey(KeyCode.X) && Input.GetKey(KeyCode.H))
                {
                    if (_selectedUnit != null && _selectedUnit.Manager != null)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Always clears the old ranges first, so calling with false hides them and calling with
        /// true redraws them for all units from scratch.
        /// </summary>
        public void ShowUnitRanges(bool state)
        {
            _showUnitRangeState = state;
            globalRangeOverlay.Clear(HighlightSet.Behavior.Instant);
            if (state)
            {
                var units = this.Game.Units.GetUnits();
                globalRangeOverlay.ShowAttackRanges( units);
            }
        }
            #region Highlight
            /// <summary>
            /// Setzt den Highlight State auf einen Wert, prüft diesen aber nicht auf gültikeit für den aktuellen Spieler!
            /// </summary>
            public void SetHightlight(bool state)
            {

                // Stores the state without checking it, sends the matching trigger event, and
                // toggles highlights on the unit objects directly below this transform, where
                // addGameObject parents them.
                unitHighlightActive = state;
                if (state)
                {
                    // Event senden
                    this.Game.Triggers.SendEvent("_unit_highlight_on");

                    // Units auf visibility prüfen
                    if (this.Game.Processor.CurrentPlayer != null)
                    {
                        // Only units of the current perspective team are highlighted, and only
                        // while a current player exists; switching off clears every unit.
                        var perspectiveTeam = this.Game.Map.Visibility.CurrentPerspectiveTeam;
                        foreach (Transform unitTransform in base.transform)
                        {
                            UnitController controller = unitTransform.GetComponent<UnitController>();
                            if (controller != null)
                            {
                                Unit unit = controller.GetUnit();
                                if (unit != null && unit.Team == perspectiveTeam) controller.SetHighlighted(true);
                            }
                        }
                    }
                    
                }
                else
                {
                    this.Game.Triggers.SendEvent("_unit_highlight_off");
                    foreach (Transform unitTransform in base.transform)
                    {
                        UnitController controller = unitTransform.GetComponent<UnitController>();
                        if (controller != null)
                        {
                            // Nur unhighlighten
                            controller.SetHighlighted(false);
                        }
                    }
                }
                // Runs in both branches so the overlay always follows the new flag.
                unitOverlay.ShowUnitHighlights(this.Game.Units.GetUnits(), this.Game.MapObjects.GetMapObjects(), this, !unitHighlightActive);
            }
            #endregion

            #region CreateVisualUnit
            /// <summary>
            /// per TemplateName einen Zerstörten Fahrzeug Prefab erzeugen
            /// </summary>
            public GameObject CreateWreck(string templateName)
            {
                // Finds the first direct child tagged Wreck in the template's prefab, spawns it
                // through FX.Spawn, starts the legacy animation on any child named explosion and
                // attaches marker effects; returns null when the prefab is missing or has no Wreck
                // child.
                Logger.Log("Creating Wreck....", LogLevel.Log);
                VisualUnit visual = this.GetVisualUnitByTypename(templateName);
                GameObject go = visual.Prefab;

                if (go != null)
                {
                    // OBS! Tag=Wreck aber den ersten Child des Wreck-Prefabs unnamed spawnen, da im ProjectileTrail-comp beim animator auf den ersten Child des Objects zugeriffen wird
                    foreach (Transform subchild in go.transform) {
                        if (subchild.gameObject.CompareTag("Wreck"))
                        {
                            
							GameObject wreck = FX.Spawn(subchild.gameObject);

                            foreach (Transform wreckChild in wreck.transform)
                            {
                                if (wreckChild.name == "explosion")
                                {
									wreckChild.animation.Play();
                                }
                            }
							ApplyEffects(wreck);
							return wreck;                            
                        }
                    }  
                }

                return null;
            }

            /// <summary>
            /// Walks the hierarchy depth first, children before the object itself, so an effect
            /// attached here is not visited again by the same walk.
            /// </summary>
            public void ApplyEffects(GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform)
                {
                    ApplyEffects(child.gameObject);
                }
                string name = gameObject.name;

                // Only names beginning with '&' are effect markers; all others are left untouched.
                if (name.IndexOf('&') != 0)
                {
                    return;
                }

                // Example: "&effect_fireSmall" becomes "effect_fireSmall" and splits into "effect"
                // and "fireSmall", selecting the Effect_Fire prefab.
                string[] attachment = name.Substring(1).Split('_');
                GameObject effect = null;

                switch (attachment[0])
                {
                    case ATTACHMENT_TYPE_EFFECT:
                        switch (attachment[1])
                        {
                            case EFFECT_TYPE_FIRE:
                                effect = FX.Spawn(effects[PREFAB_EFFECT_FIRE] as GameObject);
                                break;
                            case EFFECT_TYPE_FIRE_BIG:
                                effect = FX.Spawn(effects[PREFAB_EFFECT_FIRE_BIG] as GameObject);
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }

                // Unknown attachment or effect types leave effect null and nothing is attached.
                if (effect == null)
                {
                    return;
                }

                // Zero local position and rotation pin the effect exactly on the marker object.
                effect.transform.parent = gameObject.transform;
                effect.transform.localRotation = Quaternion.identity;
                effect.transform.localPosition = Vector3.zero;
            }

            /// <summary>
            /// Erzeugt ein Prefab aus einem UnitTemplate
            /// </summary>
            public GameObject CreateVisualUnit(UnitTemplate template, bool preview = false)
            {
                // GetVisualUnitByTypename throws outside the editor for an unknown visual
                // template; a visual without a prefab only logs a warning and returns null.
                VisualUnit visual = this.GetVisualUnitByTypename(template.VisualTemplate);
                GameObject go = visual.Prefab;

                if (go != null)
                {
                    GameObject unitGo = Instantiate(go) as GameObject;
                    // Preview instances get the visual's own scale and offsets instead of a map
                    // position.
                    if (preview)
                    {
                        unitGo.transform.localScale = Vector3.one * visual.PreviewScale;
                        unitGo.transform.localPosition = new Vector3(0f, visual.PreviewVerticalOffset, visual.PreviewHorizontalOffset);
                    }

                    return unitGo;
                }
                else
                {
                    Debug.LogWarning("No Prefab in Visual Unit of " + template.Name);
                    return null;
                }
            }            

            /// <summary>
            /// Erzeugt ein Prefab aus einer Einheit
            /// </summary>
            public GameObject CreateVisualUnit(Unit unit, bool preview = false)
            {
               // Builds the template's object and, for units on the map, turns it to the unit's
               // facing.
               GameObject result =  this.CreateVisualUnit(unit.Template, preview);

               if (result != null && unit.Placement.IsOnMap)
               {
                   // Each direction step is a sixth of a full turn (PI/3); direction 2, for
                   // example, rotates by 2PI/3, that is 120 degrees.
                   result.transform.RotateAround(Vector3.up, (int)unit.Placement.Direction * Mathf.PI / 3f);
                   // Previews keep their local preview offsets, so only real units are placed on
                   // the terrain.
                   if (_terrain != null && !preview)
                   {
                       result.transform.position = _terrain.GetScenePositionOfField(unit.Placement.Position);
                   }
               }

               return result;
            }

    #endregion

        public override bool IsLoadingComplete
        {
            get
            {
                // Loading counts as finished once every announced unit has been built.
                return _unitsToAdd.Count == 0;
            }
        }

        public override void UpdateComponent(float dt)
        {
            // The overlay is refreshed before the batch is built, from the core unit lists rather
            // than the scene objects.
            if (_unitsToAdd.Count > 0)
            {
                unitOverlay.ShowUnitHighlights(this.Game.Units.GetUnits(), this.Game.MapObjects.GetMapObjects(), this, !unitHighlightActive);
                int i = 0;
                // At most 100 units are built per frame: 250 queued units take three frames,
                // building 100, 100 and 50.
                while (_unitsToAdd.Count > 0 && i < 100)
                {
                    i++;
                    Unit unit = _unitsToAdd.Dequeue();

                    GameObject unitGo = CreateVisualUnit(unit, false);

                    addGameObject(unitGo);

                    // in LevelEditor sollen keine anderen Spielobjekte erzeugt werden
                    if (!createVisualsOnly) addControllers(unitGo, unit);
                }

                // The controller array is rebuilt after a batch is spawned (and after a unit is
                // built out of the queue). UpdateControllers and the visibility updates work from
                // this array, so new units join them from here on.
                controllers = GetComponentsInChildren<UnitController>();
            }

            // Fading runs every frame because fade sources move continuously.
            UpdateFadedUnits();

            if (_unitsToAdd.Count > 0) Debug.Log(_unitsToAdd.Count + " units left to spawn");

            if (ApplyDebugColors)
            {
                ApplyDebugColors = false;
                debugApplyColors();
            }

            // Corpses sink every frame independent of the visibility flag below.
            UpdateCorpses(dt);

            // Handles any ForceVisibilityUpdate or displayed-status change requested since the
            // last frame in one pass.
            if (forceVisibilityUpdate)
            {
                forceVisibilityUpdate = false;
                UpdateVisibilities();
            }

            // Runs last, so controllers see this frame's new units and visibility state.
            UpdateControllers(dt);
        }

        /// <summary>
        /// Single-unit variant of the batch in UpdateComponent; it returns null in visuals-only
        /// mode or when no prefab could be created.
        /// </summary>
        private UnitController CreateUnitGameObjectAndControllers(Core.Units.Unit unit)
        {
            GameObject unitGo = CreateVisualUnit(unit, false);

            addGameObject(unitGo);

            // in LevelEditor sollen keine anderen Spielobjekte erzeugt werden
            if (!createVisualsOnly) return addControllers(unitGo, unit);
            return null;
        }

        private void UpdateControllers(float dt)
        {
            if (controllers == null)
            {
                return;
            }

            for (int count = this.controllers.Length, i = 0; i < count; i++)
            {
                // Entries are not null-checked here, unlike the visibility and turn loops.
                controllers[i].ControllerUpdate();
            }
        }

        /// <summary>
        /// Each child of CorpseNode waits until its animation and its sound have both stopped, then
        /// sinks.
        /// </summary>
        private void UpdateCorpses(float dt)
        {
            foreach (Transform t in CorpseNode)
            {
                // Expects at least one AnimationSoundPlayer below each corpse, inactive ones
                // included, since element 0 is taken directly.
                AnimationSoundPlayer soundPlayer = t.gameObject.GetComponentsInChildren<AnimationSoundPlayer>(true)[0];
                if (!t.gameObject.animation.isPlaying && !soundPlayer.gameObject.audio.isPlaying)
                {
                    Vector3 pos = t.gameObject.transform.position;
                    // A corpse sinks 0.25 units per second and is destroyed at or below y = -13;
                    // one moved to y = -10 by VisualizeDead therefore takes 12 seconds to
                    // disappear.
                    if (pos.y <= -13) Destroy(t.gameObject);
                    else t.gameObject.transform.position = new Vector3(pos.x, pos.y - 0.25f * dt, pos.z);
                }
            }
        }

        /// <summary>
        /// Positions are kept in a set, so adding the same position twice for a target has no
        /// further effect.
        /// </summary>
        internal void AddStaticFadeSource(Vector3 pos, UnitController target)
        {
            if (!_staticFadeSources.ContainsKey(target)) _staticFadeSources[target] = new HashSet<Vector3>();
            _staticFadeSources[target].Add(pos);
            _hasStaticFadeSources = true;

        }

        /// <summary>
        /// Drops all positions for the target at once and lowers the shortcut flag when no target
        /// is left.
        /// </summary>
        internal void RemoveStaticFadeSources(UnitController target)
        {
            _staticFadeSources.Remove(target);
            if (!_staticFadeSources.Any())
            {
                _hasStaticFadeSources = false;
            }
        }


        /// <summary>
        /// Faded die Einheit im Bereich einer anderen Einheit aus
        /// </summary>
        /// <param name="unitTransform">Einheit, die gefaded werden soll.</param>
        public void UpdateFadedUnit(Transform unitTransform)
        {
            // Facilities, units off the map and controllers without a unit are never faded.
            UnitController controller = unitTransform.GetComponent<UnitController>();
            Unit unit = controller.GetUnit();

            // Nur für Units auf der Map durchführen
            if (unit == null || !unit.Placement.IsOnMap || unit.IsFacility())
            {
                return;
            }

            // Hidden units start from half transparency, so their fades run between 0.2 and 0.5.
            float maxTransparency = unit.IsHidden ? 0.5f : 1.0f;

            // Transparenz ermitteln
            float transparency = maxTransparency;
            // Faden für aktive Units
            foreach (UnitController source in _fadeSources)
            {
                // Each other dynamic source lowers the value to 0.75 times its distance, clamped
                // to between 0.2 and the current value. Example with a visible unit: a source 0.8
                // away gives 0.6; one 2.0 away gives 1.5, clamped back to 1.0, so no fade.
                if (source.transform != unitTransform)
                    transparency = Mathf.Clamp(0.75f * (source.transform.position - unitTransform.position).magnitude, 0.2f, transparency);
            }

            // Faden für statische Fade-Quellen
            if (_hasStaticFadeSources)
            {
                if (_staticFadeSources.ContainsKey(controller))
                {
                    // Static positions use a factor of 0.5, so they reach full opacity only at
                    // distance 2.0, against about 1.33 for dynamic sources.
                    foreach (Vector3 pos in _staticFadeSources[controller])
                        transparency = Mathf.Clamp(0.5f * (pos - unitTransform.position).magnitude, 0.2f, transparency);
                }
            }

            // Transparenz setzen
            if (Math.Abs(transparency - maxTransparency) < 0.001f && _fadedUnits.Contains(controller))
            {
                _fadedUnits.Remove(controller);
                controller.SetUnitTransparency(maxTransparency);
            }
            else if (transparency < maxTransparency)
            {
                _fadedUnits.Add(controller);
                // Remaps the value so the 0.2 floor becomes 2 * 0.2 - max: for a visible unit 0.6
                // becomes 0.2 and 0.2 becomes -0.6; for a hidden unit 0.3 becomes 0.1.
                controller.SetUnitTransparency(transparency * 2.0f - maxTransparency);
            }
        }

        /// <summary>
        /// Findet alle Einheiten, die von anderen, aktiven Einheiten verdeckt werden und faded diese aus.
        /// </summary>
        private void UpdateFadedUnits()
        {

            // Units in der Umgebung von aktiven Einheiten temporär ausfaden
            if (_fadeSources.Count > 0)
            {
                // Only the hex under each source and its neighbours are checked, not the whole
                // map.
                foreach (UnitController controller in _fadeSources)
                {
                    // Diese und umliegende Einheiten checken. Andere ignorieren.
                    Core.Hex hex = HexGrid.WorldToHex(controller.transform.position, 1.0f);
                    // HexGrid.WorldToHex uses a hex size of 1.0 to map the source's world position
                    // to its current field.
                    List<Core.Hex> hexes = new List<Core.Hex>(hex.Neighbours);
                    hexes.Add(hex);
                    foreach (Core.Hex elem in hexes)
                    {
                        Unit unit = GameApp.Game.Map.Units[elem];
                        if (unit != null)
                            UpdateFadedUnit(GetUnitControllerByUnit(unit).transform);
                    }
                }
            }

            // Aktivität aller ausgefadeten Units checken. Units nicht mehr ausfaden, wenn in Umgebung nicht mehr aktiv.
            UnitController[] currentlyFadedUnits = _fadedUnits.ToArray();
            // UpdateFadedUnit can remove entries from _fadedUnits, and changing a HashSet while it
            // is being enumerated throws, so the loop works on a copy.
            foreach (UnitController unitController in currentlyFadedUnits)
            {
                UpdateFadedUnit(unitController.transform);
            }


            // Statisch statisch ausgefadete Einheiten testen
            if (_hasStaticFadeSources)
            {
                // Static targets are re-evaluated every frame, even when no dynamic source is
                // near.
                foreach (UnitController unitController in _staticFadeSources.Keys)
                {
                    UpdateFadedUnit(unitController.transform);
                }
            }

        }

        // Einheit ist hinzugefügt worden
        private void UnitManager_OnUnitAdded(object sender, UnitEventArgs args)
        {
            // Only queued here; the scene object and controller are built later by UpdateComponent
            // or on demand by GetUnitControllerByUnit.
            Logger.Log("Unit " + args.Unit.ToString() + " added!", LogLevel.Log);

            // Einheit zur Erstellliste hinzufügen (damit die Szene aufgebaut ist)
            _unitsToAdd.Enqueue(args.Unit);
        }

        // Eigenschaft einer Einheit hat sich geändert
        private void UnitManager_OnUnitChanged(object sender, UnitChangedEventArgs e)
        {

            // Only the colour is refreshed on a team change; the unit keeps its controller and
            // scene object.
            Logger.Log("Unit " + e.Unit.ToString() + " changed!", LogLevel.Log);

            GetUnitControllerByUnit(e.Unit).UpdateUnitColor();
        }


        /// <summary>
        /// Puts every renderer of the unit into the UNITS render queue through its material and
        /// parents the object under this transform, which the highlight and debug loops rely on.
        /// </summary>
        private void addGameObject(GameObject unitGo)
        {
            if (unitGo != null)
            {
                Renderer[] rends = unitGo.GetComponentsInChildren<Renderer>();
                foreach (Renderer ren in rends)
                {
                    ren.material.renderQueue = (int)RenderQueue.UNITS;
                }

                // Gameobject parent setzen
                unitGo.transform.parent = transform;
            }
        }
        /// <summary>
        /// Attaches the controller and the UnitHUD, registers the controller for lookup and builds
        /// the on-screen HUD object; returns null when no scene object was created.
        /// </summary>
        private UnitController addControllers(GameObject unitGo, Unit unit)
        {
            // Visual-Template abholen für Scale
            VisualUnit visualUnit = this.GetVisualUnitByTypename(unit.Template.VisualTemplate);

            if (unitGo != null)
            {
                // Damit auf alle Einheiten zugegriffen werden kann (EventBus geht irgendwie nicht...)
                UnitController controller = unitGo.AddComponent<UnitController>();
                controller.Init(this, visualUnit, unit, UnitScale);
                _unitControllerOfUnit[unit] = controller;

                // Unterstes gameobject bekommt die HUD-Elemente
                // Hud-Script hinzufügen
                UnitHUD hud = unitGo.AddComponent<UnitHUD>();
                hud.HUDTexture = this.HUDTexture;
                hud.setUnit(unit);
                hud.scale = HUDScale;
                hud.HUDAnchor = null;
                foreach (Transform t in unitGo.transform)
                {
                    // Only direct children are searched; if several are named HUD_Anchor the last
                    // one wins, and with none the anchor stays null.
                    if (t.name == "HUD_Anchor") hud.HUDAnchor = t;
                }

                controller.HUD = hud;


                // HUD-Element erstellen
                GameObject hudGo = Instantiate(UnitHUDPrefab) as GameObject;
                Transform tr = hudGo.transform;
                tr.parent = this.HUDParent;
                tr.localPosition = Vector3.zero;
                tr.localRotation = Quaternion.identity;
                tr.localScale = Vector3.one;

                AbstractIngameUnitUI inGameUI = hudGo.GetComponentInChildren<AbstractIngameUnitUI>();
                if (inGameUI != null)
                {
                    inGameUI.SetTarget(unitGo.transform);
                    inGameUI.SetUnitManagerComponenent(this);
                    hud.SetIngameUnitUI(inGameUI);
                }
                // Sets the on-screen state at once, before the next visibility pass.
                controller.UpdateOnScreen(_view.GetVisibleArea());
                return controller;
            }
            return null;
        }

        /// <summary>
        /// Gibt die Farbe für eine Einheit zurück.
        /// </summary>
        /// <param name="team">Das Team, dessen Farbe ermittelt werden soll.</param>
        /// <returns>Die Farbe.</returns>
        public Color GetDebugUnitColor(int team)
        {
            // Teams outside the UnitColors array get Color's default value, transparent black.
            if (UnitColors.Length > team && team >= 0) return UnitColors[team];
            return new Color ();
        }

        public Color GetUnitColor(int team)
        {
            // Team 0, and any team without a player, is drawn in neutral grey.
            if (team == 0) return new Color(0.5f, 0.5f, 0.5f);

            Core.Game.Player player = this.Game.Processor.GetPlayer(team);
            if (player == null) return new Color(0.5f,0.5f,0.5f); 


            Pixelpracht.Drawing.Color c = player.Color;
            return new Color((float)c.Red, (float)c.Green, (float)c.Blue);
        }

        /// <summary>
        /// Unit wird als FocusUnit gesetzt.
        /// Bei Kampf soll Wiedergabe auf Unit fokusieren und kurz verweilen (und Kamera entsprechend folgen)
        /// </summary>
        private void Units_FocusOnUnit(object sender, Core.Units.UnitEventArgs.UnitEventArgs e)
        {
            // Centers the manual camera on the unit's field; a null unit leaves the camera as it
            // is.
            ManualCamMovement mov = GameApp.Components.Find<ManualCamMovement>();

            if (e.Unit != null) mov.CenterViewOn(_terrain.GetScenePositionOfField(e.Unit.Placement.Position));
        }

        // Einheit ist entfernt worden
        private void UnitManager_OnUnitRemoved(object sender, UnitEventArgs e)
        {
            // The selected unit's controller is told the hover is gone, so it no longer refers to
            // the removed unit.
            if (_hoveredUnit == e.Unit)
            {
                _hoveredUnit = null;

                if (_selectedUnit != null) GetUnitControllerByUnit(_selectedUnit).SetHoveredUnit(null);
            }

            if (_selectedUnit == e.Unit)
                _selectedUnit = null;

            // If the removed unit is still in the queue, this lookup builds it first, and it is
            // destroyed again below.
            UnitController controller = GetUnitControllerByUnit(e.Unit);
            if (controller != null)
            {
                UnitHUD unitHUD = controller.gameObject.GetComponent<UnitHUD>();
                unitHUD.setUnit(null);
                
                // Overlays and ranges are redrawn before the controller is destroyed.
                unitOverlay.ShowUnitHighlights(this.Game.Units.GetUnits(), this.Game.MapObjects.GetMapObjects(), this, !unitHighlightActive);
                ShowUnitRanges(ShowUnitRangeState);
                controller.Destroy();
            }
        }

        /// <summary>
        /// Recolours every unit object below this transform with its team's entry from UnitColors.
        /// </summary>
        private void debugApplyColors()
        {
            foreach (Transform unitTransform in base.transform)
            {
                UnitController controller = unitTransform.GetComponent<UnitController>();

                if (controller != null)
                {
                    controller.SetUnitColor(GetDebugUnitColor(controller.GetUnit().Team));
                }
            }
        }

        public UnitController GetUnitControllerByUnit(Unit unit)
        {
            // Null units give null without a log message.
            if (unit == null || transform == null) return null;
            if (_unitControllerOfUnit.ContainsKey(unit)) return _unitControllerOfUnit[unit];
            // A unit that is queued but not yet built is taken out of the queue, so the batch will
            // not build it a second time, and is built now; the controller array is then rebuilt
            // so the new controller joins the update loops.
            if (_unitsToAdd.Contains(unit))
            {
                removeFromUnitsToAdd(unit);
                UnitController controller = CreateUnitGameObjectAndControllers(unit);
                controllers = GetComponentsInChildren<UnitController>();
                return controller;
            }
            Logger.Log("Could not find unit controller of unit " + unit,LogLevel.Log);
            return null;
        }


        /// <summary>
        /// Rebuilds the queue without the unit, keeping the order of the rest; every copy of the
        /// unit is dropped.
        /// </summary>
        private void removeFromUnitsToAdd(Unit unit)
        {
            Queue<Unit> newUnitsToAdd = new Queue<Unit>();
            while (_unitsToAdd.Count>0)
            {
                Unit currentUnit = _unitsToAdd.Dequeue();
                if (currentUnit != unit) newUnitsToAdd.Enqueue(currentUnit);
            }
            _unitsToAdd = newUnitsToAdd;
        }
	
 
			
		/// <summary>
        /// Alle VisualUnits draufladen
        /// </summary>
            #region VisualUnits	
            /// <summary>
            /// VisualUnits
            /// </summary>
            public Dictionary<string, VisualUnit> VisualUnits { get; set; }

            /// <summary>
            /// Loads all VisualUnit assets under the Units resources folder keyed by unitname; a
            /// later asset with the same unitname replaces an earlier one.
            /// </summary>
            private void LoadVisualUnits()
            {
                VisualUnits = new Dictionary<string, VisualUnit>();
                // Laden aller Units
                Object[] units = UnityEngine.Resources.LoadAll("Units", typeof(VisualUnit));
                foreach (VisualUnit unit in units)
                {
                    VisualUnits[unit.unitname] = unit;
                }
            }

            /// <summary>
            /// Liefert ein VisualUnit Object. Sollte keines gefunden werden hier von auf jeden Fall ein neues Objekt erzeugt.
            /// </summary>
            private VisualUnit GetVisualUnitByTypename(string typeName)
            {
                // The asset table is loaded lazily on the first lookup.
                if (VisualUnits == null)
                {
                    LoadVisualUnits();
                }

                if (VisualUnits.ContainsKey(typeName))
                {
                    return VisualUnits[typeName];
                }
                else
                {
                    Debug.LogWarning("not found " + typeName);
                    // In the editor, an unknown type gets a new empty VisualUnit asset that is
                    // saved under the Units resources folder and cached, so the warning appears
                    // only once per type.
                    if (Application.isEditor)
                    {
                        Debug.LogWarning("GetvisualUnitByTypename " + typeName);

                        VisualUnit asset = VisualUnit.CreateInstance<VisualUnit>();
                        asset.unitname = typeName;
                        VisualUnits[typeName] = asset;

                        GameApp.Editor.UnityEditor.CreateAsset(asset, "Assets/Resources/Units/" + typeName + ".asset");
                        GameApp.Editor.UnityEditor.SetDirty(asset);

                        return asset;
                    }
                    else
                    {
                        // Outside the editor an unknown type stops creation with
                        // KeyNotFoundException.
                        throw new KeyNotFoundException("unit type " + typeName + " unknown");
                    }
                }
            }
            #endregion

        /// <summary>
        /// Dynamic units become fade sources for UpdateFadedUnits; switching back to static removes
        /// one entry from the list.
        /// </summary>
        internal void SetUnitDynamic(UnitController unitController, bool dynamic)
        {
            if (dynamic)
                _fadeSources.Add(unitController);
            else
                _fadeSources.Remove(unitController);


        }


        public event EventHandler<UnitEventArgs> UnitSetBusy;
        public event EventHandler<UnitEventArgs> UnitSetNotBusy;

        /// <summary>
        /// Adding a unit that is already busy, or removing one that is not, does nothing; otherwise
        /// the matching event is raised and the unit's screen and visibility state are refreshed.
        /// </summary>
        internal void SetUnitBusy(UnitController unitController, bool busy)
        {
            if (_busyUnits == null)
                _busyUnits = new HashSet<UnitController>();
            if (busy && !_busyUnits.Contains(unitController)) 
            {
                _busyUnits.Add(unitController);
                if (UnitSetBusy != null)
                {
                    UnitSetBusy(this, new UnitEventArgs(unitController.GetUnit()));
                }
                unitController.UpdateOnScreen(_view.GetVisibleArea());
                unitController.VisibilityUpdate(unitController.IsVisible);
                // The core flag turns true with the first busy unit and is cleared only when the
                // last one leaves the set.
                this.Game.Units.AnyUnitsBusy = true;
            }
            else if (!busy && _busyUnits.Contains(unitController))
            {
                _busyUnits.Remove(unitController);
                if (UnitSetNotBusy != null)
                {
                    UnitSetNotBusy(this, new UnitEventArgs(unitController.GetUnit()));
                }
                unitController.UpdateOnScreen(_view.GetVisibleArea());
                unitController.VisibilityUpdate(unitController.IsVisible);
                if (!_busyUnits.Any()) this.Game.Units.AnyUnitsBusy = false;
            }
        }

        /// <summary>
        /// False both before any unit was ever busy and when the set is empty.
        /// </summary>
        public bool HasBusyUnits()
        {
            return _busyUnits != null && _busyUnits.Count > 0;
        }

        /// <summary>
        /// Yields the set lazily, so changing busy states while iterating is not supported.
        /// </summary>
        public IEnumerable<UnitController> BusyUnits
        {
            get
            {
                foreach (UnitController unitController in _busyUnits)
                {
                    yield return unitController;
                }
            }
        }

        /// <summary>
        /// Unlike IsVisible, this relies on a current visibility layer existing.
        /// </summary>
        internal bool IsHexVisible(Core.Hex hex)
        {
            return this.Game.Map.Visibility.CurrentLayer.IsVisible(hex);
        }

        /// <summary>
        /// Picks a death presentation: the die animation if the object has one, otherwise a sink
        /// from y = -10 while a death sound plays, otherwise the object is just deactivated.
        /// </summary>
        internal void VisualizeDead(Unit unit, GameObject gameObject)
        {
            // Example: a unit named Tank looks for the clip "Tank2d@die".
            var dieClipName = unit.Name + "2d@die";
            
            // The sound player is searched from the parent and moved under the dying object, so it
            // stays with the corpse that UpdateCorpses later checks.
            AnimationSoundPlayer soundPlayer = gameObject.transform.parent.GetComponentInChildren<AnimationSoundPlayer>();
            if (soundPlayer != null)
            {
                soundPlayer.transform.parent = gameObject.transform;
                soundPlayer.PlayAnimationSound(dieClipName, false);
            }

            var deathAnimation = gameObject.animation;
            // Objects moved under CorpseNode are sunk and destroyed by UpdateCorpses once
            // animation and sound have finished.
            if (deathAnimation && deathAnimation[dieClipName])
            {
                gameObject.transform.parent = CorpseNode;
                deathAnimation.Play(dieClipName);

                if (gameObject.transform.Find("explosion")) gameObject.transform.Find("explosion").gameObject.SetActive(true);
            }
            else if (soundPlayer != null && soundPlayer.gameObject.audio.isPlaying)
            {
                gameObject.transform.parent = CorpseNode;
                // Without a die animation the object is dropped straight to y = -10 so it vanishes
                // from view while its sound plays out.
                gameObject.transform.position = new Vector3(gameObject.transform.position.x, -10, gameObject.transform.position.z);
            }
            else gameObject.SetActive(false);
        }

        /// <summary>
        /// Removes the controller from the busy, faded and fade-source sets and from the unit
        /// lookup, so later lookups of its unit find nothing.
        /// </summary>
        public void DestructionComplete(UnitController controller)
        {
            if (_busyUnits != null && _busyUnits.Contains(controller)) _busyUnits.Remove(controller);
            if (_fadedUnits != null && _fadedUnits.Contains(controller)) _fadedUnits.Remove(controller);
            if (_fadeSources != null && _fadeSources.Contains(controller)) _fadeSources.Remove(controller);
            _unitControllerOfUnit.Remove(controller.GetUnit());
        }
    }
}
