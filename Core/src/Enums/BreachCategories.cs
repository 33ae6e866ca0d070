using System;

namespace Enums
{
    /// <summary>
    /// What an identity's exposure includes; the flags of several breaches are combined.
    /// </summary>
    [Flags]
    public enum BreachCategories
    {
        Password = 1,
        Email = 2,
        Social = 4,
    }
}
