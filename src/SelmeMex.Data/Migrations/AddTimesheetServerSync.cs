#nullable disable
using Microsoft.EntityFrameworkCore.Migrations;

namespace SelmeMex.Data.Migrations
{
    /// <summary>
    /// Adds per-entry sync metadata to timesheet entries:
    ///   • serverid  – the entry's id on the server;
    ///   • syncerror – the last server rejection, kept so a stuck entry is
    ///                 not a silent mismatch.
    /// Both columns are nullable, so existing rows stay valid.
    /// </summary>
    public partial class AddTimesheetServerSync : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable with no default, so rows already in the table get NULL and no backfill is
            // needed.
            migrationBuilder.AddColumn<long>(
                name: "serverid",
                schema: "public",
                table: "timesheetentry",
                type: "INTEGER",
                nullable: true);

            // SQLite does not enforce the 500 length on TEXT, so a longer message is stored unless
            // it is shortened before saving.
            migrationBuilder.AddColumn<string>(
                name: "syncerror",
                schema: "public",
                table: "timesheetentry",
                type: "TEXT",
                maxLength: 500,
                nullable: true);
        }

        /// <summary>
        /// Rolling back drops both columns with their data, so every recorded server id and sync
        /// error is lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "serverid",
                schema: "public",
                table: "timesheetentry");

            migrationBuilder.DropColumn(
                name: "syncerror",
                schema: "public",
                table: "timesheetentry");
        }
    }
}
