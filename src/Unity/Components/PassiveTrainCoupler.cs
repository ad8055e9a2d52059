namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// The coupler that an ActiveTrainCoupler of the neighbouring car links to; it mirrors the
    /// active one across the car's axis.
    /// </summary>
    public class PassiveTrainCoupler : TrainCoupler
    {
        protected override bool CheckPosition()
        {
            // True when x and z have opposite signs, or when x is zero; for example (2, 0, -3)
            // and (0, 0, 1) pass, (2, 0, 3) fails.
            return System.Math.Sign(_positionInRoot.x) == -System.Math.Sign(_positionInRoot.z) || System.Math.Sign(_positionInRoot.x) == 0;
        }
    }
}
