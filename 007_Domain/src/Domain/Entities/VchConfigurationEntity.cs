/*
 * Plain settable record with no logic; eraYear holds an int, while lastGeneratedYear holds a full
 * DateTime rather than a year number.
 */
using System;

namespace Domain.Entities
{
    public class VchConfigurationEntity
    {
        public int configID { get; set; }
        public string lastUpdatedVersion { get; set; }
        public int eraYear { get; set; }
        public DateTime lastGeneratedYear { get; set; }
        public int clientID { get; set; }
    }
}
