/*
 * Renames the userconfig column isenabledarkmode to themepreference in the public schema, and Down
 * renames it back; stored values carry over unchanged.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SelmeMex.Data.Migrations
{
    /// <inheritdoc />
    public partial class RenameThemePreference : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The target model maps this column as a short, but the rename changes no column type.
            migrationBuilder.RenameColumn(
                name: "isenabledarkmode",
                schema: "public",
                table: "userconfig",
                newName: "themepreference");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // This mirrors Up so that a rollback restores the earlier name.
            migrationBuilder.RenameColumn(
                name: "themepreference",
                schema: "public",
                table: "userconfig",
                newName: "isenabledarkmode");
        }
    }
}
