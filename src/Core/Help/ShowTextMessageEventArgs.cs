/*
 * Reads a message's title and text from a message node. Without a title attribute the title is the
 * key messaging_message; without a text child the text is empty, otherwise it is the child's
 * trimmed text.
 */
using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Help
{
    public class ShowTextMessageEventArgs : System.EventArgs
    {
        // Title and text are text keys: the message window translates them.
        public ShowTextMessageEventArgs(XmlHelper messageNode)
        {
            Title = messageNode.GetAttribute("title", "messaging_message");
            var textNode = messageNode.GetChildNode("text");
            Text = textNode == null ? "" : textNode.Text.Trim();
        }

        public string Title { get; private set; }
        public string Text { get; private set; }
    }
}
