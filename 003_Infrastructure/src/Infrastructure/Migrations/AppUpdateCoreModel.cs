/*
 * Adds an optional ExternalCode string of up to 256 characters to both Companies and Users; Down
 * drops the two columns in reverse order.
 */
namespace Infrastructure.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AppUpdateCoreModel : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Companies", "ExternalCode", c => c.String(maxLength: 256));
            AddColumn("dbo.Users", "ExternalCode", c => c.String(maxLength: 256));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Users", "ExternalCode");
            DropColumn("dbo.Companies", "ExternalCode");
        }
    }
}
