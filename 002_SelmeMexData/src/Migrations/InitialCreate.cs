using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SelmeMex.Data.Migrations
{
    public partial class InitialCreate : Migration
    {
        /// <summary>
        /// Reverses the initial migration by dropping every table it created, so the rows in those
        /// tables are lost along with the schema.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // If a foreign key is later added between these tables, drop the referencing table
            // before the one it points to, or the drop can fail.
            migrationBuilder.DropTable(
                name: "appusage",
                schema: "public");

            migrationBuilder.DropTable(
                name: "config",
                schema: "public");

            migrationBuilder.DropTable(
                name: "devicehistory",
                schema: "public");

            migrationBuilder.DropTable(
                name: "project",
                schema: "public");

            migrationBuilder.DropTable(
                name: "reason",
                schema: "public");

            migrationBuilder.DropTable(
                name: "tasktypemaster",
                schema: "public");

            migrationBuilder.DropTable(
                name: "timesheetentry",
                schema: "public");

            migrationBuilder.DropTable(
                name: "useractivity",
                schema: "public");

            migrationBuilder.DropTable(
                name: "userconfig",
                schema: "public");

            migrationBuilder.DropTable(
                name: "userinfo",
                schema: "public");
        }
    }
}
