/*
 * Shows orbital drops and extractions with a drop ship. Each request queues an entry that starts
 * at least one second after the previously queued one. On each update an entry spawns a ship at
 * the average position of its units and tints it with the team colour. It then counts down
 * TouchDownTime before completing the orbital action through OrbitalSupport, and finally waits for
 * the ship's animation to stop before destroying it. InitializeComponent registers this component
 * as OrbitalSupport's visualization, and DeinitializeComponent clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Missions;
using GalsaNia.BW.Game.Core.Missions.Abilities;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    [AddComponentMenu("GalsaNia/Battleworlds/Units/Drop Squad")]
    internal class DropSquadComponent : GameComponent, IOrbitalSupportVisualization
    {
        public GameObject DropShipPrefab = null;
        public float TouchDownTime = 3.0f;

        private GameViewComponent _view = null;
        private UnitManagerComponent _units = null;

        private readonly List<DropSquadComponentDrop> _drops = new List<DropSquadComponentDrop>();

        /// <summary>
        /// Start time given to the most recently queued entry; DropSquad and Extract use it to
        /// space entries apart.
        /// </summary>
        private float _lastRequestTime;
        
        /// <summary>
        /// One queued drop or extraction. DropSquad and Extract pass one action and null for the
        /// other. Once that action completes, both are null, which switches Update to waiting for
        /// the ship animation.
        /// </summary>
        private class DropSquadComponentDrop
        {
            private readonly DropSquadComponent _host;

            private OrbitalDropSquad _dropSquad;
            private readonly float _startTime;
            private OrbitalExtraction _extraction;
            /// <summary>
            /// Seconds left before the action completes; it is loaded from TouchDownTime on the
            /// first update at or after _startTime.
            /// </summary>
            private float _dropCountdown;

            private GameObject _dropShip;

            private bool _finished;
            private bool _started;

            public DropSquadComponentDrop(DropSquadComponent host, OrbitalDropSquad dropSquad, OrbitalExtraction extraction, float startTime)
            {
                _host = host;
                _dropSquad = dropSquad;
                _extraction = extraction;
                _startTime = startTime;
            }

            /// <summary>
            /// Tints every descendant renderer, but not parent itself; reading renderer.material
            /// gives each renderer its own material instance, so other objects keep their colour.
            /// </summary>
            private void SetUnitColorRecursive(Transform parent, Color color)
            {
                foreach (Transform child in parent)
                {
                    if (child.renderer)
                    {
                        child.renderer.material.SetColor("_UnitColor", color);

                        // Workaround to make shit stand out (and its fucking ugly as hell)
                        child.renderer.material.renderQueue = 3200 - 400;
                    }

                    SetUnitColorRecursive(child, color);
                }
            }

            /// <summary>
            /// Averages the world positions of the hexes and flattens the result to y = 0. For
            /// example, world points (0,2,0) and (4,0,2) give (2,0,1).
            /// </summary>
            private Vector3 CalculateTouchDownPos(IEnumerable<GalsaNia.BW.Game.Core.Hex> positions)
            {
                var result = new Vector3();
                // Reuses the input when it is already an array, so the sequence is enumerated only
                // once for both the sum and the count.
                var enumeratedPositions = positions as GalsaNia.BW.Game.Core.Hex[] ?? positions.ToArray();

                result = enumeratedPositions.Aggregate(result, (current, pos) => current + _host._view.HexToWorld(pos));

                result /= enumeratedPositions.Count();
                result.y = 0;

                return result;
            }

            public void Update(float deltaTime)
            {
                // Entries queued for later do nothing until Time.time reaches their start time.
                if (Time.time < _startTime)
                {
                    return;
                }

                if (!_started)
                {
                    _dropCountdown = _host.TouchDownTime;

                    // A drop uses its units' positions; an extraction uses its units' placement
                    // positions.
                    Vector3 touchDownPos = CalculateTouchDownPos(_dropSquad != null
                        ? _dropSquad.Units.Select(u => u.Position)
                        : _extraction.Units.Select(each => each.Placement.Position));

                    _dropShip = GalsaNia.BW.Game.Unity.Components.Projectiles.FX.Spawn(_host.DropShipPrefab, touchDownPos, Quaternion.identity, 1.0f);
                    SetUnitColorRecursive(_dropShip.transform, _host._units.GetUnitColor(_dropSquad != null ? _dropSquad.Team : _extraction.Team));
                    _started = true;
                }

                // Only one branch runs per update. After the action completes and its field is
                // nulled, later updates fall through to the animation wait.
                if (_dropSquad != null)
                {
                    _dropCountdown -= deltaTime;
                    if (_dropCountdown < 0)
                    {
                        OrbitalSupport.CompleteOribtalSupport(_dropSquad);
                        _dropSquad = null;
                        _dropCountdown = 0;
                    }
                }
                else if (_extraction != null)
                {
                    _dropCountdown -= deltaTime;
                    if (_dropCountdown < 0)
                    {
                        OrbitalSupport.CompleteOrbitalExtraction(_extraction);
                        _extraction = null;
                        _dropCountdown = 0;
                    }
                }
                else
                {
                    // Finished becomes true here, and UpdateComponent removes the entry on the
                    // next update.
                    if (!_dropShip.GetComponentInChildren<Animation>().isPlaying)
                    {
                        UnityEngine.Object.Destroy(_dropShip);
                        _dropShip = null;
                        _finished = true;
                    }
                }
            }

            public bool Finished
            {
                get
                {
                    return _finished;
                }
            }
        }

        public void DropSquad(OrbitalDropSquad dropSquad)
        {
            // Requests made at Time.time 10, 10 and 10 start at 10, 11 and 12. A later request at
            // 20 starts at 20, because max(13, 20) is 20.
            _lastRequestTime = Math.Max(_lastRequestTime + 1, Time.time);
            _drops.Add(new DropSquadComponentDrop(this, dropSquad, null, _lastRequestTime));
        }

        public void Extract(OrbitalExtraction extraction)
        {
            _lastRequestTime = Math.Max(_lastRequestTime + 1, Time.time);
            _drops.Add(new DropSquadComponentDrop(this, null, extraction, _lastRequestTime));
        }

        /// <summary>
        /// Returns false before registering if either the view or the unit manager is not found.
        /// </summary>
        public override bool InitializeComponent()
        {
            _view = GameApp.Components.Find<GameViewComponent>();
            if (_view == null)
            {
                return false;
            }

            _units = GameApp.Components.Find<UnitManagerComponent>();
            if (_units == null)
            {
                return false;
            }

            OrbitalSupport.Visualization = this;

            return true;
        }

        public override void DeinitializeComponent()
        {
            OrbitalSupport.Visualization = null;
        }

        public override void UpdateComponent(float deltaTime)
        {
            // Iterates a copy so entries can be removed inside the loop; a finished entry is
            // removed rather than updated.
            foreach (var drop in _drops.ToArray())
            {
                if (drop.Finished)
                {
                    _drops.Remove(drop);
                }
                else
                {
                    drop.Update(deltaTime);
                }
            }
        }
    }
}
