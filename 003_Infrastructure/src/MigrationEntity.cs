/*
 * Holds one applied migration: its identifier and the time it was applied.
 */
using System;


public class MigrationEntity
{
    public string MigrationId { get; set; }
    public DateTime AppliedOn { get; set; }
}
