/*
 * Records the whole entity model of DatabaseContext as the EF Core migrations tooling last saw it:
 * twelve entities, each mapped to a lowercase table in the "public" schema with lowercase column
 * names and a named primary key. When a migration is added, the tooling diffs the current model
 * against this snapshot to produce its Up and Down steps, and then rewrites this file. A hand edit
 * here therefore changes what the next migration contains. No relationships, foreign keys or
 * indexes are declared, so every table stands alone, and each carries the same audit columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;
using SelmeMex.Data;

#nullable disable

namespace SelmeMex.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    partial class DatabaseContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// The entities are named by strings rather than CLR types, so this still builds after an
        /// entity class is renamed or removed. The method only builds metadata and never touches
        /// the database.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Sets the schema for tables that name none, and records which EF Core version wrote
            // the snapshot. Every ToTable below repeats the schema explicitly anyway.
            modelBuilder
                .HasDefaultSchema("public")
                .HasAnnotation("ProductVersion", "10.0.13");

            // Announcement has no block in the target model that AddDeviceProvisioning records,
            // and that migration's Up creates no announcement table.
            modelBuilder.Entity("SelmeMex.Domain.Entities.Announcement", b =>
                {
                    // With no ValueGeneratedOnAdd, this key is treated as never generated. Each
                    // insert must carry an Id chosen by the caller, and reusing an existing Id
                    // fails on pk_announcement.
                    b.Property<long>("Id")
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    // A non-nullable DateTime stored as SQLite TEXT. The provider converts it to
                    // and from a text timestamp, so ordering and range filters in SQL compare
                    // those strings.
                    b.Property<DateTime>("AnnouncementTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("announcementts");

                    b.Property<DateTime>("CreationTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("creationts");

                    // CreationUserId is NOT NULL while the change pair below is nullable, so a row
                    // can be inserted with both change columns left null. The same five audit
                    // columns (creationts, creationuserid, lastchangets, lastchangeuserid,
                    // statustype) appear on every entity in this model.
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

                    // LongDescription is required and unbounded, while ShortDescription is capped
                    // at 300. SQLite does not enforce declared lengths on TEXT columns, so the
                    // caps live only in model metadata.
                    b.Property<string>("LongDescription")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("longdescription");

                    b.Property<string>("ShortDescription")
                        .IsRequired()
                        .HasMaxLength(300)
                        .HasColumnType("TEXT")
                        .HasColumnName("shortdescription");

                    // A short stored as INTEGER with no default or check, so any value in the
                    // short range is accepted by the database.
                    b.Property<short>("StatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("statustype");

                    b.Property<string>("Title")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT")
                        .HasColumnName("title");

                    // HasName fixes the primary key constraint name; changing it here or on the
                    // entity shows up in the next generated migration as a key change.
                    b.HasKey("Id")
                        .HasName("pk_announcement");

                    b.ToTable("announcement", "public");
                });

            modelBuilder.Entity("SelmeMex.Domain.Entities.AppUsage", b =>
                {
                    // ValueGeneratedOnAdd lets SQLite assign the id on insert. EF reads it back
                    // after SaveChanges, so new rows should leave Id at 0.
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    // A plain int with no unit or range recorded in the model.
                    b.Property<int>("ActiveDuration")
                        .HasColumnType("INTEGER")
                        .HasColumnName("activeduration");

                    // AppName and WindowTitle are both required and capped at 200, so an insert
                    // with either one null fails on NOT NULL.
                    b.Property<string>("AppName")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT")
                        .HasColumnName("appname");

                    // BatchId is optional, so rows can be written without one.
                    b.Property<string>("BatchId")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("batchid");

                    b.Property<DateTime>("CreationTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("creationts");

                    b.Property<string>("CreationUserId")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("creationuserid");

                    // EmployeeId is a bare long with no foreign key, so nothing in the database
                    // ties it to a userinfo row.
                    b.Property<long>("EmployeeId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("employeeid");

                    // EndTs is nullable while StartTs is required, so a row can be stored with
                    // only its start.
                    b.Property<DateTime?>("EndTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("endts");

                    // bool maps to INTEGER, stored as 0 or 1.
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

                    b.Property<string>("WindowTitle")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT")
                        .HasColumnName("windowtitle");

                    b.HasKey("Id")
                        .HasName("pk_appusage");

                    b.ToTable("appusage", "public");
                });

            // Config rows get a generated id, but nothing here makes Key unique.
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

                    // DefaultValue, Description, Key and Value are all NOT NULL, so every insert
                    // must supply a non-null string for each.
                    b.Property<string>("DefaultValue")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("defaultvalue");

                    b.Property<string>("Description")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("description");

                    // IsVisibleInUi is stored as 0 or 1; the model gives it no default beyond the
                    // CLR false.
                    b.Property<bool>("IsVisibleInUi")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isvisibleinui");

                    // Key has no unique index, so the database accepts two rows with the same key.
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

            // DeviceHistory holds numeric readings plus the usual audit columns, keyed by a
            // generated id.
            modelBuilder.Entity("SelmeMex.Domain.Entities.DeviceHistory", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    // BatteryStatus, DesignVoltage and EstimatedChargeRemaining are ints with no
                    // range constraint in the model.
                    b.Property<int>("BatteryStatus")
                        .HasColumnType("INTEGER")
                        .HasColumnName("batterystatus");

                    // CpuLoad, CpuTemp, DiskFree, DiskTotal and RamLoad are doubles stored as
                    // SQLite REAL, an 8-byte floating-point value.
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

                    // This table names its employee column empid, while the other tables use
                    // employeeid, so joins on employee must use this name here.
                    b.Property<long>("EmpId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("empid");

                    // EntryTs is required and is separate from creationts, so the two can hold
                    // different instants.
                    b.Property<DateTime>("EntryTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("entryts");

                    b.Property<int>("EstimatedChargeRemaining")
                        .HasColumnType("INTEGER")
                        .HasColumnName("estimatedchargeremaining");

                    // IpAddress is required and declared at 20 characters, a length SQLite itself
                    // does not enforce.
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

            // The columns here must stay the same as those created in AddDeviceProvisioning.Up.
            // That match is what lets the next diff report no change for this table.
            modelBuilder.Entity("SelmeMex.Domain.Entities.DeviceProvisioning", b =>
                {
                    // Generated id, matching the AUTOINCREMENT annotation that the migration puts
                    // on the id column.
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    // ApprovalStatusType is an int while StatusType is a short. Both are INTEGER
                    // in SQLite, so the CLR type only sets the range read back.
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

                    // EmpCode is required with a declared cap of 15, while UserInfo.EmployeeCode
                    // is declared at 10.
                    b.Property<string>("EmpCode")
                        .IsRequired()
                        .HasMaxLength(15)
                        .HasColumnType("TEXT")
                        .HasColumnName("empcode");

                    // EmployeeId has no foreign key or index; lookups by employee scan the table.
                    b.Property<long>("EmployeeId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("employeeid");

                    b.Property<DateTime?>("LastChangeTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangets");

                    b.Property<string>("LastChangeUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangeuserid");

                    // LastCheckedTs is non-nullable. If it is never set, EF writes the CLR default
                    // DateTime.MinValue (year 1), not null.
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

            modelBuilder.Entity("SelmeMex.Domain.Entities.Project", b =>
                {
                    // No ValueGeneratedOnAdd, so project ids come from the caller. Two inserts
                    // with the same Id collide on pk_project.
                    b.Property<long>("Id")
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    // Code is optional and capped at 50; Name is required and capped at 200.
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

                    // IsActive is a separate flag from StatusType; the model does not tie the two
                    // together.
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

            modelBuilder.Entity("SelmeMex.Domain.Entities.Reason", b =>
                {
                    // Reason ids are also caller-supplied, not generated.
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

                    b.Property<string>("Description")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT")
                        .HasColumnName("description");

                    // IdleType is a short with no check constraint.
                    b.Property<short>("IdleType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("idletype");

                    b.Property<DateTime?>("LastChangeTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangets");

                    b.Property<string>("LastChangeUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangeuserid");

                    // Name is required with a cap of 100, narrower than the 200 used for
                    // Description.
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

            modelBuilder.Entity("SelmeMex.Domain.Entities.TaskTypeMaster", b =>
                {
                    // TaskTypeMaster ids are caller-supplied, like those of Project and Reason.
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

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isactive");

                    // IsLeave exists on this entity here but not in the TaskTypeMaster block of
                    // AddDeviceProvisioning's target model.
                    b.Property<bool>("IsLeave")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isleave");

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

            modelBuilder.Entity("SelmeMex.Domain.Entities.TimesheetEntry", b =>
                {
                    // Timesheet rows get a generated local id, separate from the nullable ServerId
                    // below.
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

                    // DateOnly is stored as TEXT holding a date with no time part, so it compares
                    // cleanly against other entrydate values.
                    b.Property<DateOnly>("EntryDate")
                        .HasColumnType("TEXT")
                        .HasColumnName("entrydate");

                    // Hours is stored on its own, and nothing in the model derives it from TimeIn
                    // and TimeOut. For example, 09:00 to 17:30 is 8.5 only if the writer stores
                    // 8.5.
                    b.Property<double>("Hours")
                        .HasColumnType("REAL")
                        .HasColumnName("hours");

                    // IsLeave is stored per entry, independent of the IsLeave flag on
                    // TaskTypeMaster.
                    b.Property<bool>("IsLeave")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isleave");

                    b.Property<DateTime?>("LastChangeTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangets");

                    b.Property<string>("LastChangeUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangeuserid");

                    // ProjectId and TaskTypeId are plain longs with no foreign keys, so the
                    // database accepts ids that have no project or tasktypemaster row.
                    b.Property<long>("ProjectId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("projectid");

                    // ServerId, SyncError and SyncedTs are all nullable, so an entry can be saved
                    // before any of them is known. None of them appear in AddDeviceProvisioning's
                    // target model.
                    b.Property<long?>("ServerId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("serverid");

                    b.Property<short>("StatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("statustype");

                    // SyncError is declared at 500 characters, which is metadata only, since
                    // SQLite TEXT has no length limit.
                    b.Property<string>("SyncError")
                        .HasMaxLength(500)
                        .HasColumnType("TEXT")
                        .HasColumnName("syncerror");

                    b.Property<DateTime?>("SyncedTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("syncedts");

                    b.Property<long>("TaskTypeId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("tasktypeid");

                    // Nullable TimeSpan values stored as TEXT, so an entry can have neither, one,
                    // or both of TimeIn and TimeOut.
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

            modelBuilder.Entity("SelmeMex.Domain.Entities.UserActivity", b =>
                {
                    // UserActivity rows get a generated id, while RefId below is a separate
                    // caller-set long.
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    // ActivityDate is a DateOnly kept apart from StartTs, so the stored day need
                    // not match the date part of StartTs.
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

                    // EditApprovalStatus is a short and IsApproval is a bool; the model places no
                    // rule between them.
                    b.Property<short>("EditApprovalStatus")
                        .HasColumnType("INTEGER")
                        .HasColumnName("editapprovalstatus");

                    b.Property<long>("EmployeeId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("employeeid");

                    b.Property<DateTime?>("EndTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("endts");

                    // EventSeconds is a double, so fractional seconds such as 12.5 are kept.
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

                    // KeyCount, MoveCount, ClickCount and ScrollCount are non-nullable ints, so
                    // each row stores 0 rather than null when nothing was counted.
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

                    // PendingStartTs and PendingEndTs are both nullable and independent of StartTs
                    // and EndTs.
                    b.Property<DateTime?>("PendingEndTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("pendingendts");

                    b.Property<DateTime?>("PendingStartTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("pendingstartts");

                    // Reason is free text with no length cap, kept alongside the numeric ReasonId.
                    b.Property<string>("Reason")
                        .HasColumnType("TEXT")
                        .HasColumnName("reason");

                    // ReasonId is non-nullable with no foreign key, so a row without a reason
                    // stores 0.
                    b.Property<int>("ReasonId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("reasonid");

                    b.Property<long>("RefId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("refid");

                    // Remarks is optional and unbounded.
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

                    // SuspiciousReason is a non-nullable short, so it holds 0 even when
                    // IsSuspiciousActivity is false.
                    b.Property<short>("SuspiciousReason")
                        .HasColumnType("INTEGER")
                        .HasColumnName("suspiciousreason");

                    b.HasKey("Id")
                        .HasName("pk_useractivity");

                    b.ToTable("useractivity", "public");
                });

            modelBuilder.Entity("SelmeMex.Domain.Entities.UserConfig", b =>
                {
                    // UserConfig ids are generated; the table has no index or unique key on
                    // EmployeeId.
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    // AgentModeType and ThemePreference are shorts with no check, so the database
                    // accepts any short value.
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

                    // The interval columns are non-nullable ints with no unit or range recorded,
                    // so 0 is stored when nothing is set.
                    b.Property<int>("DataSyncInterval")
                        .HasColumnType("INTEGER")
                        .HasColumnName("datasyncinterval");

                    b.Property<long>("EmployeeId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("employeeid");

                    b.Property<int>("IdleTimeoutInterval")
                        .HasColumnType("INTEGER")
                        .HasColumnName("idletimeoutinterval");

                    // IsAutoApproval, IsLiveStreamEnable and IsScreenshotCapture are stored as 0
                    // or 1.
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

                    // RefJson is optional and declared at up to 10000 characters. SQLite stores it
                    // as plain TEXT and does not check that it parses as JSON.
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
                    // UserInfo ids are supplied by the caller, since this key has no
                    // ValueGeneratedOnAdd.
                    b.Property<long>("Id")
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    // AuthToken has no length cap, while RefreshToken is declared at 256.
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

                    // DeviceId and DeviceName are optional, so a row can be stored before either
                    // is known.
                    b.Property<string>("DeviceId")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT")
                        .HasColumnName("deviceid");

                    b.Property<string>("DeviceName")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT")
                        .HasColumnName("devicename");

                    // Email, EmployeeCode and FirstName are NOT NULL; LastName may be null.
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

                    // The hash and salt are nullable byte arrays stored as BLOB. EF compares byte
                    // arrays by content when tracking changes.
                    b.Property<byte[]>("LocalPasswordHash")
                        .HasColumnType("BLOB")
                        .HasColumnName("localpasswordhash");

                    b.Property<byte[]>("LocalPasswordSalt")
                        .HasColumnType("BLOB")
                        .HasColumnName("localpasswordsalt");

                    b.Property<string>("RefreshToken")
                        .HasMaxLength(256)
                        .HasColumnType("TEXT")
                        .HasColumnName("refreshtoken");

                    // StartTime, LastSync and TokenExpiry are nullable timestamps stored as TEXT.
                    b.Property<DateTime?>("StartTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("starttime");

                    b.Property<short>("StatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("statustype");

                    b.Property<DateTime?>("TokenExpiry")
                        .HasColumnType("TEXT")
                        .HasColumnName("tokenexpiry");

                    // UserType is a byte, so only values 0 to 255 fit on the CLR side even though
                    // the column is INTEGER.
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
