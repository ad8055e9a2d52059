namespace GalsaNia.BW.Game.Core
{
    public class Height
    {
    }
}
