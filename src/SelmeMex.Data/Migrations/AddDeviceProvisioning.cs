/*
 * Creates the deviceprovisioning table on the way up and drops it on the way down. The ten columns
 * built in Up match the DeviceProvisioning block in BuildTargetModel and in the snapshot. Apart
 * from the key, no index or constraint is added.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SelmeMex.Data.Migrations
{
    /// <inheritdoc />
    public partial class AddDeviceProvisioning : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The id column carries the SQLite AUTOINCREMENT annotation, so ids of deleted rows
            // are never handed out again.
            migrationBuilder.CreateTable(
                name: "deviceprovisioning",
                schema: "public",
                columns: table => new
                {
                    id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    empcode = table.Column<string>(type: "TEXT", maxLength: 15, nullable: false),
                    approvalstatustype = table.Column<int>(type: "INTEGER", nullable: false),
                    employeeid = table.Column<long>(type: "INTEGER", nullable: false),
                    lastcheckedts = table.Column<DateTime>(type: "TEXT", nullable: false),
                    creationts = table.Column<DateTime>(type: "TEXT", nullable: false),
                    creationuserid = table.Column<string>(type: "TEXT", nullable: false),
                    lastchangets = table.Column<DateTime>(type: "TEXT", nullable: true),
                    lastchangeuserid = table.Column<string>(type: "TEXT", nullable: true),
                    statustype = table.Column<short>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key is named pk_deviceprovisioning to match HasName in the model, so the
                    // next diff sees no key change.
                    table.PrimaryKey("pk_deviceprovisioning", x => x.id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table discards every provisioning row, so rolling back past this
            // migration loses that data.
            migrationBuilder.DropTable(
                name: "deviceprovisioning",
                schema: "public");
        }
    }
}
