namespace cs_net_lib
{
    /// <summary>
    /// The project's hidden strings: asu(n) gives the key "asu" followed by n, not a text.
    /// </summary>
    public static class TextLookup
    {
        public static string asu(int n)
        {
            return "asu" + n;
        }
    }
}
