/*
 * Loads campaign descriptors from manifest-listed XML files and tracks which nodes of each
 * campaign are unlocked. LoadCampaigns walks a manifest, and optionally the manifests of its
 * subfolders, and LoadCampaign turns each file's root element into a descriptor whose nodes are
 * keyed by id. IsUnlocked and CompleteNode read and extend the unlocked sets, and the next node is
 * found by ascending id. Load and Save exchange those sets with a campaigns node, and Load
 * discards any earlier progress first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Maps
{
    /// <summary>
    /// The campaigns listed in Campaigns/manifest.xml, each file a &lt;campaign&gt; whose children
    /// (map, video, cutscene, link) are its nodes in playing order. Progress is the set of unlocked
    /// nodes per campaign, kept in the profile; a campaign's first node is always unlocked.
    /// </summary>
    public class CampaignManager
    {
        private readonly ResourceManager _resources;
        private readonly List<CampaignDescriptor> _campaigns = new List<CampaignDescriptor>();
        /// <summary>
        /// Unlocked node ids per campaign id; a campaign's lowest node id counts as unlocked
        /// without being stored here.
        /// </summary>
        private readonly Dictionary<int, HashSet<int>> _unlockedNodes = new Dictionary<int, HashSet<int>>();

        public CampaignManager(ResourceManager resources)
        {
            _resources = resources;
        }

        public EventHandler<CutsceneEventArgs> OnCutsceneCompleted { get; set; }

        public IEnumerable<CampaignDescriptor> Campaigns { get { return _campaigns; } }

        public CampaignDescriptor GetCampaign(int campaignId)
        {
            // Returns null for an unknown id; ids stay unique because LoadCampaigns refuses a
            // second campaign with a taken id.
            return _campaigns.FirstOrDefault(campaign => campaign.CampaignId == campaignId);
        }

        public bool IsUnlocked(int campaignId, int campaignNodeId)
        {
            var campaign = GetCampaign(campaignId);
            // A node id the campaign does not define is never unlocked, even if stored progress
            // lists it.
            if (campaign == null || !campaign.Nodes.ContainsKey(campaignNodeId))
                return false;
            // The lowest node id counts as the first node: with nodes 10, 20 and 30, node 10 is
            // open from the start.
            return campaign.Nodes.Keys.Min() == campaignNodeId
                || (_unlockedNodes.ContainsKey(campaignId) && _unlockedNodes[campaignId].Contains(campaignNodeId));
        }

        /// <summary>
        /// A finished node unlocks the one after it; the profile keeps the progress.
        /// </summary>
        public void CompleteNode(int campaignId, int campaignNodeId)
        {
            var campaign = GetCampaign(campaignId);
            // Completing a locked or unknown node only logs a warning and changes nothing.
            if (campaign == null || !IsUnlocked(campaignId, campaignNodeId))
            {
                Logger.Log("Campaign node " + campaignId + "/" + campaignNodeId + " is not unlocked", LogLevel.Warning);
                return;
            }
            // The next node is the smallest id above this one: completing 20 of 10, 20, 30 unlocks
            // 30, while completing the last node unlocks nothing but still saves.
            var next = campaign.Nodes.Keys.Where(id => id > campaignNodeId).OrderBy(id => id).ToList();
            if (next.Count > 0)
            {
                // The set is created on the first unlock, since a campaign with only its first
                // node open has no entry.
                if (!_unlockedNodes.ContainsKey(campaignId))
                    _unlockedNodes[campaignId] = new HashSet<int>();
                _unlockedNodes[campaignId].Add(next[0]);
                Logger.Log("Campaign " + campaignId + ": node " + next[0] + " unlocked", LogLevel.Log);
            }
            // Saving is skipped when there is no application instance or current profile, so
            // progress then stays in memory only.
            if (GameApplication.Instance != null && GameApplication.Instance.Profiles.CurrentProfile != null)
                GameApplication.Instance.Profiles.SaveProfile();
        }

        // The number of the map node among the campaign's maps, counted from 1; 0 when unknown.
        public int GetMissionNumber(int campaignId, int campaignNodeId)
        {
            var campaign = GetCampaign(campaignId);
            if (campaign == null)
                return 0;
            // Only map nodes count, ordered by id: with map 10, video 20 and map 30, node 30 is
            // mission 2, and a non-map node gives IndexOf -1 and so returns 0.
            var maps = campaign.Nodes.Where(node => node.Value is CampaignMap).Select(node => node.Key).OrderBy(id => id).ToList();
            return maps.IndexOf(campaignNodeId) + 1;
        }

        public void Load(IGraphSerializer campaignsNode)
        {
            // Load replaces progress rather than merging it, so loading one profile after another
            // leaves no unlocks from the first.
            _unlockedNodes.Clear();
            foreach (var campaignNode in campaignsNode.GetChildNodes("campaign"))
            {
                var nodes = new HashSet<int>();
                foreach (var node in campaignNode.GetChildNodes("node"))
                    nodes.Add(node.GetAttribute<int>("id", 0));
                _unlockedNodes[campaignNode.GetAttribute<int>("id", 0)] = nodes;
            }
        }

        public void LoadCampaigns(string streamingAssetsPath, string manifestPath, bool recursive)
        {
            foreach (var file in _resources.GetFilePathsFromManifest(streamingAssetsPath, manifestPath, ".xml"))
            {
                var campaign = LoadCampaign(_resources.GetFileAsSerializer(file, "campaign"));
                // A file whose root lacks an id is skipped, and so is a campaign whose id is
                // already loaded, so the first file with a given id wins.
                if (campaign == null || GetCampaign(campaign.CampaignId) != null)
                {
                    Logger.Log("Campaign file " + file + " skipped: no campaign or its id is taken", LogLevel.Warning);
                    continue;
                }
                _campaigns.Add(campaign);
            }
            // Each listed folder's own manifest.xml is read recursively, and the count logged at
            // every level is the running total so far.
            if (recursive)
            {
                foreach (var folder in _resources.GetFolderPathsFromManifest(streamingAssetsPath, manifestPath))
                    LoadCampaigns(streamingAssetsPath, folder + "/manifest.xml", true);
            }
            Logger.Log("Campaigns loaded: " + _campaigns.Count, LogLevel.Log);
        }

        private static CampaignDescriptor LoadCampaign(IGraphSerializer root)
        {
            // Only the id attribute is required; the others default to empty text or 0.
            if (root == null || !root.HasAttribute("id"))
                return null;
            var campaign = new CampaignDescriptor
            {
                CampaignId = root.GetAttribute<int>("id", 0),
                CampaignName = root.GetAttribute("name", ""),
                Description = root.GetAttribute("description", ""),
                LockedDescription = root.GetAttribute("lockedDescription", ""),
                ImageName = root.GetAttribute("image", ""),
                FollowUpId = root.GetAttribute<int>("followUp", 0),
                Nodes = new Dictionary<int, CampaignNode>()
            };
            // Children are matched by element name; unknown names are skipped, and a repeated id
            // overwrites the earlier node with that id.
            foreach (var node in root.GetChildNodes("*"))
            {
                CampaignNode campaignNode;
                switch (node.Name)
                {
                    case "map":
                        // A map without a guid gets Guid.Empty, and a guid string the Guid
                        // constructor cannot parse throws out of LoadCampaign.
                        campaignNode = new CampaignMap { MapGuid = new Guid(node.GetAttribute("guid", Guid.Empty.ToString())) };
                        break;
                    case "video":
                        campaignNode = new CampaignVideo { VideoId = node.GetAttribute("video", "") };
                        break;
                    case "cutscene":
                        campaignNode = new CampaignCutscene { CutsceneId = node.GetAttribute("cutscene", "") };
                        break;
                    case "link":
                        campaignNode = new CampaignLink
                        {
                            Title = node.GetAttribute("title", ""),
                            Label = node.GetAttribute("label", ""),
                            ButtonText = node.GetAttribute("button", ""),
                            Address = node.GetAttribute("address", ""),
                            ImageName = node.GetAttribute("image", ""),
                            ImageType = node.GetAttribute("imageType", "")
                        };
                        break;
                    default:
                        continue;
                }
                campaign.Nodes[node.GetAttribute<int>("id", 0)] = campaignNode;
            }
            return campaign;
        }

        public void Save(IGraphSerializer campaignsNode)
        {
            // Writes one campaign element per stored set; a campaign with only its first node open
            // is not written, and Load then gives it no extra unlocks.
            foreach (var campaign in _unlockedNodes)
            {
                var campaignNode = campaignsNode.CreateChildNode("campaign");
                campaignNode.SetAttribute("id", campaign.Key);
                foreach (int node in campaign.Value)
                    campaignNode.CreateChildNode("node").SetAttribute("id", node);
            }
        }
    }
}
