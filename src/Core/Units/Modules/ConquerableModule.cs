/*
 * Tracks capture progress on a unit as a fixed row of conquer points, each holding the id of the
 * team that owns it. Init and each team change refill every point with the unit's current team.
 * CanConquer decides whether a source unit may attack, and Conquer flips points in index order.
 * Flipping the last point moves the unit to the new team through its manager and raises
 * ChangedTeam. The points and an optional unit filter are saved and loaded under a "conquerable"
 * node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Filter;
using GalsaNia.BW.Game.Core.Units.Modules.Interfaces;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public class ConquerableModule : Module, IGamestateListener, ITeamListener
    {
        #region ConquerableChanged

        private EventHandler<UnitEventArgs.UnitEventArgs> ConquerableChangedInvoker;

        public event EventHandler<UnitEventArgs.UnitEventArgs> ConquerableChanged
        {
            add
            {
                ConquerableChangedInvoker += value;
            }
            remove
            {
                ConquerableChangedInvoker -= value;
            }
        }
        #endregion

        #region ChangedTeam
        private EventHandler<UnitEventArgs.UnitEventArgs> ChangedTeamInvoker;
        public event EventHandler<UnitEventArgs.UnitEventArgs> ChangedTeam
        {
            add
            {
                ChangedTeamInvoker += value;
            }
            remove
            {
                ChangedTeamInvoker -= value;
            }
        }
        #endregion

        /// <summary>
        /// True when any point's team differs from the first point's. The constructor guarantees at
        /// least one point, so First never throws. Example: {1,1,2} is contested and {2,2,2} is
        /// not.
        /// </summary>
        public bool Contested
        {
            get
            {
                return _conquerPoints.Any( each => each != _conquerPoints.First() );
            }
        }

        private readonly int[] _conquerPoints;

        private IUnitFilter _unitFilter;

        /// <summary>
        /// Throws when fewer than one point is requested. Points stay zero until Init calls Reset.
        /// </summary>
        public ConquerableModule( int numberOfConquerPoints )
        {
            if ( numberOfConquerPoints < 1 )
                throw new ArgumentException();

            _conquerPoints = new int[ numberOfConquerPoints ];
        }

        public override void Init( IModuleContainer moduleContainer )
        {
            base.Init( moduleContainer );
            Reset();
        }

        /// <summary>
        /// Hands every point to the unit's current team, so the unit is fully owned and not
        /// contested.
        /// </summary>
        public void Reset()
        {
            var unitTeam = Container.Unit.Team;
            for ( int i = 0; i < _conquerPoints.Length; i++ )
                _conquerPoints[ i ] = unitTeam;
        }

        public IEnumerable<int> GetConquerPoints()
        {
            return _conquerPoints;
        }

        /// <summary>
        /// Zero power is refused outright. Otherwise at least one point must be held by a team
        /// other than the source's, and a loaded filter must accept the source unit. Negative power
        /// passes this check, but Conquer then flips nothing.
        /// </summary>
        internal bool CanConquer( Unit sourceUnit, int conquerPower )
        {
            if ( conquerPower == 0 )
                return false;

            var newTeam = sourceUnit.Team;
            var conquerPointsAreOwnedByDifferentTeams = _conquerPoints.Any( each => each != newTeam );

            bool unitFilterMatches = true;
            if ( _unitFilter != null )
                unitFilterMatches = _unitFilter.Match( sourceUnit );

            return conquerPointsAreOwnedByDifferentTeams && unitFilterMatches;
        }

        internal void Conquer( int newTeam, int conquerPower )
        {
            bool changed = false;
            bool gainedFullControl = false;

            // Each flipped point costs one power, and points already held by newTeam cost nothing.
            // Example with three points on team 1 and newTeam 2: power 2 flips indices 0 and 1. A
            // later call with power 1 skips those two and flips index 2, which grants full
            // control.
            for ( int i = 0; i < _conquerPoints.Length && conquerPower > 0; i++ )
            {
                Logger.Log( "i: " + i + " power: " + conquerPower );
                if ( _conquerPoints[ i ] != newTeam )
                {
                    _conquerPoints[ i ] = newTeam;
                    changed = true;
                    conquerPower--;
                    // Full control is detected only when the final point changes in this call.
                    if ( i == _conquerPoints.Length - 1 )
                        gainedFullControl = true;
                }
            }
            if ( changed )
            {
                FireConquerableChanged();
            }
            if ( gainedFullControl )
            {
                Container.Unit.Manager.ChangeTeam( Container.Unit, newTeam, false );
                if(ChangedTeamInvoker != null)
                    ChangedTeamInvoker.Invoke( this, new UnitEventArgs.UnitEventArgs( Container.Unit ) );
            }
        }

        /// <summary>
        /// Discards any capture progress by giving all points back to the unit's team.
        /// </summary>
        public void ChangeTeam( int oldTeam, int newTeam, bool triggered )
        {
            Reset();
        }

        private void FireConquerableChanged()
        {
            if(ConquerableChangedInvoker != null)
                ConquerableChangedInvoker( this, new UnitEventArgs.UnitEventArgs( Container.Unit ) );
        }

        public void LoadGameState( IGraphSerializer unitNode )
        {
            IGraphSerializer conquerable = unitNode.GetChildNode( "conquerable" );
            if ( conquerable == null )
                return;
            
            foreach ( var point in conquerable.GetChildNodes( "point" ) )
            {
                // A point with a missing or out-of-range index, or a missing or negative team, is
                // skipped and keeps its current value.
                int index = point.GetAttribute<int>( "index", -1 );
                int team = point.GetAttribute<int>( "team", -1 );

                if ( index >= 0 && index < _conquerPoints.Length && team >= 0 )
                    _conquerPoints[ index ] = team;
            }

            // An absent filter node leaves the current filter in place.
            IGraphSerializer filter = conquerable.GetChildNode( "filter" );
            if ( filter != null )
                _unitFilter = FilterFactory.CreateUnitFilter( filter );
        }

        public void SaveGameState( IGraphSerializer unitNode )
        {
            IGraphSerializer conquerable = unitNode.CreateChildNode( "conquerable" );
            for ( int i = 0; i < _conquerPoints.Length; i++ )
            {
                var point = conquerable.CreateChildNode( "point" );
                point.SetAttribute( "index", i );
                point.SetAttribute( "team", _conquerPoints[ i ] );
            }

            if ( _unitFilter != null )
            {
                IGraphSerializer filterNode = conquerable.CreateChildNode( "filter" );
                FilterFactory.SaveIUnitFilter( filterNode, _unitFilter );
            }
        }
    }
}
