/*
 * Adds a nullable refreshtoken column to public.userinfo when applied, and drops it when rolled
 * back.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SelmeMex.Data.Migrations
{
    /// <inheritdoc />
    public partial class AddUserInfoRefreshToken : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows need no default value; the 256-character limit matches
            // the RefreshToken property in the target model.
            migrationBuilder.AddColumn<string>(
                name: "refreshtoken",
                schema: "public",
                table: "userinfo",
                type: "TEXT",
                maxLength: 256,
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any refresh tokens stored in it.
            migrationBuilder.DropColumn(
                name: "refreshtoken",
                schema: "public",
                table: "userinfo");
        }
    }
}
