/// <summary>
/// Three choices, one for each of the x, y and z axes.
/// </summary>
public enum Steering
{
    xAxis,
    yAxis,
    zAxis
}
