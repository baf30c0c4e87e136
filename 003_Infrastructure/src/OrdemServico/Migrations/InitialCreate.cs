/*
 * Initial schema migration that creates the Cycles, InstanceCycles and Steps tables, each with an
 * identity integer key. The IdCycle columns are plain non-nullable integers with no foreign keys
 * declared, so the database does not check that they point at an existing cycle. Down drops all
 * three tables.
 */
namespace OrdemServico.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class InitialCreate : DbMigration
    {
        public override void Up()
        {
            // Description is limited to 50 characters here and in Steps.
            CreateTable(
                "dbo.Cycles",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Description = c.String(maxLength: 50),
                        ExecutionTime = c.Int(nullable: false),
                        Active = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.InstanceCycles",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        IdCycle = c.Int(nullable: false),
                        ControlNumber = c.String(maxLength: 100),
                        Date = c.DateTime(nullable: false),
                        Finished = c.Boolean(nullable: false),
                        Fault = c.Boolean(nullable: false),
                        CycleRestart = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.Steps",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        IdCycle = c.Int(nullable: false),
                        Description = c.String(maxLength: 50),
                        ExecutionTime = c.Int(nullable: false),
                        Active = c.Boolean(nullable: false),
                        StepOrder = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            // Tables are dropped in the reverse order of their creation.
            DropTable("dbo.Steps");
            DropTable("dbo.InstanceCycles");
            DropTable("dbo.Cycles");
        }
    }
}
