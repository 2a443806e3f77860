/*
 * Adds a nullable text column syncedts to the public timesheetentry table when applied and drops
 * it on rollback, matching the SyncedTs property in the designer's model.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SelmeMex.Data.Migrations
{
    /// <inheritdoc />
    public partial class AddTimesheetEntrySyncedTs : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows need no default and hold null until a value is written.
            migrationBuilder.AddColumn<DateTime>(
                name: "syncedts",
                schema: "public",
                table: "timesheetentry",
                type: "TEXT",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards any sync timestamps already stored in this column.
            migrationBuilder.DropColumn(
                name: "syncedts",
                schema: "public",
                table: "timesheetentry");
        }
    }
}
