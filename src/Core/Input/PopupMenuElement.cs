namespace GalsaNia.BW.Game.Core.Input
{
    public class PopupMenuElement
    {
        public PopupMenuElement(string v1, string v2, string v3, string v4) { }
    }
}
