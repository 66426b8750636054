using System;

namespace _jalmeVio.Interface
{
    /// <summary>
    /// Local database fields every stored record carries.
    /// </summary>
    public interface IEntity
    {
        int DbId { get; set; }
        DateTime UpdatedLocallyOn { get; set; }
    }
}
