/*
 * Records one step of a cycle run with its time and status flag, mirroring the dbo.InstanceSteps
 * table.
 */
namespace Chef.Domain
{
    using System;

    public class InstanceSteps
    {
        public int Id { get; set; }
        public int IdInstanceCyclo { get; set; }
        public int IdStep { get; set; }
        public DateTime Date { get; set; }
        public bool Status { get; set; }
    }
}
