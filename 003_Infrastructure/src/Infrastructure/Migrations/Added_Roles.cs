/*
 * Entity Framework migration that adds a roles table with unique names and links every user to a
 * role through a required foreign key, with Down undoing it.
 */
using System;
using System.Data.Entity.Migrations;

namespace Infrastructure.Migrations
{
    public partial class Added_Roles : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "dbo.UserRoles",
                c => new
                    {
                        RoleId = c.Int(nullable: false, identity: true),
                        Name = c.String(maxLength: 128),
                    })
                .PrimaryKey(t => t.RoleId)
                .Index(t => t.Name, unique: true);
            
            AddColumn("dbo.Users", "UserRoleRoleId", c => c.Int(nullable: false));
            // When users already exist, one 'User' role is inserted and all users get its new id,
            // so the foreign key added below finds a matching role.
            Sql("IF EXISTS (SELECT 1 FROM dbo.Users) BEGIN INSERT INTO dbo.UserRoles (Name) VALUES ('User'); UPDATE dbo.Users SET UserRoleRoleId = SCOPE_IDENTITY() END");
            CreateIndex("dbo.Users", "UserRoleRoleId");
            // With cascade delete, deleting a role also deletes its users.
            AddForeignKey("dbo.Users", "UserRoleRoleId", "dbo.UserRoles", "RoleId", cascadeDelete: true);
        }
        
        public override void Down()
        {
            // The key is dropped first because the column and table it links cannot be dropped
            // while it exists.
            DropForeignKey("dbo.Users", "UserRoleRoleId", "dbo.UserRoles");
            DropIndex("dbo.UserRoles", new[] { "Name" });
            DropIndex("dbo.Users", new[] { "UserRoleRoleId" });
            DropColumn("dbo.Users", "UserRoleRoleId");
            DropTable("dbo.UserRoles");
        }
    }
}
