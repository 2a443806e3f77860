/*
 * Builds the starting database schema for the SQLite provider: Up creates ten independent tables
 * and Down drops the same ten. Every table shares one pattern: a 64-bit autoincrement id, a
 * required creation timestamp and user id, an optional last-change timestamp and user id, and a
 * required short statustype, alongside its own data columns. Links between tables, such as
 * employee, project and task type ids, are plain integer columns with no foreign keys or indexes,
 * so neither method depends on the order in which tables are created or dropped. EF Core runs Up
 * when the database is migrated to this point and Down when reverting past it.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SelmeMex.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20260827190323_InitialCreate")]
    public partial class InitialCreate : Migration
    {
        /// <summary>
        /// Creates the ten tables of the first model, each with its primary key.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The id column is INTEGER with the Sqlite:Autoincrement annotation, which makes it
            // SQLite's INTEGER PRIMARY KEY AUTOINCREMENT, so keys are not reused: if the highest
            // row, id 7, is deleted, the next insert still gets 8. DateTime columns such as
            // startts and endts are stored as TEXT. Because endts is nullable, a usage span can be
            // saved before it has an end. The maxLength of 200 on appname and windowtitle is
            // recorded in the model, but a SQLite TEXT column does not enforce it.
            migrationBuilder.CreateTable(
                name: "appusage",
                schema: "public",
                columns: table => new
                {
                    id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    activeduration = table.Column<int>(type: "INTEGER", nullable: false),
                    appname = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    batchid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    creationts = table.Column<DateTime>(type: "TEXT", nullable: false),
                    creationuserid = table.Column<string>(type: "TEXT", nullable: false),
                    employeeid = table.Column<long>(type: "INTEGER", nullable: false),
                    endts = table.Column<DateTime>(type: "TEXT", nullable: true),
                    isidle = table.Column<bool>(type: "INTEGER", nullable: false),
                    lastchangets = table.Column<DateTime>(type: "TEXT", nullable: true),
                    lastchangeuserid = table.Column<string>(type: "TEXT", nullable: true),
                    startts = table.Column<DateTime>(type: "TEXT", nullable: false),
                    statustype = table.Column<short>(type: "INTEGER", nullable: false),
                    windowtitle = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    // Only the primary key is declared here. employeeid and batchid get no index
                    // and no foreign key, so a lookup by employee scans the table, and the
                    // database accepts an employeeid that matches no userinfo row.
                    table.PrimaryKey("pk_appusage", x => x.id);
                });

            // Every text column in config is required and unbounded, including key and value. key
            // has no unique constraint, so nothing at the database level stops two rows from
            // carrying the same key, and code that reads settings has to cope with that.
            migrationBuilder.CreateTable(
                name: "config",
                schema: "public",
                columns: table => new
                {
                    id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    creationts = table.Column<DateTime>(type: "TEXT", nullable: false),
                    creationuserid = table.Column<string>(type: "TEXT", nullable: false),
                    defaultvalue = table.Column<string>(type: "TEXT", nullable: false),
                    description = table.Column<string>(type: "TEXT", nullable: false),
                    isvisibleinui = table.Column<bool>(type: "INTEGER", nullable: false),
                    key = table.Column<string>(type: "TEXT", nullable: false),
                    lastchangets = table.Column<DateTime>(type: "TEXT", nullable: true),
                    lastchangeuserid = table.Column<string>(type: "TEXT", nullable: true),
                    statustype = table.Column<short>(type: "INTEGER", nullable: false),
                    value = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("pk_config", x => x.id);
                });

            // Readings such as cpuload, cputemp, ramload, diskfree and disktotal are required REAL
            // columns, so a reading that was not taken must still be stored as some number rather
            // than NULL. In this table the owner column is named empid rather than employeeid.
            // entryts is a required timestamp separate from the creationts audit stamp. ipaddress
            // is limited to 20 characters in the model only.
            migrationBuilder.CreateTable(
                name: "devicehistory",
                schema: "public",
                columns: table => new
                {
                    id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    batterystatus = table.Column<int>(type: "INTEGER", nullable: false),
                    cpuload = table.Column<double>(type: "REAL", nullable: false),
                    cputemp = table.Column<double>(type: "REAL", nullable: false),
                    creationts = table.Column<DateTime>(type: "TEXT", nullable: false),
                    creationuserid = table.Column<string>(type: "TEXT", nullable: false),
                    designvoltage = table.Column<int>(type: "INTEGER", nullable: false),
                    diskfree = table.Column<double>(type: "REAL", nullable: false),
                    disktotal = table.Column<double>(type: "REAL", nullable: false),
                    empid = table.Column<long>(type: "INTEGER", nullable: false),
                    entryts = table.Column<DateTime>(type: "TEXT", nullable: false),
                    estimatedchargeremaining = table.Column<int>(type: "INTEGER", nullable: false),
                    ipaddress = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    lastchangets = table.Column<DateTime>(type: "TEXT", nullable: true),
                    lastchangeuserid = table.Column<string>(type: "TEXT", nullable: true),
                    ramload = table.Column<double>(type: "REAL", nullable: false),
                    statustype = table.Column<short>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("pk_devicehistory", x => x.id);
                });

            // code is optional with a 50-character model limit, while name is required. isactive
            // is a separate flag from statustype. Neither has a database default, so a row
            // inserted through EF gets whatever the entity holds, which is false and 0 if they
            // were never set.
            migrationBuilder.CreateTable(
                name: "project",
                schema: "public",
                columns: table => new
                {
                    id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    code = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    creationts = table.Column<DateTime>(type: "TEXT", nullable: false),
                    creationuserid = table.Column<string>(type: "TEXT", nullable: false),
                    isactive = table.Column<bool>(type: "INTEGER", nullable: false),
                    lastchangets = table.Column<DateTime>(type: "TEXT", nullable: true),
                    lastchangeuserid = table.Column<string>(type: "TEXT", nullable: true),
                    name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    statustype = table.Column<short>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("pk_project", x => x.id);
                });

            // idletype is a required short stored as INTEGER, so each reason row carries exactly
            // one such value. name is limited to 100 characters and description to 200 in the
            // model, and both are required.
            migrationBuilder.CreateTable(
                name: "reason",
                schema: "public",
                columns: table => new
                {
                    id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    creationts = table.Column<DateTime>(type: "TEXT", nullable: false),
                    creationuserid = table.Column<string>(type: "TEXT", nullable: false),
                    description = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    idletype = table.Column<short>(type: "INTEGER", nullable: false),
                    lastchangets = table.Column<DateTime>(type: "TEXT", nullable: true),
                    lastchangeuserid = table.Column<string>(type: "TEXT", nullable: true),
                    name = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    statustype = table.Column<short>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("pk_reason", x => x.id);
                });

            // Has the same shape as project but without the code column: a required name and an
            // isactive flag beside statustype.
            migrationBuilder.CreateTable(
                name: "tasktypemaster",
                schema: "public",
                columns: table => new
                {
                    id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    creationts = table.Column<DateTime>(type: "TEXT", nullable: false),
                    creationuserid = table.Column<string>(type: "TEXT", nullable: false),
                    isactive = table.Column<bool>(type: "INTEGER", nullable: false),
                    lastchangets = table.Column<DateTime>(type: "TEXT", nullable: true),
                    lastchangeuserid = table.Column<string>(type: "TEXT", nullable: true),
                    name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    statustype = table.Column<short>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("pk_tasktypemaster", x => x.id);
                });

            // entrydate is a DateOnly, and timein and timeout are nullable TimeSpan values, all
            // stored as TEXT. An entry can therefore record hours without clock times, for example
            // hours 7.5 with both times NULL. hours is REAL, so fractional values are kept, but
            // sums are subject to floating-point rounding. projectid and tasktypeid are required
            // longs with no foreign key to project or tasktypemaster.
            migrationBuilder.CreateTable(
                name: "timesheetentry",
                schema: "public",
                columns: table => new
                {
                    id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    creationts = table.Column<DateTime>(type: "TEXT", nullable: false),
                    creationuserid = table.Column<string>(type: "TEXT", nullable: false),
                    description = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    employeeid = table.Column<long>(type: "INTEGER", nullable: false),
                    entrydate = table.Column<DateOnly>(type: "TEXT", nullable: false),
                    hours = table.Column<double>(type: "REAL", nullable: false),
                    isleave = table.Column<bool>(type: "INTEGER", nullable: false),
                    lastchangets = table.Column<DateTime>(type: "TEXT", nullable: true),
                    lastchangeuserid = table.Column<string>(type: "TEXT", nullable: true),
                    projectid = table.Column<long>(type: "INTEGER", nullable: false),
                    statustype = table.Column<short>(type: "INTEGER", nullable: false),
                    tasktypeid = table.Column<long>(type: "INTEGER", nullable: false),
                    timein = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    timeout = table.Column<TimeSpan>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("pk_timesheetentry", x => x.id);
                });

            // The four counters (clickcount, keycount, movecount, scrollcount) are required ints,
            // and eventseconds is a required REAL. activitydate is a DateOnly kept beside the
            // startts and endts DateTime pair, and nothing in the schema ties one to the other.
            // reason is nullable free text while reasonid is a required int, so a row with no
            // chosen reason still needs some reasonid value. refid is a required long with no
            // constraint naming what it refers to.
            migrationBuilder.CreateTable(
                name: "useractivity",
                schema: "public",
                columns: table => new
                {
                    id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    activitydate = table.Column<DateOnly>(type: "TEXT", nullable: false),
                    clickcount = table.Column<int>(type: "INTEGER", nullable: false),
                    creationts = table.Column<DateTime>(type: "TEXT", nullable: false),
                    creationuserid = table.Column<string>(type: "TEXT", nullable: false),
                    employeeid = table.Column<long>(type: "INTEGER", nullable: false),
                    endts = table.Column<DateTime>(type: "TEXT", nullable: true),
                    eventseconds = table.Column<double>(type: "REAL", nullable: false),
                    eventstatustype = table.Column<short>(type: "INTEGER", nullable: false),
                    eventtype = table.Column<short>(type: "INTEGER", nullable: false),
                    isapproval = table.Column<bool>(type: "INTEGER", nullable: false),
                    issuspiciousactivity = table.Column<bool>(type: "INTEGER", nullable: false),
                    keycount = table.Column<int>(type: "INTEGER", nullable: false),
                    lastchangets = table.Column<DateTime>(type: "TEXT", nullable: true),
                    lastchangeuserid = table.Column<string>(type: "TEXT", nullable: true),
                    movecount = table.Column<int>(type: "INTEGER", nullable: false),
                    reason = table.Column<string>(type: "TEXT", nullable: true),
                    reasonid = table.Column<int>(type: "INTEGER", nullable: false),
                    refid = table.Column<long>(type: "INTEGER", nullable: false),
                    scrollcount = table.Column<int>(type: "INTEGER", nullable: false),
                    startts = table.Column<DateTime>(type: "TEXT", nullable: false),
                    statustype = table.Column<short>(type: "INTEGER", nullable: false),
                    suspiciousreason = table.Column<short>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("pk_useractivity", x => x.id);
                });

            // Each interval column is a required int whose unit the schema does not state. Each
            // feature flag, such as isscreenshotcapture or islivestreamenable, is a required
            // boolean stored as INTEGER 0 or 1. refjson is nullable and has the largest model
            // limit in the migration, 10000 characters. employeeid has no unique constraint, so
            // one employee can have several userconfig rows, and code that reads them must choose
            // one.
            migrationBuilder.CreateTable(
                name: "userconfig",
                schema: "public",
                columns: table => new
                {
                    id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    agentmodetype = table.Column<short>(type: "INTEGER", nullable: false),
                    creationts = table.Column<DateTime>(type: "TEXT", nullable: false),
                    creationuserid = table.Column<string>(type: "TEXT", nullable: false),
                    datasyncinterval = table.Column<int>(type: "INTEGER", nullable: false),
                    employeeid = table.Column<long>(type: "INTEGER", nullable: false),
                    idletimeoutinterval = table.Column<int>(type: "INTEGER", nullable: false),
                    isautoapproval = table.Column<bool>(type: "INTEGER", nullable: false),
                    isenabledarkmode = table.Column<bool>(type: "INTEGER", nullable: false),
                    islivestreamenable = table.Column<bool>(type: "INTEGER", nullable: false),
                    isscreenshotcapture = table.Column<bool>(type: "INTEGER", nullable: false),
                    keystrokeinterval = table.Column<int>(type: "INTEGER", nullable: false),
                    lastchangets = table.Column<DateTime>(type: "TEXT", nullable: true),
                    lastchangeuserid = table.Column<string>(type: "TEXT", nullable: true),
                    livestreaminterval = table.Column<int>(type: "INTEGER", nullable: false),
                    mousemonitorinterval = table.Column<int>(type: "INTEGER", nullable: false),
                    refjson = table.Column<string>(type: "TEXT", maxLength: 10000, nullable: true),
                    screenshotinterval = table.Column<int>(type: "INTEGER", nullable: false),
                    statustype = table.Column<short>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("pk_userconfig", x => x.id);
                });

            // authtoken is an unbounded nullable TEXT column and tokenexpiry is a nullable
            // DateTime, so a user row can exist with both empty. email and employeecode are
            // required, with model limits of 50 and 10 characters that SQLite itself does not
            // enforce. usertype is a byte stored as INTEGER, so its values range from 0 to 255.
            // employeeid is a separate required column from the table's own autoincrement id.
            migrationBuilder.CreateTable(
                name: "userinfo",
                schema: "public",
                columns: table => new
                {
                    id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    authtoken = table.Column<string>(type: "TEXT", nullable: true),
                    creationts = table.Column<DateTime>(type: "TEXT", nullable: false),
                    creationuserid = table.Column<string>(type: "TEXT", nullable: false),
                    deviceid = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    devicename = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    email = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    employeecode = table.Column<string>(type: "TEXT", maxLength: 10, nullable: false),
                    employeeid = table.Column<long>(type: "INTEGER", nullable: false),
                    firstname = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    lastchangets = table.Column<DateTime>(type: "TEXT", nullable: true),
                    lastchangeuserid = table.Column<string>(type: "TEXT", nullable: true),
                    lastname = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    lastsync = table.Column<DateTime>(type: "TEXT", nullable: true),
                    starttime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    statustype = table.Column<short>(type: "INTEGER", nullable: false),
                    tokenexpiry = table.Column<DateTime>(type: "TEXT", nullable: true),
                    usertype = table.Column<byte>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("pk_userinfo", x => x.id);
                });
        }

        /// <summary>
        /// Reverses Up by dropping all ten tables, which deletes every stored row along with them.
        /// No table references another through a foreign key, so the drop order carries no
        /// dependency and simply mirrors the creation order.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // DropTable is issued without an existence check, so Down fails on the first table
            // that is missing. It assumes that Up completed in full.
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

            // userinfo is dropped last, and with it every stored authtoken and device value.
            // Reverting this migration on a live database therefore signs out every user the local
            // store knew about.
            migrationBuilder.DropTable(
                name: "userinfo",
                schema: "public");
        }
    }
}
