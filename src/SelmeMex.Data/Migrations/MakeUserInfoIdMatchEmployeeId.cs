/*
 * Changes the SQLite userinfo table so that each row's primary key equals its employeeid and the
 * database no longer assigns it. Up first changes the id column to drop its AUTOINCREMENT setting,
 * which the EF Core SQLite provider carries out by rebuilding the table. It then rewrites the keys
 * with two UPDATE statements that must run in the given order. Down only puts AUTOINCREMENT back
 * and runs no SQL on the data, so ids copied from employeeid stay as they are. BuildTargetModel
 * describes every table as it stands after Up, and in it UserInfo is the one entity whose Id is
 * not generated on add, so code that inserts a UserInfo has to supply the key itself.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using SelmeMex.Data;
#nullable disable

namespace SelmeMex.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20260905104516_MakeUserInfoIdMatchEmployeeId")]
    public class MakeUserInfoIdMatchEmployeeId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The type, the nullability and the CLR type are the same before and after; the only
            // difference is the Sqlite:Autoincrement annotation, which OldAnnotation records as
            // present before Up and which is absent after it. SQLite cannot change a column in
            // place, so the provider creates a new userinfo table without the AUTOINCREMENT
            // keyword, copies the rows over and swaps the new table in for the old one.
            migrationBuilder.AlterColumn<long>(
                name: "id",
                schema: "public",
                table: "userinfo",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "INTEGER")
                .OldAnnotation("Sqlite:Autoincrement", true);

            // This copies each row's employeeid into its primary key. SQLite checks the key row by
            // row, so the copy goes through negative values, as the master data renumbering does:
            // an employee number that equals another row's current id does not collide. Because id
            // is the primary key, two rows with the same employeeid still fail with a uniqueness
            // error. With no rows in userinfo, the statements change nothing and succeed.
            migrationBuilder.Sql("UPDATE userinfo SET id = -employeeid WHERE employeeid <> id;");
            // Restores the sign of every negative id, so it has to run after the first statement.
            // Example: rows (id 1, employeeid 2) and (id 2, employeeid 1) become ids -2 and -1
            // after the first statement, which clash with nothing, and then 2 and 1 after this
            // one, so each id now equals its employeeid. A row whose employeeid already equals its
            // id is skipped by the first statement. A row with employeeid 0 gets id 0 there, which
            // is not below zero, so this statement leaves it at 0.
            migrationBuilder.Sql("UPDATE userinfo SET id = -id WHERE id < 0;");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverses only the schema change: the column again carries the Sqlite:Autoincrement
            // annotation, so the table is rebuilt once more, this time with AUTOINCREMENT. No SQL
            // undoes the key rewrite, so after Down each id still equals its employeeid, and
            // SQLite generates new ids above the largest id present.
            migrationBuilder.AlterColumn<long>(
                name: "id",
                schema: "public",
                table: "userinfo",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "INTEGER")
                .Annotation("Sqlite:Autoincrement", true);
        }

        /// <summary>
        /// Describes the whole database as it stands after Up: ten entities, each with a long Id
        /// key named pk_&lt;table&gt;, lowercase column names and the columns CreationTs,
        /// CreationUserId, LastChangeTs, LastChangeUserId and StatusType. Entities are named by
        /// strings and properties by type arguments, so this model does not change when the entity
        /// classes change later. EF Core passes this model to the SQL generator along with Up's
        /// operations, and the SQLite generator lays out the rebuilt userinfo table from it, so its
        /// column list must match that table. No foreign keys or indexes are declared.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            #pragma warning disable 612, 618
            // The default schema and each ToTable call below name 'public', the same schema that
            // Up and Down pass to AlterColumn.
            modelBuilder
                .HasDefaultSchema("public")
                .HasAnnotation("ProductVersion", "10.0.11");

            // AppName and WindowTitle are NOT NULL and capped at 200 characters, and BatchId is
            // nullable and capped at 50. As with every capped string here, the column type is
            // plain TEXT without a length, so the cap lives only in the model and SQLite stores
            // longer strings unchanged.
            modelBuilder.Entity("SelmeMex.Domain.Entities.AppUsage", b =>
                {
                    // ValueGeneratedOnAdd marks the key as assigned by the database, so when the
                    // entity's Id is still 0, EF Core leaves it out of the INSERT and reads the
                    // new value back. UserInfo is the only entity in this model without it.
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<int>("ActiveDuration")
                        .HasColumnType("INTEGER")
                        .HasColumnName("activeduration");

                    b.Property<string>("AppName")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT")
                        .HasColumnName("appname");

                    b.Property<string>("BatchId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("batchid");

                    // Non-nullable DateTime columns such as CreationTs and StartTs are stored as
                    // TEXT, so comparisons and ORDER BY in raw SQL work on the formatted strings
                    // rather than on numbers.
                    b.Property<DateTime>("CreationTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("creationts");

                    // CreationUserId is a required string, so its column is NOT NULL, while
                    // LastChangeUserId and LastChangeTs further down are nullable; each entity
                    // repeats this pattern.
                    b.Property<string>("CreationUserId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("creationuserid");

                    // employeeid here is a plain INTEGER with no foreign key or index in this
                    // model, so the model does not link it to userinfo.
                    b.Property<long>("EmployeeId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("employeeid");

                    b.Property<DateTime?>("EndTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("endts");

                    // bool properties such as IsIdle map to INTEGER columns holding 0 or 1.
                    b.Property<bool>("IsIdle")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isidle");

                    b.Property<DateTime?>("LastChangeTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangets");

                    b.Property<string>("LastChangeUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangeuserid");

                    b.Property<DateTime>("StartTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("startts");

                    // StatusType is a non-nullable short stored as INTEGER, so a row whose
                    // property is left unset is written with 0.
                    b.Property<short>("StatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("statustype");

                    b.Property<string>("WindowTitle")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT")
                        .HasColumnName("windowtitle");

                    // The primary key constraint is named pk_appusage, following the pk_<table>
                    // naming that every entity uses.
                    b.HasKey("Id")
                        .HasName("pk_appusage");

                    b.ToTable("appusage", "public");
                });

            // Key, Value, DefaultValue and Description are all NOT NULL with no length cap, so an
            // empty string is accepted where null is not.
            modelBuilder.Entity("SelmeMex.Domain.Entities.Config", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreationTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("creationts");

                    b.Property<string>("CreationUserId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("creationuserid");

                    b.Property<string>("DefaultValue")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("defaultvalue");

                    b.Property<string>("Description")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("description");

                    b.Property<bool>("IsVisibleInUi")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isvisibleinui");

                    b.Property<string>("Key")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("key");

                    b.Property<DateTime?>("LastChangeTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangets");

                    b.Property<string>("LastChangeUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangeuserid");

                    b.Property<short>("StatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("statustype");

                    b.Property<string>("Value")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("value");

                    b.HasKey("Id")
                        .HasName("pk_config");

                    b.ToTable("config", "public");
                });

            // CpuLoad, CpuTemp, RamLoad, DiskFree and DiskTotal are doubles in REAL columns, while
            // the battery figures are ints in INTEGER columns.
            modelBuilder.Entity("SelmeMex.Domain.Entities.DeviceHistory", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<int>("BatteryStatus")
                        .HasColumnType("INTEGER")
                        .HasColumnName("batterystatus");

                    b.Property<double>("CpuLoad")
                        .HasColumnType("REAL")
                        .HasColumnName("cpuload");

                    b.Property<double>("CpuTemp")
                        .HasColumnType("REAL")
                        .HasColumnName("cputemp");

                    b.Property<DateTime>("CreationTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("creationts");

                    b.Property<string>("CreationUserId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("creationuserid");

                    b.Property<int>("DesignVoltage")
                        .HasColumnType("INTEGER")
                        .HasColumnName("designvoltage");

                    b.Property<double>("DiskFree")
                        .HasColumnType("REAL")
                        .HasColumnName("diskfree");

                    b.Property<double>("DiskTotal")
                        .HasColumnType("REAL")
                        .HasColumnName("disktotal");

                    // The column here is named empid rather than employeeid, so SQL written
                    // against employeeid in the other tables does not carry over to this one
                    // unchanged.
                    b.Property<long>("EmpId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("empid");

                    // EntryTs is non-nullable, so every devicehistory row stores a timestamp in
                    // addition to CreationTs.
                    b.Property<DateTime>("EntryTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("entryts");

                    b.Property<int>("EstimatedChargeRemaining")
                        .HasColumnType("INTEGER")
                        .HasColumnName("estimatedchargeremaining");

                    // IpAddress is NOT NULL and capped at 20 characters in the model only.
                    b.Property<string>("IpAddress")
                        .IsRequired()
                        .HasMaxLength(20)
                        .HasColumnType("TEXT")
                        .HasColumnName("ipaddress");

                    b.Property<DateTime?>("LastChangeTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangets");

                    b.Property<string>("LastChangeUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangeuserid");

                    b.Property<double>("RamLoad")
                        .HasColumnType("REAL")
                        .HasColumnName("ramload");

                    b.Property<short>("StatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("statustype");

                    b.HasKey("Id")
                        .HasName("pk_devicehistory");

                    b.ToTable("devicehistory", "public");
                });

            // Code is nullable and capped at 50 characters, and Name is required and capped at
            // 200.
            modelBuilder.Entity("SelmeMex.Domain.Entities.Project", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<string>("Code")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("code");

                    b.Property<DateTime>("CreationTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("creationts");

                    b.Property<string>("CreationUserId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("creationuserid");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isactive");

                    b.Property<DateTime?>("LastChangeTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangets");

                    b.Property<string>("LastChangeUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangeuserid");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<short>("StatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("statustype");

                    b.HasKey("Id")
                        .HasName("pk_project");

                    b.ToTable("project", "public");
                });

            // Name is capped at 100 characters and Description at 200, and both are NOT NULL.
            modelBuilder.Entity("SelmeMex.Domain.Entities.Reason", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreationTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("creationts");

                    b.Property<string>("CreationUserId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("creationuserid");

                    b.Property<string>("Description")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT")
                        .HasColumnName("description");

                    // IdleType is a non-nullable short stored as INTEGER, like StatusType.
                    b.Property<short>("IdleType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("idletype");

                    b.Property<DateTime?>("LastChangeTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangets");

                    b.Property<string>("LastChangeUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangeuserid");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<short>("StatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("statustype");

                    b.HasKey("Id")
                        .HasName("pk_reason");

                    b.ToTable("reason", "public");
                });

            // Same column layout as Project apart from having no Code column.
            modelBuilder.Entity("SelmeMex.Domain.Entities.TaskTypeMaster", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreationTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("creationts");

                    b.Property<string>("CreationUserId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("creationuserid");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isactive");

                    b.Property<DateTime?>("LastChangeTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangets");

                    b.Property<string>("LastChangeUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangeuserid");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<short>("StatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("statustype");

                    b.HasKey("Id")
                        .HasName("pk_tasktypemaster");

                    b.ToTable("tasktypemaster", "public");
                });

            // ProjectId and TaskTypeId are plain long columns. This model declares no foreign keys
            // from them to project or tasktypemaster, so the database does not check that a
            // matching row exists.
            modelBuilder.Entity("SelmeMex.Domain.Entities.TimesheetEntry", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreationTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("creationts");

                    b.Property<string>("CreationUserId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("creationuserid");

                    // Description is the one nullable text column here, capped at 500 characters
                    // in the model only.
                    b.Property<string>("Description")
                        .HasMaxLength(500)
                        .HasColumnType("TEXT")
                        .HasColumnName("description");

                    b.Property<long>("EmployeeId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("employeeid");

                    // EntryDate is a DateOnly stored as TEXT, and TimeIn and TimeOut below are
                    // nullable TimeSpans also stored as TEXT, so a row may have a date with
                    // neither time set.
                    b.Property<DateOnly>("EntryDate")
                        .HasColumnType("TEXT")
                        .HasColumnName("entrydate");

                    // Hours is a double in a REAL column.
                    b.Property<double>("Hours")
                        .HasColumnType("REAL")
                        .HasColumnName("hours");

                    b.Property<bool>("IsLeave")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isleave");

                    b.Property<DateTime?>("LastChangeTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangets");

                    b.Property<string>("LastChangeUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangeuserid");

                    b.Property<long>("ProjectId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("projectid");

                    b.Property<short>("StatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("statustype");

                    b.Property<long>("TaskTypeId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("tasktypeid");

                    b.Property<TimeSpan?>("TimeIn")
                        .HasColumnType("TEXT")
                        .HasColumnName("timein");

                    b.Property<TimeSpan?>("TimeOut")
                        .HasColumnType("TEXT")
                        .HasColumnName("timeout");

                    b.HasKey("Id")
                        .HasName("pk_timesheetentry");

                    b.ToTable("timesheetentry", "public");
                });

            // Holds counters (ClickCount, KeyCount, MoveCount and ScrollCount) as ints, several
            // short codes and bool flags, and both a nullable Reason text and a non-nullable
            // ReasonId number.
            modelBuilder.Entity("SelmeMex.Domain.Entities.UserActivity", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<DateOnly>("ActivityDate")
                        .HasColumnType("TEXT")
                        .HasColumnName("activitydate");

                    b.Property<int>("ClickCount")
                        .HasColumnType("INTEGER")
                        .HasColumnName("clickcount");

                    b.Property<DateTime>("CreationTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("creationts");

                    b.Property<string>("CreationUserId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("creationuserid");

                    b.Property<short>("EditApprovalStatus")
                        .HasColumnType("INTEGER")
                        .HasColumnName("editapprovalstatus");

                    b.Property<long>("EmployeeId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("employeeid");

                    b.Property<DateTime?>("EndTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("endts");

                    // EventSeconds is a double in a REAL column, unlike the int counters around
                    // it.
                    b.Property<double>("EventSeconds")
                        .HasColumnType("REAL")
                        .HasColumnName("eventseconds");

                    b.Property<short>("EventStatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("eventstatustype");

                    b.Property<short>("EventType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("eventtype");

                    b.Property<bool>("IsApproval")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isapproval");

                    b.Property<bool>("IsManuallyAdded")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ismanuallyadded");

                    b.Property<bool>("IsSuspiciousActivity")
                        .HasColumnType("INTEGER")
                        .HasColumnName("issuspiciousactivity");

                    b.Property<int>("KeyCount")
                        .HasColumnType("INTEGER")
                        .HasColumnName("keycount");

                    b.Property<DateTime?>("LastChangeTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangets");

                    b.Property<string>("LastChangeUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangeuserid");

                    b.Property<int>("MoveCount")
                        .HasColumnType("INTEGER")
                        .HasColumnName("movecount");

                    // PendingStartTs and PendingEndTs are nullable, unlike StartTs, so a row can
                    // have a start time with no pending times set.
                    b.Property<DateTime?>("PendingEndTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("pendingendts");

                    b.Property<DateTime?>("PendingStartTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("pendingstartts");

                    // Reason and Remarks are nullable text columns with no length cap.
                    b.Property<string>("Reason")
                        .HasColumnType("TEXT")
                        .HasColumnName("reason");

                    b.Property<int>("ReasonId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("reasonid");

                    b.Property<long>("RefId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("refid");

                    b.Property<string>("Remarks")
                        .HasColumnType("TEXT")
                        .HasColumnName("remarks");

                    b.Property<int>("ScrollCount")
                        .HasColumnType("INTEGER")
                        .HasColumnName("scrollcount");

                    b.Property<DateTime>("StartTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("startts");

                    b.Property<short>("StatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("statustype");

                    b.Property<short>("SuspiciousReason")
                        .HasColumnType("INTEGER")
                        .HasColumnName("suspiciousreason");

                    b.HasKey("Id")
                        .HasName("pk_useractivity");

                    b.ToTable("useractivity", "public");
                });

            // Holds six interval settings as ints, three bool flags and RefJson, a nullable string
            // capped at 10000 characters in the model only.
            modelBuilder.Entity("SelmeMex.Domain.Entities.UserConfig", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<short>("AgentModeType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("agentmodetype");

                    b.Property<DateTime>("CreationTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("creationts");

                    b.Property<string>("CreationUserId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("creationuserid");

                    b.Property<int>("DataSyncInterval")
                        .HasColumnType("INTEGER")
                        .HasColumnName("datasyncinterval");

                    // As in the other tables, employeeid here is a plain INTEGER with no foreign
                    // key or index declared.
                    b.Property<long>("EmployeeId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("employeeid");

                    b.Property<int>("IdleTimeoutInterval")
                        .HasColumnType("INTEGER")
                        .HasColumnName("idletimeoutinterval");

                    b.Property<bool>("IsAutoApproval")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isautoapproval");

                    b.Property<bool>("IsLiveStreamEnable")
                        .HasColumnType("INTEGER")
                        .HasColumnName("islivestreamenable");

                    b.Property<bool>("IsScreenshotCapture")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isscreenshotcapture");

                    b.Property<int>("KeyStrokeInterval")
                        .HasColumnType("INTEGER")
                        .HasColumnName("keystrokeinterval");

                    b.Property<DateTime?>("LastChangeTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangets");

                    b.Property<string>("LastChangeUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangeuserid");

                    b.Property<int>("LiveStreamInterval")
                        .HasColumnType("INTEGER")
                        .HasColumnName("livestreaminterval");

                    b.Property<int>("MouseMonitorInterval")
                        .HasColumnType("INTEGER")
                        .HasColumnName("mousemonitorinterval");

                    b.Property<string>("RefJson")
                        .HasMaxLength(10000)
                        .HasColumnType("TEXT")
                        .HasColumnName("refjson");

                    b.Property<int>("ScreenshotInterval")
                        .HasColumnType("INTEGER")
                        .HasColumnName("screenshotinterval");

                    b.Property<short>("StatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("statustype");

                    b.Property<short>("ThemePreference")
                        .HasColumnType("INTEGER")
                        .HasColumnName("themepreference");

                    b.HasKey("Id")
                        .HasName("pk_userconfig");

                    b.ToTable("userconfig", "public");
                });

            modelBuilder.Entity("SelmeMex.Domain.Entities.UserInfo", b =>
                {
                    // Unlike the other nine entities, Id has no ValueGeneratedOnAdd, so EF Core
                    // treats the key as never generated and sends the entity's Id in every INSERT.
                    // An Id left at its default goes in as 0, and a second such row fails on
                    // pk_userinfo. This matches Up, which drops AUTOINCREMENT and sets each
                    // existing id to the row's employeeid.
                    b.Property<long>("Id")
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    // AuthToken and TokenExpiry are both nullable, so a row can exist with neither
                    // value set.
                    b.Property<string>("AuthToken")
                        .HasColumnType("TEXT")
                        .HasColumnName("authtoken");

                    b.Property<DateTime>("CreationTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("creationts");

                    b.Property<string>("CreationUserId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("creationuserid");

                    b.Property<string>("DeviceId")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT")
                        .HasColumnName("deviceid");

                    b.Property<string>("DeviceName")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("devicename");

                    // Email, EmployeeCode and FirstName are NOT NULL, with model-only caps of 50,
                    // 10 and 50 characters, while LastName further down is nullable.
                    b.Property<string>("Email")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("email");

                    b.Property<string>("EmployeeCode")
                        .IsRequired()
                        .HasMaxLength(10)
                        .HasColumnType("TEXT")
                        .HasColumnName("employeecode");

                    // employeeid is the value Up copies into id, and it has no unique index of its
                    // own in this model. The equality of id and employeeid holds for rows that Up
                    // rewrote, and for new rows only if the inserting code sets Id to EmployeeId.
                    b.Property<long>("EmployeeId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("employeeid");

                    b.Property<string>("FirstName")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("firstname");

                    b.Property<DateTime?>("LastChangeTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangets");

                    b.Property<string>("LastChangeUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangeuserid");

                    b.Property<string>("LastName")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("lastname");

                    b.Property<DateTime?>("LastSync")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastsync");

                    // LocalPasswordHash and LocalPasswordSalt are nullable byte arrays in BLOB
                    // columns, so a row may have neither.
                    b.Property<byte[]>("LocalPasswordHash")
                        .HasColumnType("BLOB")
                        .HasColumnName("localpasswordhash");

                    b.Property<byte[]>("LocalPasswordSalt")
                        .HasColumnType("BLOB")
                        .HasColumnName("localpasswordsalt");

                    // StartTime and LastSync are nullable DateTimes stored as TEXT.
                    b.Property<DateTime?>("StartTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("starttime");

                    b.Property<short>("StatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("statustype");

                    b.Property<DateTime?>("TokenExpiry")
                        .HasColumnType("TEXT")
                        .HasColumnName("tokenexpiry");

                    // UserType is a byte stored as INTEGER, so the model allows values from 0 to
                    // 255.
                    b.Property<byte>("UserType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("usertype");

                    b.HasKey("Id")
                        .HasName("pk_userinfo");

                    // Maps the entity to userinfo, the table that Up and Down alter and that the
                    // raw SQL in Up rewrites.
                    b.ToTable("userinfo", "public");
                });
            #pragma warning restore 612, 618
        }
    }
}
