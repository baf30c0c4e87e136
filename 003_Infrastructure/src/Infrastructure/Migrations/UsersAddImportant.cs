/*
 * Adds a required boolean IsImportant column to Users; Down drops it again, losing its stored
 * values.
 */
namespace Infrastructure.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class UsersAddImportant : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Users", "IsImportant", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Users", "IsImportant");
        }
    }
}
