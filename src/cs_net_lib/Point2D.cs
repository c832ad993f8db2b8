namespace cs_net_lib
{
    /// <summary>
    /// A point in a plane. Named in a using alias only; nothing calls a member of it.
    /// </summary>
    public class Point2D
    {
    }
}
