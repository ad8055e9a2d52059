/// <summary>
/// Curves for interpolating values: a step, a linear one, a sine one, or powers two through five.
/// </summary>
public enum EasingType
{
    Step,
    Linear,
    Sine,
    Quadratic,
    Cubic,
    Quartic,
    Quintic
}
