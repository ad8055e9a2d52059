namespace GalsaNia.BW.Game.Unity.Components
{
    public class Water : UnityEngine.MonoBehaviour
    {
    }
}
