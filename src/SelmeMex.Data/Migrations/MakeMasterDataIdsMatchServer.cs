/*
 * Renumbers the locally stored reasons, projects and task types so that each row's primary key
 * equals the server id it carries, then drops the serverid column and turns off autoincrement on
 * those keys. Each table goes through the same sequence, and its referencing column is fixed at
 * each step: useractivity.reasonid for reasons, and timesheetentry.projectid and
 * timesheetentry.tasktypeid for projects and task types. First, rows without a server id are
 * removed. Next, duplicates sharing a server id collapse to the lowest local id. Then references
 * are rewritten to server ids, and only after that do the keys themselves change. Down restores
 * the schema but not the data.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SelmeMex.Data.Migrations
{
    /// <inheritdoc />
    public partial class MakeMasterDataIdsMatchServer : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Rows with no server id have no server id to take on, so they are removed first. Their
            // references are cleared to 0 beforehand, so the renumbering below cannot hand their old
            // id to another reason.
            migrationBuilder.Sql("UPDATE useractivity SET reasonid = 0 WHERE reasonid IN (SELECT id FROM reason WHERE serverid IS NULL);");
            // This must run before the duplicate pass. There, all NULL server ids would fall into
            // one GROUP BY group, and the equality match would never hold for them, so affected
            // references would be set to NULL.
            migrationBuilder.Sql("DELETE FROM reason WHERE serverid IS NULL;");
            // References to duplicates must be moved to the lowest local id sharing their server
            // id before the duplicates are deleted. Otherwise those references would point at
            // removed rows.
            migrationBuilder.Sql(
                """
                UPDATE useractivity
                SET reasonid = (
                    SELECT MIN(r2.id) FROM reason r2
                    WHERE r2.serverid = (SELECT r1.serverid FROM reason r1 WHERE r1.id = useractivity.reasonid)
                )
                WHERE reasonid IN (SELECT id FROM reason);
                """
            );
            // Keeps exactly one row per server id: the lowest local id, which is where the
            // previous statement pointed the references. Example: ids 4 and 9 both carry server id
            // 12, so references to 9 now read 4, and row 9 is deleted here.
            migrationBuilder.Sql("DELETE FROM reason WHERE id NOT IN (SELECT MIN(id) FROM reason GROUP BY serverid);");
            // This runs while reason.id still holds local ids, because the subquery joins on them.
            // A single UPDATE visits each row once, so a reference rewritten to a value equal to
            // another reason's old local id is not remapped a second time. Rows whose id already
            // equals their server id are left untouched.
            migrationBuilder.Sql(
                """
                UPDATE useractivity
                SET reasonid = (SELECT serverid FROM reason WHERE reason.id = useractivity.reasonid)
                WHERE reasonid IN (SELECT id FROM reason WHERE serverid <> id);
                """
            );
            // Keys move in two passes through negative values so that the primary key never
            // collides partway through. Example: id 1 with server id 2 and id 2 with server id 1
            // become -2 and -1 here, then 2 and 1 in the next statement. Setting id = serverid
            // directly would collide.
            migrationBuilder.Sql("UPDATE reason SET id = -serverid WHERE serverid <> id;");
            // Flips each negative id back to positive, which leaves every remaining reason with id
            // equal to its server id.
            migrationBuilder.Sql("UPDATE reason SET id = -id WHERE id < 0;");

            // The same sequence is applied to projects, with timesheetentry.projectid as the
            // referencing column; entries whose project has no server id end up with 0.
            migrationBuilder.Sql("UPDATE timesheetentry SET projectid = 0 WHERE projectid IN (SELECT id FROM project WHERE serverid IS NULL);");
            migrationBuilder.Sql("DELETE FROM project WHERE serverid IS NULL;");
            migrationBuilder.Sql(
                """
                UPDATE timesheetentry
                SET projectid = (
                    SELECT MIN(p2.id) FROM project p2
                    WHERE p2.serverid = (SELECT p1.serverid FROM project p1 WHERE p1.id = timesheetentry.projectid)
                )
                WHERE projectid IN (SELECT id FROM project);
                """
            );
            // One project per server id survives, the same one the preceding update chose as the
            // reference target.
            migrationBuilder.Sql("DELETE FROM project WHERE id NOT IN (SELECT MIN(id) FROM project GROUP BY serverid);");
            migrationBuilder.Sql(
                """
                UPDATE timesheetentry
                SET projectid = (SELECT serverid FROM project WHERE project.id = timesheetentry.projectid)
                WHERE projectid IN (SELECT id FROM project WHERE serverid <> id);
                """
            );
            migrationBuilder.Sql("UPDATE project SET id = -serverid WHERE serverid <> id;");
            migrationBuilder.Sql("UPDATE project SET id = -id WHERE id < 0;");

            // The same sequence again for task types, with timesheetentry.tasktypeid as the
            // referencing column.
            migrationBuilder.Sql("UPDATE timesheetentry SET tasktypeid = 0 WHERE tasktypeid IN (SELECT id FROM tasktypemaster WHERE serverid IS NULL);");
            migrationBuilder.Sql("DELETE FROM tasktypemaster WHERE serverid IS NULL;");
            migrationBuilder.Sql(
                """
                UPDATE timesheetentry
                SET tasktypeid = (
                    SELECT MIN(t2.id) FROM tasktypemaster t2
                    WHERE t2.serverid = (SELECT t1.serverid FROM tasktypemaster t1 WHERE t1.id = timesheetentry.tasktypeid)
                )
                WHERE tasktypeid IN (SELECT id FROM tasktypemaster);
                """
            );
            migrationBuilder.Sql("DELETE FROM tasktypemaster WHERE id NOT IN (SELECT MIN(id) FROM tasktypemaster GROUP BY serverid);");
            migrationBuilder.Sql(
                """
                UPDATE timesheetentry
                SET tasktypeid = (SELECT serverid FROM tasktypemaster WHERE tasktypemaster.id = timesheetentry.tasktypeid)
                WHERE tasktypeid IN (SELECT id FROM tasktypemaster WHERE serverid <> id);
                """
            );
            migrationBuilder.Sql("UPDATE tasktypemaster SET id = -serverid WHERE serverid <> id;");
            migrationBuilder.Sql("UPDATE tasktypemaster SET id = -id WHERE id < 0;");

            // Each renumbering step above reads serverid, so the column is dropped only after all
            // three tables are done.
            migrationBuilder.DropColumn(
                name: "serverid",
                schema: "public",
                table: "tasktypemaster");

            migrationBuilder.DropColumn(
                name: "serverid",
                schema: "public",
                table: "reason");

            migrationBuilder.DropColumn(
                name: "serverid",
                schema: "public",
                table: "project");

            // Autoincrement is removed to match the model, where these ids are not generated on
            // add, so inserts must supply the key themselves.
            migrationBuilder.AlterColumn<long>(
                name: "id",
                schema: "public",
                table: "tasktypemaster",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "INTEGER")
                .OldAnnotation("Sqlite:Autoincrement", true);

            migrationBuilder.AlterColumn<long>(
                name: "id",
                schema: "public",
                table: "reason",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "INTEGER")
                .OldAnnotation("Sqlite:Autoincrement", true);

            migrationBuilder.AlterColumn<long>(
                name: "id",
                schema: "public",
                table: "project",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "INTEGER")
                .OldAnnotation("Sqlite:Autoincrement", true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down reverses the schema only. Autoincrement returns and serverid comes back as
            // nullable with no default, so existing rows hold NULL there, and deleted rows and old
            // local ids are not restored.
            migrationBuilder.AlterColumn<long>(
                name: "id",
                schema: "public",
                table: "tasktypemaster",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "INTEGER")
                .Annotation("Sqlite:Autoincrement", true);

            migrationBuilder.AddColumn<long>(
                name: "serverid",
                schema: "public",
                table: "tasktypemaster",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AlterColumn<long>(
                name: "id",
                schema: "public",
                table: "reason",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "INTEGER")
                .Annotation("Sqlite:Autoincrement", true);

            migrationBuilder.AddColumn<long>(
                name: "serverid",
                schema: "public",
                table: "reason",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AlterColumn<long>(
                name: "id",
                schema: "public",
                table: "project",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "INTEGER")
                .Annotation("Sqlite:Autoincrement", true);

            migrationBuilder.AddColumn<long>(
                name: "serverid",
                schema: "public",
                table: "project",
                type: "INTEGER",
                nullable: true);
        }
    }
}
