namespace GalsaNia.BW.Game.Core.AI.Intel
{
    public class ValueZone
    {
    }
}
