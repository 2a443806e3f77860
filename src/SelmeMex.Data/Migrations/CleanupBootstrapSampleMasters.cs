/*
 * Removes the sample rows in reason, project and tasktypemaster whose serverid is NULL, and
 * records the entity model as it stands after that change. Up runs its SQL statements in the order
 * they are added. For each master table it first sets matching references in useractivity or
 * timesheetentry to 0, then deletes the master rows, so the reference update can still find the
 * ids it needs through its subquery. Down does nothing, so rolling back restores no rows and no
 * references. BuildTargetModel only describes the ten entities, their columns, keys and tables; it
 * changes no data and no schema.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SelmeMex.Data.Migrations
{
    /// <summary>
    /// DbContext ties this migration to DatabaseContext. EF Core orders migrations by the Migration
    /// id and records that id in its history table once Up has run. Renaming the id makes a
    /// database that already applied it see it as pending, so Up would run again. A second run
    /// would also delete any rows added since then with a NULL serverid.
    /// </summary>
    [DbContext(typeof(DatabaseContext))]
    [Migration("20260905114547_CleanupBootstrapSampleMasters")]
    public class CleanupBootstrapSampleMasters : Migration
    {
        /// <summary>
        /// The statements work in pairs, one pair per master table: update the referencing column,
        /// then delete. For example, take reason rows with id 3 (serverid NULL) and id 7 (serverid
        /// 42). A useractivity row with reasonid 3 becomes 0, one with reasonid 7 keeps 7, and only
        /// reason 3 is deleted. Each pair reads only its own master table, so the three pairs do
        /// not depend on each other.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // One-time cleanup of sample masters seeded offline.
            // Only the offline-seeded rows (ServerId IS NULL) are removed -- a
            // master the server actually assigned (ServerId set) is never touched. References to a
            // removed row are cleared to 0 first, so a later renumbering cannot hand its old id to
            // another master.
            migrationBuilder.Sql("UPDATE useractivity SET reasonid = 0 WHERE reasonid IN (SELECT id FROM reason WHERE serverid IS NULL);");
            // This delete must follow the update above it. If the order were reversed, the
            // subquery would find no NULL-serverid reasons, and useractivity rows would keep
            // pointing at ids that no longer exist.
            migrationBuilder.Sql("DELETE FROM reason WHERE serverid IS NULL;");
            // The model declares no foreign key from timesheetentry.projectid to project, so
            // deleting a project removes no timesheet rows. A timesheet row that pointed at a
            // deleted project is left with projectid 0, no project.
            migrationBuilder.Sql("UPDATE timesheetentry SET projectid = 0 WHERE projectid IN (SELECT id FROM project WHERE serverid IS NULL);");
            // The update before this delete selects the same NULL-serverid project ids, so its
            // rows are zeroed while they can still be found. Running this delete first would leave
            // those timesheet rows holding the deleted ids.
            migrationBuilder.Sql("DELETE FROM project WHERE serverid IS NULL;");
            // A timesheet row is checked against tasktypemaster on its own, apart from the project
            // step above. A row that pointed at both a sample project and a sample task type ends
            // with projectid 0 and tasktypeid 0. A row whose task type has a serverid keeps its
            // tasktypeid.
            migrationBuilder.Sql("UPDATE timesheetentry SET tasktypeid = 0 WHERE tasktypeid IN (SELECT id FROM tasktypemaster WHERE serverid IS NULL);");
            // As with the other two tables, this runs only after the tasktypeid update, which
            // needs these rows to still be present to match against.
            migrationBuilder.Sql("DELETE FROM tasktypemaster WHERE serverid IS NULL;");
        }

        /// <summary>
        /// Left empty, so migrating back below this migration only removes its history entry. The
        /// deleted masters stay gone, and the reasonid, projectid and tasktypeid values set to 0
        /// stay 0.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Irreversible cleanup; nothing to restore.
        }

        /// <summary>
        /// Describes each entity as EF Core sees it once this migration is applied: property CLR
        /// types, store column types and names, required flags, maximum lengths, keys and table
        /// names. Nothing here runs against the database. Editing it alters neither the schema nor
        /// the data that Up touches.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Sets public as the default schema for the model. Each ToTable call below also names
            // public explicitly.
            modelBuilder
                .HasDefaultSchema("public")
                .HasAnnotation("ProductVersion", "10.0.11");

            // Each AppUsage row holds an application name and window title with a start time, an
            // end time and an idle flag for an employee. All ten entities in this model share the
            // audit columns creationts, creationuserid, lastchangets and lastchangeuserid, plus a
            // short statustype.
            modelBuilder.Entity("SelmeMex.Domain.Entities.AppUsage", b =>
            {
                // ValueGeneratedOnAdd means the store assigns the id when a row is inserted, so
                // new AppUsage objects leave Id unset. UserInfo is the only entity below without
                // this setting.
                b.Property<long>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER")
                    .HasColumnName("id");

                b.Property<int>("ActiveDuration")
                    .HasColumnType("INTEGER")
                    .HasColumnName("activeduration");

                // AppName and WindowTitle are both required and capped at 200 characters. A null
                // in either fails the required check on save.
                b.Property<string>("AppName")
                    .IsRequired()
                    .HasMaxLength(200)
                    .HasColumnType("TEXT")
                    .HasColumnName("appname");

                // BatchId is optional and capped at 50 characters, unlike the two required text
                // columns.
                b.Property<string>("BatchId")
                    .HasMaxLength(50)
                    .HasColumnType("TEXT")
                    .HasColumnName("batchid");

                // DateTime values are stored in TEXT columns. Timestamps therefore compare as text
                // in raw SQL, such as the statements in Up.
                b.Property<DateTime>("CreationTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("creationts");

                b.Property<string>("CreationUserId")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("creationuserid");

                b.Property<long>("EmployeeId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("employeeid");

                // EndTs is nullable, so a row can exist without an end time, while StartTs is
                // always required.
                b.Property<DateTime?>("EndTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("endts");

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

                // StatusType is a short mapped to an INTEGER column. The same mapping recurs on
                // every entity below.
                b.Property<short>("StatusType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("statustype");

                b.Property<string>("WindowTitle")
                    .IsRequired()
                    .HasMaxLength(200)
                    .HasColumnType("TEXT")
                    .HasColumnName("windowtitle");

                // Id is the only key, named pk_appusage. The model declares no index or foreign
                // key on employeeid.
                b.HasKey("Id")
                    .HasName("pk_appusage");

                b.ToTable("appusage", "public");
            });

            // Config holds key/value rows with a default value, a description and an IsVisibleInUi
            // flag. The model sets no maximum length on Key, Value, DefaultValue or Description,
            // though all four are required.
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

                // Key is required but carries no unique index in this model, so two rows may share
                // one key.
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

            // DeviceHistory stores machine readings per entry time: CPU load and temperature, RAM
            // load, disk free and total, battery figures and an IP address. The employee column
            // here is empid, not the employeeid used by the other entities.
            modelBuilder.Entity("SelmeMex.Domain.Entities.DeviceHistory", b =>
            {
                b.Property<long>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER")
                    .HasColumnName("id");

                b.Property<int>("BatteryStatus")
                    .HasColumnType("INTEGER")
                    .HasColumnName("batterystatus");

                // Load, temperature and disk figures are doubles stored as REAL. The battery and
                // voltage figures are ints stored as INTEGER.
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

                b.Property<long>("EmpId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("empid");

                b.Property<DateTime>("EntryTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("entryts");

                b.Property<int>("EstimatedChargeRemaining")
                    .HasColumnType("INTEGER")
                    .HasColumnName("estimatedchargeremaining");

                // IpAddress is required and capped at 20 characters.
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

            // Project is the first of the three master tables that Up cleans. Its nullable
            // ServerId is the column that Up tests with IS NULL.
            modelBuilder.Entity("SelmeMex.Domain.Entities.Project", b =>
            {
                b.Property<long>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER")
                    .HasColumnName("id");

                // Code is optional and capped at 50 characters, while Name is required and capped
                // at 200.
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

                // IsActive is a bool stored as INTEGER. Up does not look at it: an inactive
                // project that has a serverid is kept, and an active one without a serverid is
                // deleted.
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

                // A long? column, so NULL and any number are distinct states. Up deletes only the
                // NULL rows; a value of 0 is not NULL and survives the cleanup.
                b.Property<long?>("ServerId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("serverid");

                b.Property<short>("StatusType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("statustype");

                b.HasKey("Id")
                    .HasName("pk_project");

                b.ToTable("project", "public");
            });

            // Reason is the master that useractivity.reasonid refers to. Reason.Id is a long,
            // while UserActivity.ReasonId below is an int; the SQL in Up compares the two columns
            // directly.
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

                // IdleType is a short stored as INTEGER. The cleanup deletes by serverid alone,
                // whatever the idle type.
                b.Property<short>("IdleType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("idletype");

                b.Property<DateTime?>("LastChangeTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastchangets");

                b.Property<string>("LastChangeUserId")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastchangeuserid");

                // Name is required and capped at 100 characters, while Description is capped at
                // 200.
                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(100)
                    .HasColumnType("TEXT")
                    .HasColumnName("name");

                // Same nullable ServerId as Project. A reason is deleted by Up only when this is
                // NULL.
                b.Property<long?>("ServerId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("serverid");

                b.Property<short>("StatusType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("statustype");

                b.HasKey("Id")
                    .HasName("pk_reason");

                b.ToTable("reason", "public");
            });

            // TaskTypeMaster is the third table Up cleans, and timesheetentry.tasktypeid refers to
            // it. It has the same shape as Project except for the Code column.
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

                // Up's tasktypemaster statements test only this nullable column.
                b.Property<long?>("ServerId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("serverid");

                b.Property<short>("StatusType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("statustype");

                b.HasKey("Id")
                    .HasName("pk_tasktypemaster");

                b.ToTable("tasktypemaster", "public");
            });

            // TimesheetEntry records hours an employee logged against a project and a task type on
            // a date, with optional times in and out and a leave flag. Both reference columns
            // cleared by Up live here.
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

                b.Property<string>("Description")
                    .HasMaxLength(500)
                    .HasColumnType("TEXT")
                    .HasColumnName("description");

                b.Property<long>("EmployeeId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("employeeid");

                // EntryDate is a DateOnly stored as TEXT, and Hours is a double stored as REAL.
                b.Property<DateOnly>("EntryDate")
                    .HasColumnType("TEXT")
                    .HasColumnName("entrydate");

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

                // ProjectId and TaskTypeId are non-nullable longs, so a row cannot hold NULL in
                // them. This is why Up writes 0 to mark a row as having no project or no task
                // type.
                b.Property<long>("ProjectId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("projectid");

                b.Property<short>("StatusType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("statustype");

                b.Property<long>("TaskTypeId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("tasktypeid");

                // TimeIn and TimeOut are nullable TimeSpans stored as TEXT, so an entry may record
                // hours without clock times.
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

            // UserActivity holds one activity span per employee with event type and status, input
            // counts, approval and suspicion fields, and a reason. Only reasonid is touched by Up.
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

                // EditApprovalStatus, EventStatusType, EventType and SuspiciousReason are shorts
                // stored as INTEGER, like StatusType.
                b.Property<short>("EditApprovalStatus")
                    .HasColumnType("INTEGER")
                    .HasColumnName("editapprovalstatus");

                b.Property<long>("EmployeeId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("employeeid");

                b.Property<DateTime?>("EndTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("endts");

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

                // PendingStartTs and PendingEndTs are nullable and sit beside the required StartTs
                // and the nullable EndTs.
                b.Property<DateTime?>("PendingEndTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("pendingendts");

                b.Property<DateTime?>("PendingStartTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("pendingstartts");

                // Reason is a free text column separate from ReasonId. Up zeroes only reasonid, so
                // any text stored here stays on the row after its reason master is deleted.
                b.Property<string>("Reason")
                    .HasColumnType("TEXT")
                    .HasColumnName("reason");

                // ReasonId is a non-nullable int, so Up stores 0 in it rather than NULL when the
                // referenced reason is removed.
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

            // UserConfig holds per-employee settings: agent mode, intervals for sync, idle
            // timeout, keystrokes, mouse, screenshots and live stream, feature flags and a theme
            // preference.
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

                // The interval columns are plain ints. The model itself sets no range or unit for
                // them.
                b.Property<int>("DataSyncInterval")
                    .HasColumnType("INTEGER")
                    .HasColumnName("datasyncinterval");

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

                // RefJson is optional text capped at 10000 characters. It is the largest length
                // limit in the model.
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

            // UserInfo holds the employee's identity, device, token and local password fields. Its
            // table is not touched by Up.
            modelBuilder.Entity("SelmeMex.Domain.Entities.UserInfo", b =>
            {
                // Unlike the other nine entities, Id has no ValueGeneratedOnAdd. The code that
                // inserts a UserInfo row supplies its id instead of having one assigned on insert.
                b.Property<long>("Id")
                    .HasColumnType("INTEGER")
                    .HasColumnName("id");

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

                // Email, EmployeeCode and FirstName are required. EmployeeCode is capped at 10
                // characters and the name and email fields at 50.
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

                // LocalPasswordHash and LocalPasswordSalt are nullable byte arrays stored as BLOB,
                // so a user row can exist with neither value set.
                b.Property<byte[]>("LocalPasswordHash")
                    .HasColumnType("BLOB")
                    .HasColumnName("localpasswordhash");

                b.Property<byte[]>("LocalPasswordSalt")
                    .HasColumnType("BLOB")
                    .HasColumnName("localpasswordsalt");

                b.Property<DateTime?>("StartTime")
                    .HasColumnType("TEXT")
                    .HasColumnName("starttime");

                b.Property<short>("StatusType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("statustype");

                // TokenExpiry is nullable, like the AuthToken it sits beside.
                b.Property<DateTime?>("TokenExpiry")
                    .HasColumnType("TEXT")
                    .HasColumnName("tokenexpiry");

                // UserType is a byte stored as INTEGER. It is the only byte-typed property in the
                // model.
                b.Property<byte>("UserType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("usertype");

                b.HasKey("Id")
                    .HasName("pk_userinfo");

                b.ToTable("userinfo", "public");
            });
#pragma warning restore 612, 618
        }
    }
}
