/*
 * Migration that adds the dbo.InstanceSteps table with an identity primary key and non-nullable
 * columns matching InstanceSteps, and removes the table again on rollback.
 */
namespace OrdemServico.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddInstanceSteps : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "dbo.InstanceSteps",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        IdInstanceCyclo = c.Int(nullable: false),
                        IdStep = c.Int(nullable: false),
                        Date = c.DateTime(nullable: false),
                        Status = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            // Dropping the table also discards any rows stored in it.
            DropTable("dbo.InstanceSteps");
        }
    }
}
