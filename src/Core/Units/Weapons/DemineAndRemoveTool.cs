namespace GalsaNia.BW.Game.Core.Units.Weapons
{
    public class DemineAndRemoveTool : Tool
    {
    }
}
