using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using SelmeMex.Data;

#nullable disable

namespace SelmeMex.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20260929075449_AddTimesheetServerSync")]
    partial class AddTimesheetServerSync
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasDefaultSchema("public")
                .HasAnnotation("ProductVersion", "10.0.11");

            modelBuilder.Entity("SelmeMex.Domain.Entities.Announcement", b =>
                {
                    b.Property<long>("Id")
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<DateTime>("AnnouncementTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("announcementts");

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

                    b.Property<string>("LongDescription")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("longdescription");

                    b.Property<string>("ShortDescription")
                        .IsRequired()
                        .HasMaxLength(300)
                        .HasColumnType("TEXT")
                        .HasColumnName("shortdescription");

                    b.Property<short>("StatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("statustype");

                    b.Property<string>("Title")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT")
                        .HasColumnName("title");

                    b.HasKey("Id")
                        .HasName("pk_announcement");

                    b.ToTable("announcement", "public");
                });

            modelBuilder.Entity("SelmeMex.Domain.Entities.AppUsage", b =>
                {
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

                    b.Property<long>("EmpId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("empid");

                    b.Property<DateTime>("EntryTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("entryts");

                    b.Property<int>("EstimatedChargeRemaining")
                        .HasColumnType("INTEGER")
                        .HasColumnName("estimatedchargeremaining");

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

            modelBuilder.Entity("SelmeMex.Domain.Entities.DeviceProvisioning", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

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

                    b.Property<string>("EmpCode")
                        .IsRequired()
                        .HasMaxLength(15)
                        .HasColumnType("TEXT")
                        .HasColumnName("empcode");

                    b.Property<long>("EmployeeId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("employeeid");

                    b.Property<DateTime?>("LastChangeTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangets");

                    b.Property<string>("LastChangeUserId")
                        .HasColumnType("TEXT")
                        .HasColumnName("lastchangeuserid");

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
                    b.Property<long>("Id")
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

                    b.Property<string>("Description")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT")
                        .HasColumnName("description");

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

                    b.Property<long>("ProjectId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("projectid");

                    b.Property<long?>("ServerId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("serverid");

                    b.Property<short>("StatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("statustype");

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

                    b.Property<DateTime?>("PendingEndTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("pendingendts");

                    b.Property<DateTime?>("PendingStartTs")
                        .HasColumnType("TEXT")
                        .HasColumnName("pendingstartts");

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

                    b.Property<DateTime?>("StartTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("starttime");

                    b.Property<short>("StatusType")
                        .HasColumnType("INTEGER")
                        .HasColumnName("statustype");

                    b.Property<DateTime?>("TokenExpiry")
                        .HasColumnType("TEXT")
                        .HasColumnName("tokenexpiry");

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
