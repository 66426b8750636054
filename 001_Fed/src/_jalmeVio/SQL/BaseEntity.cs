/*
 * Base for SQLite rows. DbId auto-increments on insert, and UpdatedLocallyOn starts at the UTC
 * time of construction.
 */
using _jalmeVio.Interface;
using SQLite;
using System;

namespace _jalmeVio.SQL
{
    public abstract class BaseEntity : IEntity
    {
        [PrimaryKey, AutoIncrement]
        public int DbId { get; set; }
        public DateTime UpdatedLocallyOn { get; set; }

        public BaseEntity()
        {
            UpdatedLocallyOn = DateTime.UtcNow;
        }
    }
}
