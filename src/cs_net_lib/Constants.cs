namespace cs_net_lib
{
    public static class Constants
    {
        /// <summary>
        /// Marks a length that is not set: the plug-in's unset value as a double.
        /// </summary>
        public const double DEF = int.MinValue;
    }
}
