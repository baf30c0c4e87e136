/*
 * Describes one run of a cycle: the cycle it belongs to, a control number, when it ran, and flags
 * for finished, fault and restart.
 */
namespace Chef.Domain
{
    using Domain;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class InstanceCycle
    {
        public int Id { get; set; }

        [Required]
        public int IdCycle { get; set; }

        /// <summary>
        /// The 100-character limit matches the ControlNumber column that InitialCreate creates.
        /// </summary>
        [StringLength(100)]
        [Required]
        public string ControlNumber { get; set; }

        public DateTime Date { get; set; }
        public bool Finished { get; set; }
        public bool Fault { get; set; }
        public bool CycleRestart { get; set; }

    }

}
