/*
 * Adds a required leave flag to the task-type master table and records the full entity model as it
 * stands once that change is applied. Up adds the isleave column with a false default so that rows
 * already in the table get a value, and Down drops the column, which discards the stored flags.
 * BuildTargetModel does not run against the database. It only describes the model, and Entity
 * Framework reads it as metadata for this migration. That model holds twelve entities, each mapped
 * to a lower-case table in the public schema with a named primary key and no declared
 * relationships or indexes.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace SelmeMex.Data.Migrations;

/// <inheritdoc />
[DbContext(typeof(DatabaseContext))]
[Migration("20261028183453_AddTaskTypeIsLeave")]
public class AddTaskTypeIsLeave : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // A NOT NULL column added to a table that already has rows needs a value for those rows,
        // so the false default is written into each one. For example, a table holding three task
        // types ends up with isleave stored as 0 in all three, and none of them counts as leave
        // until it is updated. Because the default fills every existing row, Up does not depend on
        // the table being empty. The bool gets the INTEGER store type, matching every other flag
        // column in the target model below.
        migrationBuilder.AddColumn<bool>(
            name: "isleave",
            schema: "public",
            table: "tasktypemaster",
            type: "INTEGER",
            nullable: false,
            defaultValue: false);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Reverses Up by removing only this column and leaving the rest of tasktypemaster as it
        // was. The flag values are lost, so running Up again afterwards resets every row to false
        // instead of restoring what was stored before.
        migrationBuilder.DropColumn(
            name: "isleave",
            schema: "public",
            table: "tasktypemaster");
    }

    /// <inheritdoc />
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
#pragma warning disable 612, 618
        // The default schema sends entities without an explicit schema to public, and each ToTable
        // call below names the same schema. The annotation only labels the model with the tooling
        // that built it and does not affect any table.
        modelBuilder
            .HasDefaultSchema("public")
            .HasAnnotation("ProductVersion", "10.0.13");

        // Every entity in this model carries the same audit columns. The creation timestamp and
        // creating user are required, while the last-change timestamp and user are nullable, so a
        // row can be stored without any last-change data but never without creation data.
        modelBuilder.Entity("SelmeMex.Domain.Entities.Announcement", b =>
            {
                // This key has no ValueGeneratedOnAdd, so in this model the id is not generated on
                // insert and a new announcement must already have its id set. The same holds for
                // Project, Reason, TaskTypeMaster and UserInfo. The other seven entities mark
                // their ids as generated on add.
                b.Property<long>("Id")
                    .HasColumnType("INTEGER")
                    .HasColumnName("id");

                // This DateTime is mapped to the TEXT store type, as is every DateTime, DateOnly
                // and TimeSpan in this model, so none of the timestamps here uses a numeric
                // column.
                b.Property<DateTime>("AnnouncementTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("announcementts");

                // This is required like every creation timestamp here, being a non-nullable
                // DateTime, while LastChangeTs a few properties below is nullable.
                b.Property<DateTime>("CreationTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("creationts");

                b.Property<string>("CreationUserId")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("creationuserid");

                b.Property<DateTime?>("LastChangeTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastchangets");

                b.Property<string>("LastChangeUserId")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastchangeuserid");

                // Required but given no maximum length, unlike ShortDescription and Title, which
                // carry the only length limits on this entity.
                b.Property<string>("LongDescription")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("longdescription");

                b.Property<string>("ShortDescription")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("shortdescription")
                    .HasMaxLength(300);

                // StatusType is a short stored as INTEGER and appears on all twelve entities. The
                // values it takes are not defined anywhere in this model.
                b.Property<short>("StatusType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("statustype");

                b.Property<string>("Title")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("title")
                    .HasMaxLength(200);

                // Primary keys follow a pk_ plus table-name pattern. The same pattern is used for
                // every entity, so a renamed table would normally come with a renamed key name.
                b.HasKey("Id")
                    .HasName("pk_announcement");

                b.ToTable("announcement", "public");
            });

        // Records a span of usage for one application window per row, with its own batch label and
        // idle flag.
        modelBuilder.Entity("SelmeMex.Domain.Entities.AppUsage", b =>
            {
                // ValueGeneratedOnAdd marks this id as produced on insert, so new rows are added
                // without setting it.
                b.Property<long>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER")
                    .HasColumnName("id");

                // Stored as a plain integer count, separate from the StartTs and EndTs timestamps.
                // Nothing in the model ties it to the gap between those two values.
                b.Property<int>("ActiveDuration")
                    .HasColumnType("INTEGER")
                    .HasColumnName("activeduration");

                b.Property<string>("AppName")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("appname")
                    .HasMaxLength(200);

                // Optional, up to 50 characters, so rows can be saved before any batch value is
                // assigned.
                b.Property<string>("BatchId")
                    .HasColumnType("TEXT")
                    .HasColumnName("batchid")
                    .HasMaxLength(50);

                b.Property<DateTime>("CreationTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("creationts");

                b.Property<string>("CreationUserId")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("creationuserid");

                // Holds an employee id as a plain long. No foreign key is declared, so the schema
                // does not check it against any other table.
                b.Property<long>("EmployeeId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("employeeid");

                // Nullable while StartTs is required, so a row can be stored with a start time and
                // no end time.
                b.Property<DateTime?>("EndTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("endts");

                // Like every bool in this model, IsIdle is stored in an INTEGER column.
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

                b.Property<short>("StatusType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("statustype");

                // Required and capped at 200 characters, the same limit as AppName.
                b.Property<string>("WindowTitle")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("windowtitle")
                    .HasMaxLength(200);

                b.HasKey("Id")
                    .HasName("pk_appusage");

                b.ToTable("appusage", "public");
            });

        // Stores configuration entries as text key and value pairs, each with a default value, a
        // description and a flag for whether it is shown in the interface.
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

                // Required, so every entry keeps a default value stored next to its current Value.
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

                // Required, but the model declares no index or unique constraint on Key. Two rows
                // with the same key are therefore not rejected by the schema.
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

                // Value is required text with no length limit, and the model gives it no type of
                // its own, so any value is stored as a string.
                b.Property<string>("Value")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("value");

                b.HasKey("Id")
                    .HasName("pk_config");

                b.ToTable("config", "public");
            });

        // Holds one snapshot of device readings per row, covering processor, memory, disk and
        // battery figures, the IP address and the entry time.
        modelBuilder.Entity("SelmeMex.Domain.Entities.DeviceHistory", b =>
            {
                b.Property<long>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER")
                    .HasColumnName("id");

                b.Property<int>("BatteryStatus")
                    .HasColumnType("INTEGER")
                    .HasColumnName("batterystatus");

                // Load, temperature and disk figures are doubles mapped to REAL columns, so
                // fractional readings are kept rather than rounded.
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

                // This entity names its employee column EmpId where the others use EmployeeId, so
                // any query against it has to use this name.
                b.Property<long>("EmpId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("empid");

                // A required entry timestamp kept apart from the audit creation timestamp above.
                b.Property<DateTime>("EntryTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("entryts");

                // Battery figures are integers, unlike the REAL processor and disk readings.
                b.Property<int>("EstimatedChargeRemaining")
                    .HasColumnType("INTEGER")
                    .HasColumnName("estimatedchargeremaining");

                // Required and capped at 20 characters.
                b.Property<string>("IpAddress")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("ipaddress")
                    .HasMaxLength(20);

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

        // Holds one provisioning record per row, linking an employee id and employee code to an
        // approval status and a last-checked time.
        modelBuilder.Entity("SelmeMex.Domain.Entities.DeviceProvisioning", b =>
            {
                b.Property<long>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER")
                    .HasColumnName("id");

                // Typed as int, while StatusType on this same entity is a short. Both end up in
                // INTEGER columns.
                b.Property<int>("ApprovalStatusType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("approvalstatustype");

                b.Property<DateTime>("CreationTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("creationts");

                b.Property<string>("CreationUserId")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("creationuserid");

                // Required, with a 15-character cap. UserInfo.EmployeeCode is capped at 10.
                b.Property<string>("EmpCode")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("empcode")
                    .HasMaxLength(15);

                b.Property<long>("EmployeeId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("employeeid");

                b.Property<DateTime?>("LastChangeTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastchangets");

                b.Property<string>("LastChangeUserId")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastchangeuserid");

                // A non-nullable DateTime, so a provisioning row cannot be stored without a
                // last-checked time.
                b.Property<DateTime>("LastCheckedTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastcheckedts");

                b.Property<short>("StatusType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("statustype");

                b.HasKey("Id")
                    .HasName("pk_deviceprovisioning");

                b.ToTable("deviceprovisioning", "public");
            });

        // Holds the projects that timesheet entries refer to through ProjectId, each with an
        // optional code and a required name.
        modelBuilder.Entity("SelmeMex.Domain.Entities.Project", b =>
            {
                b.Property<long>("Id")
                    .HasColumnType("INTEGER")
                    .HasColumnName("id");

                // Optional, so a project can exist without a code, and capped at 50 characters.
                b.Property<string>("Code")
                    .HasColumnType("TEXT")
                    .HasColumnName("code")
                    .HasMaxLength(50);

                b.Property<DateTime>("CreationTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("creationts");

                b.Property<string>("CreationUserId")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("creationuserid");

                // An active flag kept separately from StatusType, which this entity also has.
                b.Property<bool>("IsActive")
                    .HasColumnType("INTEGER")
                    .HasColumnName("isactive");

                b.Property<DateTime?>("LastChangeTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastchangets");

                b.Property<string>("LastChangeUserId")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastchangeuserid");

                // Required and capped at 200 characters, the same limit as TaskTypeMaster.Name.
                b.Property<string>("Name")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("name")
                    .HasMaxLength(200);

                b.Property<short>("StatusType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("statustype");

                b.HasKey("Id")
                    .HasName("pk_project");

                b.ToTable("project", "public");
            });

        // Holds named reasons with a description and an idle type.
        modelBuilder.Entity("SelmeMex.Domain.Entities.Reason", b =>
            {
                b.Property<long>("Id")
                    .HasColumnType("INTEGER")
                    .HasColumnName("id");

                b.Property<DateTime>("CreationTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("creationts");

                b.Property<string>("CreationUserId")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("creationuserid");

                // Capped at 200 characters, twice the 100-character limit on Name below.
                b.Property<string>("Description")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("description")
                    .HasMaxLength(200);

                // Stored as a short. The meanings of its values are not defined in this model.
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
                    .HasColumnType("TEXT")
                    .HasColumnName("name")
                    .HasMaxLength(100);

                b.Property<short>("StatusType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("statustype");

                b.HasKey("Id")
                    .HasName("pk_reason");

                b.ToTable("reason", "public");
            });

        // Holds task types, each with a name, an active flag and, from this migration on, a leave
        // flag.
        modelBuilder.Entity("SelmeMex.Domain.Entities.TaskTypeMaster", b =>
            {
                b.Property<long>("Id")
                    .HasColumnType("INTEGER")
                    .HasColumnName("id");

                b.Property<DateTime>("CreationTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("creationts");

                b.Property<string>("CreationUserId")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("creationuserid");

                // IsActive is a separate flag from the IsLeave flag that follows.
                b.Property<bool>("IsActive")
                    .HasColumnType("INTEGER")
                    .HasColumnName("isactive");

                // The property that Up creates. Its name, bool type, INTEGER store type and
                // isleave column match the AddColumn call, so the recorded model and the database
                // agree after Up runs.
                b.Property<bool>("IsLeave")
                    .HasColumnType("INTEGER")
                    .HasColumnName("isleave");

                b.Property<DateTime?>("LastChangeTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastchangets");

                b.Property<string>("LastChangeUserId")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastchangeuserid");

                // Required, with a maximum of 200 characters.
                b.Property<string>("Name")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("name")
                    .HasMaxLength(200);

                b.Property<short>("StatusType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("statustype");

                b.HasKey("Id")
                    .HasName("pk_tasktypemaster");

                b.ToTable("tasktypemaster", "public");
            });

        // Holds one timesheet line per row: employee, date, project, task type, hours, optional in
        // and out times, and server sync fields.
        modelBuilder.Entity("SelmeMex.Domain.Entities.TimesheetEntry", b =>
            {
                // The local id is generated on add. ServerId below is a separate nullable value
                // and is not used as the key.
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
                    .HasColumnType("TEXT")
                    .HasColumnName("description")
                    .HasMaxLength(500);

                b.Property<long>("EmployeeId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("employeeid");

                // A DateOnly stored as TEXT, with no time part, unlike the DateTime columns.
                b.Property<DateOnly>("EntryDate")
                    .HasColumnType("TEXT")
                    .HasColumnName("entrydate");

                // Hours are a double in a REAL column, so fractional values such as 7.5 are kept
                // exactly as entered.
                b.Property<double>("Hours")
                    .HasColumnType("REAL")
                    .HasColumnName("hours");

                // The entry keeps its own leave flag in addition to the one on its task type.
                // Nothing in the model keeps the two values in step.
                b.Property<bool>("IsLeave")
                    .HasColumnType("INTEGER")
                    .HasColumnName("isleave");

                b.Property<DateTime?>("LastChangeTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastchangets");

                b.Property<string>("LastChangeUserId")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastchangeuserid");

                // A plain long. No foreign key to project is declared, so the schema does not
                // check that the project exists.
                b.Property<long>("ProjectId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("projectid");

                // Nullable, so an entry can exist with no server id. SyncedTs and SyncError below
                // are nullable in the same way.
                b.Property<long?>("ServerId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("serverid");

                b.Property<short>("StatusType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("statustype");

                // Optional, capped at 500 characters, the same limit as Description.
                b.Property<string>("SyncError")
                    .HasColumnType("TEXT")
                    .HasColumnName("syncerror")
                    .HasMaxLength(500);

                b.Property<DateTime?>("SyncedTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("syncedts");

                // A plain long with no declared foreign key to tasktypemaster, so the isleave flag
                // is reached only by a join written in queries.
                b.Property<long>("TaskTypeId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("tasktypeid");

                // Nullable TimeSpan stored as TEXT. TimeOut is nullable too, so an entry can
                // record hours without either time.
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

        // Holds activity events per employee and date, with input counts, timing,
        // suspicious-activity fields and pending start and end times.
        modelBuilder.Entity("SelmeMex.Domain.Entities.UserActivity", b =>
            {
                b.Property<long>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER")
                    .HasColumnName("id");

                b.Property<DateOnly>("ActivityDate")
                    .HasColumnType("TEXT")
                    .HasColumnName("activitydate");

                // Click, key, move and scroll counts are each stored as a separate int column.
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

                // EditApprovalStatus, EventStatusType, EventType and SuspiciousReason are all
                // shorts stored as INTEGER.
                b.Property<short>("EditApprovalStatus")
                    .HasColumnType("INTEGER")
                    .HasColumnName("editapprovalstatus");

                b.Property<long>("EmployeeId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("employeeid");

                b.Property<DateTime?>("EndTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("endts");

                // Event duration is kept as a REAL number of seconds, separate from the StartTs
                // and EndTs timestamps.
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

                // PendingStartTs and PendingEndTs are both nullable, separate from the required
                // StartTs and the nullable EndTs.
                b.Property<DateTime?>("PendingEndTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("pendingendts");

                b.Property<DateTime?>("PendingStartTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("pendingstartts");

                // Free text with no length limit, kept alongside the numeric ReasonId below.
                b.Property<string>("Reason")
                    .HasColumnType("TEXT")
                    .HasColumnName("reason");

                // Typed as int, while Reason.Id is a long. No relationship between them is
                // declared.
                b.Property<int>("ReasonId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("reasonid");

                // A plain long with no declared relationship.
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

        // Holds per-employee settings: agent mode, sync, idle, keystroke, mouse, screenshot and
        // live-stream intervals, approval and capture flags, theme, and a JSON text field.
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

                // The intervals are stored as plain ints. The model records no unit for them.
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

                // Optional, capped at 10000 characters, the largest limit in this model.
                b.Property<string>("RefJson")
                    .HasColumnType("TEXT")
                    .HasColumnName("refjson")
                    .HasMaxLength(10000);

                b.Property<int>("ScreenshotInterval")
                    .HasColumnType("INTEGER")
                    .HasColumnName("screenshotinterval");

                b.Property<short>("StatusType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("statustype");

                // Stored as a short, like StatusType and AgentModeType.
                b.Property<short>("ThemePreference")
                    .HasColumnType("INTEGER")
                    .HasColumnName("themepreference");

                b.HasKey("Id")
                    .HasName("pk_userconfig");

                b.ToTable("userconfig", "public");
            });

        // Holds the user's profile, device details, token fields and local password material.
        modelBuilder.Entity("SelmeMex.Domain.Entities.UserInfo", b =>
            {
                b.Property<long>("Id")
                    .HasColumnType("INTEGER")
                    .HasColumnName("id");

                // AuthToken has no length limit, while RefreshToken below is capped at 256
                // characters.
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
                    .HasColumnType("TEXT")
                    .HasColumnName("deviceid")
                    .HasMaxLength(100);

                b.Property<string>("DeviceName")
                    .HasColumnType("TEXT")
                    .HasColumnName("devicename")
                    .HasMaxLength(50);

                // Required and capped at 50 characters. No unique index is declared, so the schema
                // does not block two users with the same address.
                b.Property<string>("Email")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("email")
                    .HasMaxLength(50);

                // Required and capped at 10 characters, shorter than the 15 allowed for EmpCode on
                // DeviceProvisioning.
                b.Property<string>("EmployeeCode")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("employeecode")
                    .HasMaxLength(10);

                b.Property<long>("EmployeeId")
                    .HasColumnType("INTEGER")
                    .HasColumnName("employeeid");

                b.Property<string>("FirstName")
                    .IsRequired()
                    .HasColumnType("TEXT")
                    .HasColumnName("firstname")
                    .HasMaxLength(50);

                b.Property<DateTime?>("LastChangeTs")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastchangets");

                b.Property<string>("LastChangeUserId")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastchangeuserid");

                b.Property<string>("LastName")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastname")
                    .HasMaxLength(50);

                b.Property<DateTime?>("LastSync")
                    .HasColumnType("TEXT")
                    .HasColumnName("lastsync");

                // Byte arrays map to BLOB. Hash and salt are separate nullable columns, so a user
                // can be stored with neither.
                b.Property<byte[]>("LocalPasswordHash")
                    .HasColumnType("BLOB")
                    .HasColumnName("localpasswordhash");

                b.Property<byte[]>("LocalPasswordSalt")
                    .HasColumnType("BLOB")
                    .HasColumnName("localpasswordsalt");

                b.Property<string>("RefreshToken")
                    .HasColumnType("TEXT")
                    .HasColumnName("refreshtoken")
                    .HasMaxLength(256);

                b.Property<DateTime?>("StartTime")
                    .HasColumnType("TEXT")
                    .HasColumnName("starttime");

                b.Property<short>("StatusType")
                    .HasColumnType("INTEGER")
                    .HasColumnName("statustype");

                b.Property<DateTime?>("TokenExpiry")
                    .HasColumnType("TEXT")
                    .HasColumnName("tokenexpiry");

                // A byte stored in an INTEGER column, the only byte-typed property in this model.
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
