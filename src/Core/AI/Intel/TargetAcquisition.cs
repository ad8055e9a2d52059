/*
 * Gathers the enemies, boons and points of interest around a hex, as seen through a
 * PlayerPerspective, and answers an AI's questions about them. The Find methods only add to their
 * HashSets, which drop duplicates, so results build up across calls until the matching Clear
 * method runs. A Forecast passed to AdjustBy refines the per-enemy queries. Without a forecast, or
 * without details for that enemy, those queries fall back to fixed answers. Positional helpers
 * then score hexes against the collected targets or pick a destination from them.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;

namespace GalsaNia.BW.Game.Core.AI.Intel
{
	public class TargetAcquisition
	{
	    private HashSet<Unit> _targets = new HashSet<Unit>();
	    public IEnumerable<Unit> Targets { get { return _targets; } }

	    private HashSet<Boon> _boons = new HashSet<Boon>();
	    public IEnumerable<Boon> Boons { get { return _boons; } }

	    private HashSet<Hex> _pointsOfInterest = new HashSet<Hex>();
	    public IEnumerable<Hex> PointsOfInterest { get { return _pointsOfInterest; } }

	    private Forecast _currentForecast;
	    private PlayerPerspective _perspective;

	    public TargetAcquisition(PlayerPerspective perspective) {
	        _perspective = perspective;
	    }

	    public void AdjustBy(Forecast forecast) {
	        _currentForecast = forecast;
	    }

	    public bool IsAdjustedByForecast {
	        get { return _currentForecast != null; }
	    }

	    public bool IsTarget(Unit unit) {
	        return _targets.Contains(unit);
	    }

	    /// <summary>
	    /// True only when a forecast exists, holds details for the enemy, and lists this attacker
	    /// among that enemy's attackers; otherwise false.
	    /// </summary>
	    public bool IsPriorityTarget(Unit attacker, Unit enemy) {
	        if (_currentForecast != null && _currentForecast.HasDetails(enemy)) {
	            var details = _currentForecast.GetDetails(enemy);
	            if (details.Attackers.Contains(attacker)) {
	                return true;
	            }
	        }

	        return false;
	    }

	    /// <summary>
	    /// Asks for help when the forecast's smallest expected damage hurts but cannot kill: with
	    /// Min 3 and Hitpoints 10 it returns true, while Min 0, Min 10 or a fatal forecast return
	    /// false.
	    /// </summary>
	    public bool IsSupportRequired(Unit enemy) {
	        if (_currentForecast != null && _currentForecast.HasDetails(enemy)) {
	            var details = _currentForecast.GetDetails(enemy);

	            if (details.IsFatal) {
	                return false;
	            }

	            var damage = details.IncomingDamage.Min;

	            if (damage > 0 && damage < details.Hitpoints) {
	                return true;
	            }
	        }

	        return false;
	    }

	    /// <summary>
	    /// Defaults to true, so with no forecast or no details every enemy still needs attacking;
	    /// it is false only when the forecast is fatal or its smallest damage already reaches the
	    /// hitpoints, as with Min 12 against 10.
	    /// </summary>
	    public bool IsAttackRequired(Unit enemy) {
	        if (_currentForecast != null && _currentForecast.HasDetails(enemy)) {
	            var details = _currentForecast.GetDetails(enemy);

	            if (details.IsFatal) {
	                return false;
	            }

	            if (details.IncomingDamage.Min >= details.Hitpoints) {
	                return false;
	            }
	        }

	        return true;
	    }

	    public EnemyState GetDetails(Unit enemy) {
	        if (_currentForecast != null && _currentForecast.HasDetails(enemy)) {
	            return _currentForecast.GetDetails(enemy);
	        }

	        return null;
	    }

	    public void ClearBoons() {
	        _boons.Clear();
	    }

	    public void ClearTargets() {
	        _targets.Clear();
	    }

	    public void ClearPointsOfInterest() {
	        _pointsOfInterest.Clear();
	    }

	    public void AddPointOfInterest(Hex poi) {
	        _pointsOfInterest.Add(poi);
	    }

	    /// <summary>
	    /// The comparison is strict: a point exactly at radius distance stays, and a radius of 0
	    /// removes nothing.
	    /// </summary>
	    public void RemoveClosePointsOfInterest(Hex center, int radius) {
	        _pointsOfInterest.RemoveWhere(p => p.Distance(center) < radius);
	    }

	    /// <summary>
	    /// Distance is measured from the fallback hex, which is also returned when no point is
	    /// stored.
	    /// </summary>
	    public Hex GetClosestPointOfInterest(Hex fallback) {
	        if (_pointsOfInterest.Count == 0) {
	            return fallback;
	        }

	        var orderedPointsOfInterest = _pointsOfInterest.OrderBy(p => p.Distance(fallback));

	        return orderedPointsOfInterest.First();
	    }

        /// <summary>
        /// Adds every enemy within radius, the edge included, with no attackability check, and
        /// keeps targets added earlier.
        /// </summary>
        public void FindTargets(Hex center, float radius) {
            foreach (var enemy in _perspective.Enemies) {
                var pos = enemy.Placement.Position;

                if (pos.Distance(center) > radius) {
                    continue;
                }

                _targets.Add(enemy);
            }
        }

        public void FindBoons(Hex center, float radius) {
            foreach (var boon in _perspective.Boons) {
                var pos = boon.Position;

                if (pos.Distance(center) > radius) {
                    continue;
                }

                _boons.Add(boon);
            }
        }

        public bool IsAttackable(Unit target) {
            return target.Modules.FindFirst<HealthModule>() != null;
        }

        /// <summary>
        /// Same as FindTargets but skips enemies that have no HealthModule.
        /// </summary>
        public void FindAttackableTargets(Hex center, float combatRadius) {
            foreach (var target in _perspective.Enemies) {
                if (!IsAttackable(target)) {
                    continue;
                }

                var pos = target.Placement.Position;

                if (pos.Distance(center) > combatRadius) {
                    continue;
                }

                _targets.Add(target);
            }
        }

        /// <summary>
        /// Returns the unit's threat property only for collected targets, and 0 for any other unit.
        /// </summary>
        public float GetTacticalValueOfTarget(Unit target) {
            if (_targets.Contains(target)) {
                return target.Properties.Get("threat");
            }

            return 0;
        }

        public float GetTacticalValue(Hex hex) {
            // We want to move towards a target that is valuable, but
            // by visiting hexes that are close to the enemy.
            float sum = 0;

            if (_targets.Count == 0) {
                return 0;
            }

            foreach (var enemy in _targets) {
                // Each enemy adds 1 / max(2, sqrt(distance)), capped at 0.5 for distances up to 4;
                // at distance 16 it adds 0.25.
                sum += 1 / Math.Max(2, (float) Math.Sqrt(hex.Distance(enemy.Placement.Position)));
            }

            // Averaging keeps the score above 0 and at most 0.5, however many targets there are.
            return sum / _targets.Count;
        }

        public Hex GetTargetGroupPosition(Hex fallback) {
            if (_targets.Count == 0) {
                return fallback;
            }

            int x = 0;
            int y = 0;

            foreach (var p in _targets.Select(unit => unit.Placement.Position)) {
                x += p.X;
                y += p.Y;
            }

            // Integer division truncates the mean: targets at X 1 and 2 give X 1.
            return new Hex(x / _targets.Count, y / _targets.Count);
        }
	}
}
