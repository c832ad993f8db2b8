namespace MibeTec.Properties
{
    /// <summary>
    /// The hidden string that Resources calls: the member holds its own name as text.
    /// </summary>
    static class L
    {
        public static readonly string M466129_8 = "M466129_8";
    }
}
