/*
 * Creates the starting schema of users, their repairs and repair images, with each child tied to
 * its parent by a foreign key. Down drops the foreign keys first, then the indexes, then the
 * tables.
 */
using System;
using System.Data.Entity.Migrations;

namespace Infrastructure.Migrations
{
    public partial class Initial : DbMigration
    {
        public override void Up()
        {
            // Repair_RepairId is both the primary key and the foreign key, so each repair can have
            // at most one image row, and deleting a repair deletes its image.
            CreateTable(
                "dbo.RepairImages",
                c => new
                    {
                        Repair_RepairId = c.Int(nullable: false),
                        ImageFile = c.String(),
                    })
                .PrimaryKey(t => t.Repair_RepairId)
                .ForeignKey("dbo.Repairs", t => t.Repair_RepairId, cascadeDelete: true)
                .Index(t => t.Repair_RepairId);
            
            CreateTable(
                "dbo.Repairs",
                c => new
                    {
                        RepairId = c.Int(nullable: false, identity: true),
                        RepairLocationAdress = c.String(),
                        RepairDescription = c.String(),
                        CreatedDate = c.DateTime(nullable: false),
                        User_UserId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.RepairId)
                .ForeignKey("dbo.Users", t => t.User_UserId, cascadeDelete: true)
                .Index(t => t.User_UserId);
            
            CreateTable(
                "dbo.Users",
                c => new
                    {
                        UserId = c.Int(nullable: false),
                        UserName = c.String(),
                        UserPhone = c.String(),
                        CreatedDate = c.DateTime(nullable: false),
                        User_UserId = c.Int(),
                    })
                .PrimaryKey(t => t.UserId)
                .ForeignKey("dbo.Users", t => t.User_UserId)
                .Index(t => t.User_UserId);
            
        }
        
        public override void Down()
        {
            // All foreign keys are removed before any table, because each table is referenced by
            // another or by itself.
            DropForeignKey("dbo.Repairs", "User_UserId", "dbo.Users");
            DropForeignKey("dbo.Users", "User_UserId", "dbo.Users");
            DropForeignKey("dbo.RepairImages", "Repair_RepairId", "dbo.Repairs");
            DropIndex("dbo.Users", new[] { "User_UserId" });
            DropIndex("dbo.Repairs", new[] { "User_UserId" });
            DropIndex("dbo.RepairImages", new[] { "Repair_RepairId" });
            DropTable("dbo.Users");
            DropTable("dbo.Repairs");
            DropTable("dbo.RepairImages");
        }
    }
}
