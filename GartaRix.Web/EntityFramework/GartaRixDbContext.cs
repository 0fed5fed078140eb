/*
 * Defines the EF6 context on ABP's DbContext. Its DbSets cover users, roles, tenants, login
 * attempts, settings, notifications, system tables, training base data and training-camp data. The
 * connection comes from the name or string passed in, using the SQLite provider setup named by the
 * DbConfigurationType attribute. Model building adds key rules for ABP's notification entities.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using Abp.Configuration;
using Abp.EntityFramework;
using Abp.Notifications;
using GartaRix.Authorization.Roles;
using GartaRix.Authorization.Users;
using GartaRix.BaseInfo;
using GartaRix.BasicInfo;
using GartaRix.MultiTenancy;
using GartaRix.TrainingCamp;
using IwbZero.Authorization.Base.SystemInfo;
using IwbZero.Authorization.Base.Users;

namespace GartaRix.EntityFramework
{
    /// <summary>
    /// The one EF6 context of the project (SQLite; tables come from Sql/Schema.sql, EF6 never creates them).
    /// </summary>
    [DbConfigurationType(typeof(GartaRixDbConfiguration))]
    public class GartaRixDbContext : AbpDbContext
    {
        /// <summary>
        /// Lazy loading is off: the only virtual navigations are ABP's CreatorUser/LastModifierUser/DeleterUser, and a page
        /// that gets an entity (GetEntityById) would load them while the response is written, after the unit of work ended.
        /// </summary>
        public GartaRixDbContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
            Configuration.LazyLoadingEnabled = false;
        }

        /// <summary>
        /// Each set maps one entity type. Where the entity carries a Table attribute, as User, Role
        /// and Tenant do, that attribute names the table; otherwise EF6 conventions name it.
        /// </summary>
        public DbSet<User> Users { get; set; }
        public DbSet<Role> Roles { get; set; }
        public DbSet<Tenant> Tenants { get; set; }
        public DbSet<UserLoginAttempt> UserLoginAttempts { get; set; }
        public DbSet<SysSetting> SysSettings { get; set; }
        public DbSet<Setting> Settings { get; set; }
        /// <summary>
        /// These four notification sets have Guid keys, which OnModelCreating marks as not
        /// store-generated.
        /// </summary>
        public DbSet<NotificationInfo> Notifications { get; set; }
        public DbSet<TenantNotificationInfo> TenantNotifications { get; set; }
        public DbSet<UserNotificationInfo> UserNotifications { get; set; }
        public DbSet<NotificationSubscriptionInfo> NotificationSubscriptions { get; set; }

        /// <summary>
        /// System tables: attachments, functions, help texts, and the status codes that
        /// StatesManager caches.
        /// </summary>
        public DbSet<SysAttachFile> SysAttachFiles { get; set; }
        public DbSet<SysFunction> SysFunctions { get; set; }
        public DbSet<SysHelp> SysHelps { get; set; }
        public DbSet<SysState> SysStates { get; set; }

        public DbSet<TrainingRoleInfo> TrainingRoles { get; set; }
        public DbSet<TrainingRoleGroupInfo> TrainingRoleGroups { get; set; }
        public DbSet<TrainingGroupRelateRoleInfo> TrainingGroupRelateRoles { get; set; }
        public DbSet<StudentHelpInfo> StudentHelps { get; set; }
        public DbSet<PhoneQuestionInfo> PhoneQuestions { get; set; }
        public DbSet<PhoneAnswerInfo> PhoneAnswers { get; set; }
        public DbSet<PortraitRemarkInfo> PortraitRemarks { get; set; }
        public DbSet<TempInfo> TempInfos { get; set; }

        /// <summary>
        /// Training-camp data: camps, groups, scores, logs, group roles, scene maps, help,
        /// role-group links, behavior tags and portraits.
        /// </summary>
        public DbSet<CampInfo> Camps { get; set; }
        public DbSet<CampGroupInfo> CampGroups { get; set; }
        public DbSet<GroupScoreInfo> GroupScores { get; set; }
        public DbSet<GroupLogInfo> GroupLogs { get; set; }
        public DbSet<GroupRoleInfo> GroupRoles { get; set; }
        public DbSet<CampSceneMapInfo> CampSceneMaps { get; set; }
        public DbSet<CampHelpInfo> CampHelps { get; set; }
        public DbSet<CampRelateGroupRoleInfo> CampRoleGroups { get; set; }
        public DbSet<BehaviorTagInfo> BehaviorTags { get; set; }
        public DbSet<GroupPortraitInfo> GroupPortraits { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Runs ABP's conventions first, so the key settings below replace ABP's instead of
            // being replaced by them.
            base.OnModelCreating(modelBuilder);
            // ABP creates these ids itself (EF6 would take Guid keys as store-generated)
            modelBuilder.Entity<NotificationInfo>().Property(a => a.Id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<TenantNotificationInfo>().Property(a => a.Id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<UserNotificationInfo>().Property(a => a.Id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<NotificationSubscriptionInfo>().Property(a => a.Id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
