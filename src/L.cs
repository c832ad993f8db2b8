/// <summary>
/// The project's hidden strings: each member holds its own name as text, a key and not a text.
/// </summary>
static class L
{
    public static readonly string M190222 = "M190222";
    public static readonly string M358911 = "M358911";
    public static readonly string M466129_1 = "M466129_1";
    public static readonly string M466129_1_1subset = "M466129_1_1subset";
    public static readonly string M466129_2 = "M466129_2";
    public static readonly string M466129_2_1subset = "M466129_2_1subset";
    public static readonly string M541923 = "M541923";
    public static readonly string M908538_2 = "M908538_2";
    public static readonly string M908538_3 = "M908538_3";
    public static readonly string M908538_5_10_0_0 = "M908538_5_10_0_0";
}
