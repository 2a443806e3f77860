/*
 * Up adds two nullable BLOB columns for a password hash and salt to public.userinfo, and Down
 * drops the same two, matching the byte[] LocalPasswordHash and LocalPasswordSalt mapping in the
 * model snapshot.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SelmeMex.Data.Migrations
{
    /// <summary>
    /// Adds the local password cache columns to UserInfo.
    /// Additive and nullable — safe against existing databases.
    /// </summary>
    public partial class AddLocalPasswordCache : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Being nullable lets existing rows take the column without a default value, so they
            // start as null.
            migrationBuilder.AddColumn<byte[]>(
                name: "localpasswordhash",
                schema: "public",
                table: "userinfo",
                type: "BLOB",
                nullable: true);

            // The salt sits beside the hash, and nothing here fills either column.
            migrationBuilder.AddColumn<byte[]>(
                name: "localpasswordsalt",
                schema: "public",
                table: "userinfo",
                type: "BLOB",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards any hash and salt values already stored.
            migrationBuilder.DropColumn(
                name: "localpasswordhash",
                schema: "public",
                table: "userinfo");

            migrationBuilder.DropColumn(
                name: "localpasswordsalt",
                schema: "public",
                table: "userinfo");
        }
    }
}
