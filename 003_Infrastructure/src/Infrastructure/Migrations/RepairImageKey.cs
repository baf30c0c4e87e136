/*
 * Switches the RepairImages primary key from Repair_RepairId to RepairImageId and indexes RepairId
 * instead. The RepairImageId and RepairId columns must already exist for Up to run.
 */
using System.Data.Entity.Migrations;

namespace Infrastructure.Migrations
{
    public partial class RepairImageKey : DbMigration
    {
        public override void Up()
        {
            DropIndex("dbo.RepairImages", new[] { "Repair_RepairId" });
            DropPrimaryKey("dbo.RepairImages");
            AddPrimaryKey("dbo.RepairImages", "RepairImageId");
            CreateIndex("dbo.RepairImages", "RepairId");
        }
        
        public override void Down()
        {
            DropIndex("dbo.RepairImages", new[] { "RepairId" });
            DropPrimaryKey("dbo.RepairImages");
            CreateIndex("dbo.RepairImages", "Repair_RepairId");
        }
    }
}
