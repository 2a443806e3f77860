/*
 * Adds five columns to the public.useractivity table and drops them again on rollback. Up runs
 * when the migration is applied and Down when it is reverted. The two non-nullable columns get
 * defaults so that existing rows stay valid, and the three nullable ones start as null. The
 * designer half of this partial class lists these same columns under the UserActivity entity.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace SelmeMex.Data.Migrations
{
    /// <inheritdoc />
    public partial class AddActivityApprovalWorkflow : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows need a value for a non-nullable column, so each one gets 0; the short
            // is stored as INTEGER.
            migrationBuilder.AddColumn<short>(
                name: "editapprovalstatus",
                schema: "public",
                table: "useractivity",
                type: "INTEGER",
                nullable: false,
                defaultValue: (short)0);

            // The bool is stored as INTEGER, and existing rows are filled with false.
            migrationBuilder.AddColumn<bool>(
                name: "ismanuallyadded",
                schema: "public",
                table: "useractivity",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Nullable, so existing rows get null and no default is needed; the DateTime is stored
            // as TEXT.
            migrationBuilder.AddColumn<DateTime>(
                name: "pendingendts",
                schema: "public",
                table: "useractivity",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "pendingstartts",
                schema: "public",
                table: "useractivity",
                type: "TEXT",
                nullable: true);

            // No max length is given, so the text length is unbounded.
            migrationBuilder.AddColumn<string>(
                name: "remarks",
                schema: "public",
                table: "useractivity",
                type: "TEXT",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these columns discards any data they hold, so a rollback is not lossless.
            migrationBuilder.DropColumn(
                name: "editapprovalstatus",
                schema: "public",
                table: "useractivity");

            migrationBuilder.DropColumn(
                name: "ismanuallyadded",
                schema: "public",
                table: "useractivity");

            migrationBuilder.DropColumn(
                name: "pendingendts",
                schema: "public",
                table: "useractivity");

            migrationBuilder.DropColumn(
                name: "pendingstartts",
                schema: "public",
                table: "useractivity");

            migrationBuilder.DropColumn(
                name: "remarks",
                schema: "public",
                table: "useractivity");
        }
    }
}
