/*
 * Keeps the received news messages in memory. Load replaces them with the "news" children of a
 * node, and Save appends one "news" child per message. Dates use the round-trip format on both
 * sides so they reload unchanged.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.News
{
    /// <summary>
    /// The news the player has received, kept in the profile's "message" node.
    /// </summary>
    public class NewsManager
    {
        private readonly List<NewsMessage> _messages = new List<NewsMessage>();

        public void Load(IGraphSerializer newsNode)
        {
            // Clearing first makes a second Load replace the list instead of adding to it.
            _messages.Clear();
            foreach (var node in newsNode.GetChildNodes("news"))
            {
                DateTime created;
                // The TryParse result is ignored, so a missing or unreadable date leaves Created
                // at DateTime.MinValue. RoundtripKind keeps the Kind written by the "o" format.
                DateTime.TryParse(node.GetAttribute("created", ""), System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.RoundtripKind, out created);
                _messages.Add(new NewsMessage
                {
                    msgId = node.GetAttribute<int>("id", 0),
                    Source = node.GetAttribute("source", ""),
                    Icon = node.GetAttribute("icon", ""),
                    Created = created,
                    Data = node.Text
                });
            }
        }

        public void Save(IGraphSerializer newsNode)
        {
            foreach (var message in _messages)
            {
                var node = newsNode.CreateChildNode("news");
                node.SetAttribute("id", message.msgId);
                // Null texts are written as empty strings, matching the empty defaults used by
                // Load.
                node.SetAttribute("source", message.Source ?? "");
                node.SetAttribute("icon", message.Icon ?? "");
                // The "o" format is the round-trip pattern that Load parses back with
                // RoundtripKind.
                node.SetAttribute("created", message.Created.ToString("o"));
                node.Text = message.Data ?? "";
            }
        }
    }
}
