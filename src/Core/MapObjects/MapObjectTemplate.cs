/*
 * Holds the settings for one kind of map object as plain read-write properties: a name, two hex
 * sets, include and exclude tag collections, enter and leave action collections, a lifetime, a
 * move cost ID, a highlight flag and some display and placement values. No member here checks,
 * copies or computes anything, and each setter just stores what it is given.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Actions;

namespace GalsaNia.BW.Game.Core.MapObjects {
    public class MapObjectTemplate { 
        string _name;
        /// <summary>
        /// There is no constructor, so every collection field stays null until a caller assigns it,
        /// and code reading them must not assume they exist.
        /// </summary>
        HashSet<Hex> _blockedHexes;
		HashSet<Hex> _listenerHexes;
        TagCollection _includeTags;
        TagCollection _excludeTags;
		ActionCollection _enterActions;
		ActionCollection _leaveActions;
		int _lifeTime;
		int _movecostID;
        bool _shouldBeHighlighted;

        public string Name {
            get { return _name; }
            set { _name = value; }
        }
        
        /// <summary>
        /// The setter keeps the caller's set itself, not a copy, so later changes to that set show
        /// through this property.
        /// </summary>
        public HashSet<Hex> BlockedHexes {
            get { return _blockedHexes; }
            set { _blockedHexes = value; }
        }
        
        public HashSet<Hex> ListenerHexes {
            get { return _listenerHexes; }
            set { _listenerHexes = value; }
        }

        public TagCollection IncludeTags {
            get { return _includeTags; }
            set { _includeTags = value; }
        }
        
        public TagCollection ExcludeTags {
            get { return _excludeTags; }
            set { _excludeTags = value; }
        }

		public ActionCollection EnterActions{
            get { return _enterActions; }
            set { _enterActions = value; }
		}

		public ActionCollection LeaveActions{
            get { return _leaveActions; }
            set { _leaveActions = value; }
		}

		public int LifeTime{
            get { return _lifeTime; }
            set { _lifeTime = value; }
		}

		public int MovecostID{
            get { return _movecostID; }
            set { _movecostID = value; }
		}

        public bool ShouldBeHighlighted{
            get { return _shouldBeHighlighted; }
            set { _shouldBeHighlighted = value; }

        }

        public string Category { get; set; }
        public bool BuilderPlaceable { get; set; }
        public string DisplayName { get; set; }
        public bool InfoText { get; set; }
        public string FollowUp { get; set; }
    }
}
