-- SQLite schema for GartaRixDbContext (EF6). Column names as EF6 maps them; bool as integer 0/1,
-- decimal as numeric, DateTime as datetime, Guid as uniqueidentifier (System.Data.SQLite stores it as a 16-byte blob).
-- Applied once to an empty database by GartaRix.EntityFramework.SchemaInstaller.

-- ===== users, roles, tenants, settings, notifications =====
CREATE TABLE AbpUsers (
    Id integer PRIMARY KEY AUTOINCREMENT,
    TenantId integer, UserName text, Name text, Surname text, EmailAddress text, Password text,
    IsActive integer NOT NULL DEFAULT 1, AvatarImagePath text, AccountType integer, AccountNo text, UserType integer,
    CreationTime datetime NOT NULL, CreatorUserId integer, LastModificationTime datetime, LastModifierUserId integer,
    IsDeleted integer NOT NULL DEFAULT 0, DeleterUserId integer, DeletionTime datetime
);
CREATE TABLE AbpRoles (
    Id integer PRIMARY KEY AUTOINCREMENT,
    Name text, DisplayName text
);
CREATE TABLE AbpTenants (
    Id integer PRIMARY KEY AUTOINCREMENT,
    TenancyName text, Name text, IsActive integer NOT NULL DEFAULT 1
);
CREATE TABLE AbpUserLoginAttempts (
    Id integer PRIMARY KEY AUTOINCREMENT,
    TenantId integer, UserId integer, UserNameOrEmailAddress text, ClientIpAddress text, BrowserInfo text,
    Result integer NOT NULL, CreationTime datetime NOT NULL
);
CREATE TABLE AbpSettings (
    Id integer PRIMARY KEY AUTOINCREMENT,
    TenantId integer, UserId integer, Name text NOT NULL, Value text
);
CREATE INDEX IX_AbpSettings_Name ON AbpSettings (Name);
CREATE TABLE Sys_Settings (
    Id integer PRIMARY KEY AUTOINCREMENT,
    Name text NOT NULL, Value text, DisplayName text, Type integer, Description text, Remark text
);
CREATE TABLE AbpNotifications (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    NotificationName text NOT NULL, Data text, DataTypeName text, EntityTypeName text, EntityTypeAssemblyQualifiedName text,
    EntityId text, Severity integer NOT NULL, UserIds text, ExcludedUserIds text, TenantIds text, TargetNotifiers text,
    CreationTime datetime NOT NULL, CreatorUserId integer
);
CREATE TABLE AbpTenantNotifications (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    TenantId integer, NotificationName text NOT NULL, Data text, DataTypeName text, EntityTypeName text,
    EntityTypeAssemblyQualifiedName text, EntityId text, Severity integer NOT NULL,
    CreationTime datetime NOT NULL, CreatorUserId integer
);
CREATE TABLE AbpUserNotifications (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    TenantId integer, UserId integer NOT NULL, TenantNotificationId uniqueidentifier NOT NULL, State integer NOT NULL,
    CreationTime datetime NOT NULL, TargetNotifiers text
);
CREATE INDEX IX_AbpUserNotifications_UserId ON AbpUserNotifications (UserId, State);
CREATE TABLE AbpNotificationSubscriptions (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    TenantId integer, UserId integer NOT NULL, NotificationName text, EntityTypeName text, EntityTypeAssemblyQualifiedName text,
    EntityId text, TargetNotifiers text, CreationTime datetime NOT NULL, CreatorUserId integer
);

-- ===== IwbZero system tables =====
CREATE TABLE Sys_AttachFiles (
    Id integer PRIMARY KEY AUTOINCREMENT,
    AttachNo text, TableName text, ColumnName text, SourceKey text, FileTitle text, FileName text, FilePath text,
    FileType text, FileExt text, Description text, TenantId integer,
    CreationTime datetime NOT NULL, CreatorUserId integer, LastModificationTime datetime, LastModifierUserId integer,
    IsDeleted integer NOT NULL DEFAULT 0, DeleterUserId integer, DeletionTime datetime
);
CREATE TABLE Sys_Functions (
    Id integer PRIMARY KEY AUTOINCREMENT,
    FunctionNo text, ParentNo text, FunctionName text, PermissionName text, FunctionType integer NOT NULL,
    FunctionPath text, "Action" text, Controller text, Url text, Icon text, Class text, Script text,
    Sort integer NOT NULL DEFAULT 0, Depth integer NOT NULL DEFAULT 0, NeedAuth integer NOT NULL DEFAULT 0,
    CreationTime datetime NOT NULL, CreatorUserId integer, LastModificationTime datetime, LastModifierUserId integer,
    IsDeleted integer NOT NULL DEFAULT 0, DeleterUserId integer, DeletionTime datetime
);
CREATE TABLE Sys_Helps (
    Id integer PRIMARY KEY AUTOINCREMENT,
    CreationTime datetime NOT NULL, CreatorUserId integer, LastModificationTime datetime, LastModifierUserId integer,
    IsDeleted integer NOT NULL DEFAULT 0, DeleterUserId integer, DeletionTime datetime
);
CREATE TABLE Sys_States (
    Id integer PRIMARY KEY AUTOINCREMENT,
    TableName text, ColumnName text, CodeValue text, DisplayValue text, CodeMapping text,
    CreationTime datetime NOT NULL, CreatorUserId integer, LastModificationTime datetime, LastModifierUserId integer,
    IsDeleted integer NOT NULL DEFAULT 0, DeleterUserId integer, DeletionTime datetime
);

