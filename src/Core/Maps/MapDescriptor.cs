/*
 * Describes a map for listing and selection: its identity, players, size, tags and per-language
 * description overrides. A descriptor is filled either through its setters or from an
 * OnlineMapDescriptor, whose null tag or player lists become empty arrays. Override descriptions
 * sit in a private dictionary keyed by language text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Model;

namespace GalsaNia.BW.Game.Core.Maps
{
    public class MapDescriptor
    {
        private readonly Dictionary<string, string> _overrideDescriptions = new Dictionary<string, string>();

        public MapDescriptor() { }

        // A map the map service lists: its name shows as the display name.
        public MapDescriptor(OnlineMapDescriptor desc)
        {
            // The uid text must parse as a guid, or the Guid constructor throws.
            Uid = new Guid(desc.uid);
            MapId = desc.id;
            DisplayName = desc.name;
            Tags = desc.tags == null ? new string[0] : desc.tags.ToArray();
            PreviewImage = string.Empty;
            // Size, Description and Creator are not set here and keep their defaults: Small, null
            // and 0.
            Players = desc.players == null ? new PlayerDescriptor[0] : desc.players.Select(player => new PlayerDescriptor
            {
                Team = player.team,
                Faction = player.faction,
                PlayerType = player.playerType,
                AlliedTeams = player.alliedTeams
            }).ToArray();
        }

        public Guid Uid { get; set; }
        public int MapId { get; set; }
        public string DisplayName { get; set; }
        public PlayerDescriptor[] Players { get; set; }
        public MapDescriptor.MapSize Size { get; set; }
        public string Description { get; set; }
        public int Creator { get; set; }
        public string PreviewImage { get; set; }
        public string[] Tags { get; set; }

        // The description written for a language, or null.
        public string GetOverrideDescription(object language)
        {
            string text;
            // The lookup key is language.ToString(), so a null language and a missing key both
            // give null.
            return language != null && _overrideDescriptions.TryGetValue(language.ToString(), out text) ? text : null;
        }

        public IEnumerable<string> GetOverrideDescriptionsLanguages() { return _overrideDescriptions.Keys; }

        /// <summary>
        /// Setting a language again replaces its earlier text.
        /// </summary>
        public void SetOverrideDescription(string language, string text) { _overrideDescriptions[language] = text; }
        public enum MapSize { Small, Medium, Large, Huge }
    }
}
