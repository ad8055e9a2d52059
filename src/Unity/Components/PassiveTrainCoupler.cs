namespace GalsaNia.BW.Game.Unity.Components
{
    public class PassiveTrainCoupler : TrainCoupler
    {
    }
}
