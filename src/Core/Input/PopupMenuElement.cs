namespace GalsaNia.BW.Game.Core.Input
{
    /// <summary>
    /// One entry of the ingame popup menu: an icon, a tooltip key, the command it sends and the
    /// command's parameter.
    /// </summary>
    public class PopupMenuElement
    {
        public PopupMenuElement(string icon, string tooltip, string command, string parameter)
        {
            Icon = icon;
            Tooltip = tooltip;
            Command = command;
            Parameter = parameter;
        }

        public string Icon { get; private set; }
        public string Tooltip { get; private set; }
        public string Command { get; private set; }
        public string Parameter { get; private set; }
    }
}