-- ===== GartaRix core entities (GartaRix.Core) =====
CREATE TABLE Bs_PhoneQuestions (
    Id text NOT NULL PRIMARY KEY,
    Name text, Content text, Type integer NOT NULL, Tag text,
    CreationTime datetime NOT NULL, CreatorUserId integer, LastModificationTime datetime, LastModifierUserId integer,
    IsDeleted integer NOT NULL DEFAULT 0, DeleterUserId integer, DeletionTime datetime
);
CREATE TABLE Bs_PhoneQuestionAnswers (
    Id integer PRIMARY KEY AUTOINCREMENT,
    Content text, Keywords text, Type integer NOT NULL, QuestionNo text,
    CreationTime datetime NOT NULL, CreatorUserId integer, LastModificationTime datetime, LastModifierUserId integer,
    IsDeleted integer NOT NULL DEFAULT 0, DeleterUserId integer, DeletionTime datetime
);
CREATE TABLE Bs_PortraitRemark (
    Id integer PRIMARY KEY AUTOINCREMENT,
    Name text, RemarkContent text, RemarkType integer NOT NULL, Remark text,
    CreationTime datetime NOT NULL, CreatorUserId integer, LastModificationTime datetime, LastModifierUserId integer,
    IsDeleted integer NOT NULL DEFAULT 0, DeleterUserId integer, DeletionTime datetime
);
CREATE TABLE Bs_StudentHelps (
    Id text NOT NULL PRIMARY KEY,
    HelpName text, HelpContent text,
    CreationTime datetime NOT NULL, CreatorUserId integer, LastModificationTime datetime, LastModifierUserId integer,
    IsDeleted integer NOT NULL DEFAULT 0, DeleterUserId integer, DeletionTime datetime
);
CREATE TABLE Bs_TempInfos (
    Id integer PRIMARY KEY AUTOINCREMENT,
    TableName text, ColumnName text, "Key" text, Value1 text, Value2 text, Value3 text, Value5 text, Value6 text, Value7 text, Value8 text,
    CreationTime datetime NOT NULL, CreatorUserId integer
);
CREATE TABLE Bs_TrainingGroupRelateRoles (
    Id integer PRIMARY KEY AUTOINCREMENT,
    RoleGroupNo text, TrainRoleNo text,
    CreationTime datetime NOT NULL, CreatorUserId integer
);
CREATE TABLE Bs_TrainingRoleGroups (
    Id text NOT NULL PRIMARY KEY,
    RoleGroupName text, Roles text, Description text,
    CreationTime datetime NOT NULL, CreatorUserId integer, LastModificationTime datetime, LastModifierUserId integer,
    IsDeleted integer NOT NULL DEFAULT 0, DeleterUserId integer, DeletionTime datetime
);
CREATE TABLE Bs_TrainingRoles (
    Id text NOT NULL PRIMARY KEY,
    RoleName text, Description text, IsEnabled integer NOT NULL DEFAULT 1,
    CreationTime datetime NOT NULL, CreatorUserId integer, LastModificationTime datetime, LastModifierUserId integer,
    IsDeleted integer NOT NULL DEFAULT 0, DeleterUserId integer, DeletionTime datetime
);
CREATE TABLE Train_BehaviorTags (
    Id integer PRIMARY KEY AUTOINCREMENT,
    TagNo text, TagName text, CampNo text,
    CreationTime datetime NOT NULL, CreatorUserId integer
);
CREATE TABLE Train_Camps (
    Id text NOT NULL PRIMARY KEY,
    Name text, PackageNo text, PackageName text, EngineModelType integer NOT NULL, CampState integer NOT NULL,
    Address text, AssessRoleNames text, AssessAuto integer NOT NULL DEFAULT 0, RoundScore numeric NOT NULL DEFAULT 0,
    Variable text, ScoreRule text, PlanDate datetime NOT NULL, StartDate datetime, EngDate datetime,
    TrainingMinute numeric NOT NULL DEFAULT 0, MaxRoundMinute numeric NOT NULL DEFAULT 0,
    Description text, EvalBehaviorTags text, Remark text,
    CreationTime datetime NOT NULL, CreatorUserId integer, LastModificationTime datetime, LastModifierUserId integer,
    IsDeleted integer NOT NULL DEFAULT 0, DeleterUserId integer, DeletionTime datetime
);
CREATE TABLE Train_CampGroups (
    Id text NOT NULL PRIMARY KEY,
    Name text, CampNo text, CampGroupState integer NOT NULL, RoundIndex integer NOT NULL DEFAULT 0,
    StartDate datetime, EngDate datetime, TrainingMinute numeric NOT NULL DEFAULT 0, RunningInfo text,
    CreationTime datetime NOT NULL, CreatorUserId integer, LastModificationTime datetime, LastModifierUserId integer,
    IsDeleted integer NOT NULL DEFAULT 0, DeleterUserId integer, DeletionTime datetime
);
CREATE TABLE Train_CampGroupScores (
    Id integer PRIMARY KEY AUTOINCREMENT,
    CampNo text, GroupNo text, RoundIndex integer NOT NULL,
    SystemScore numeric NOT NULL DEFAULT 0, CorrectionScore numeric NOT NULL DEFAULT 0, SpecialistScore numeric NOT NULL DEFAULT 0,
    ReferenceScore numeric NOT NULL DEFAULT 0, FinalTotalScore numeric NOT NULL DEFAULT 0, AudienceScore numeric NOT NULL DEFAULT 0,
    PhoneScore numeric NOT NULL DEFAULT 0, BehaviorTagScoreInfo text,
    CreationTime datetime NOT NULL, CreatorUserId integer
);
CREATE TABLE Train_CampGroupLogs (
    Id integer PRIMARY KEY AUTOINCREMENT,
    CampNo text, GroupNo text, RoundIndex integer NOT NULL, LogType integer NOT NULL, LogCommand text, LogMessage text,
    ExtendInfo1 text, ExtendInfo2 text, ExtendInfo3 text, ExtendInfo4 text, RoleNo text, RoleName text,
    LogState integer NOT NULL, LogScore numeric NOT NULL DEFAULT 0, ParentNo text, Remark text,
    CreationTime datetime NOT NULL, CreatorUserId integer
);
CREATE TABLE Train_CampGroupPortraits (
    Id integer PRIMARY KEY AUTOINCREMENT,
    CampNo text, GroupNo text, SceneCount integer NOT NULL, RoleCount integer NOT NULL, CmdCount integer NOT NULL,
    SceneRemark text, SiGongRemark text, WuLiRemark text, ShortRemark text,
    SceneInfos text, TrainingInfos text, RoleCmdInfos text, RoundScoreInfos text, SiGongInfos text, WuLiInfos text, ZhuanJiaRemark text,
    CreationTime datetime NOT NULL, CreatorUserId integer, LastModificationTime datetime, LastModifierUserId integer
);
CREATE TABLE Train_CampGroupRoles (
    Id integer PRIMARY KEY AUTOINCREMENT,
    GroupNo text, RoleNames text, RoleGroupNos text, CustomRoles text,
    CreationTime datetime NOT NULL, CreatorUserId integer
);
CREATE TABLE Train_CampHelps (
    Id integer PRIMARY KEY AUTOINCREMENT,
    HelpNo text, CampNo text,
    CreationTime datetime NOT NULL, CreatorUserId integer
);
CREATE TABLE Train_CampRoleGroups (
    Id integer PRIMARY KEY AUTOINCREMENT,
    RoleGroupNo text, CampNo text,
    CreationTime datetime NOT NULL, CreatorUserId integer
);
CREATE TABLE Train_CampSceneMaps (
    Id integer PRIMARY KEY AUTOINCREMENT,
    SceneNo text, SceneName text, AttachNos text, PhoneQuestionNo text, CampNo text,
    CreationTime datetime NOT NULL, CreatorUserId integer
);
CREATE INDEX IX_Train_CampGroups_CampNo ON Train_CampGroups (CampNo);
CREATE INDEX IX_Train_CampGroupLogs_GroupNo ON Train_CampGroupLogs (GroupNo);
CREATE INDEX IX_Train_CampGroupScores_GroupNo ON Train_CampGroupScores (GroupNo);
