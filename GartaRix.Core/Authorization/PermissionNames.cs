/*
 * Holds the permission names as string constants, grouped into home, training management, basic
 * parameters, system management, personal assistant and personal settings. Each value is a dotted
 * path in which a child extends its parent's value by one segment, so "Pages.TrainMg.CampMg.Query"
 * sits under "Pages.TrainMg.CampMg", which sits under "Pages.TrainMg" and finally "Pages". Most
 * management pages pair a parent key with Query, Create, Update and Delete actions, and some pages
 * add their own actions. Any grant or check matches these exact strings, so editing a value
 * changes the key it must match.
 */
namespace GartaRix.Authorization
{
    /// <summary>
    /// Constants only; a new permission needs a value that keeps the dotted prefix of its parent so
    /// the naming stays a tree.
    /// </summary>
    public static class PermissionNames
    {
        #region 首页

        /// <summary>
        /// Root segment that every other value in this class starts with.
        /// </summary>
        public const string Pages = "Pages";

        #endregion


        #region 培训管理

        /// <summary>
        /// Training management branch; the camp, group, evaluation and portrait pages below all
        /// extend this prefix.
        /// </summary>
        public const string PagesTrainMg = "Pages.TrainMg";

        public const string PagesTrainMgCampMg = "Pages.TrainMg.CampMg";

        public const string PagesTrainMgCampMgQuery = "Pages.TrainMg.CampMg.Query";

        public const string PagesTrainMgCampMgCreate = "Pages.TrainMg.CampMg.Create";

        public const string PagesTrainMgCampMgUpdate = "Pages.TrainMg.CampMg.Update";

        public const string PagesTrainMgCampMgDelete = "Pages.TrainMg.CampMg.Delete";

        /// <summary>
        /// Beyond the four CRUD actions, camps carry separate keys for groups, attachments,
        /// questions, tags, roles, run management and detail management.
        /// </summary>
        public const string PagesTrainMgCampMgGroup = "Pages.TrainMg.CampMg.Group";

        public const string PagesTrainMgCampMgAttach = "Pages.TrainMg.CampMg.Attach";

        public const string PagesTrainMgCampMgQuestion = "Pages.TrainMg.CampMg.Question";

        public const string PagesTrainMgCampMgTag = "Pages.TrainMg.CampMg.Tag";

        public const string PagesTrainMgCampMgRole = "Pages.TrainMg.CampMg.Role";

        public const string PagesTrainMgCampMgRunMg = "Pages.TrainMg.CampMg.RunMg";

        public const string PagesTrainMgCampMgDetailMg = "Pages.TrainMg.CampMg.DetailMg";

        public const string PagesTrainMgGroupMg = "Pages.TrainMg.GroupMg";

        public const string PagesTrainMgGroupMgQuery = "Pages.TrainMg.GroupMg.Query";

        public const string PagesTrainMgGroupMgCreate = "Pages.TrainMg.GroupMg.Create";

        public const string PagesTrainMgGroupMgUpdate = "Pages.TrainMg.GroupMg.Update";

        public const string PagesTrainMgGroupMgDelete = "Pages.TrainMg.GroupMg.Delete";

        /// <summary>
        /// Evaluation management has no child actions under it in this class.
        /// </summary>
        public const string PagesTrainMgEvalMg = "Pages.TrainMg.EvalMg";

        public const string PagesTrainMgPortraitMg = "Pages.TrainMg.PortraitMg";

        /// <summary>
        /// Portrait management has only Query and Generate, not the usual Create, Update and
        /// Delete.
        /// </summary>
        public const string PagesTrainMgPortraitMgQuery = "Pages.TrainMg.PortraitMg.Query";

        public const string PagesTrainMgPortraitMgGenerate = "Pages.TrainMg.PortraitMg.Generate";
        #endregion

        #region 参数管理

        /// <summary>
        /// Basic parameter branch; each page below follows the same Query, Create, Update and
        /// Delete pattern.
        /// </summary>
        public const string PagesBasicMg = "Pages.BasicMg";

        public const string PagesBasicMgTrainingRoleMg = "Pages.BasicMg.TrainingRoleMg";

        public const string PagesBasicMgTrainingRoleMgQuery = "Pages.BasicMg.TrainingRoleMg.Query";

        public const string PagesBasicMgTrainingRoleMgCreate = "Pages.BasicMg.TrainingRoleMg.Create";

        public const string PagesBasicMgTrainingRoleMgUpdate = "Pages.BasicMg.TrainingRoleMg.Update";

        public const string PagesBasicMgTrainingRoleMgDelete = "Pages.BasicMg.TrainingRoleMg.Delete";

        public const string PagesBasicMgGroupRoleMg = "Pages.BasicMg.GroupRoleMg";

        public const string PagesBasicMgGroupRoleMgQuery = "Pages.BasicMg.GroupRoleMg.Query";

        public const string PagesBasicMgGroupRoleMgCreate = "Pages.BasicMg.GroupRoleMg.Create";

        public const string PagesBasicMgGroupRoleMgUpdate = "Pages.BasicMg.GroupRoleMg.Update";

        public const string PagesBasicMgGroupRoleMgDelete = "Pages.BasicMg.GroupRoleMg.Delete";

        public const string PagesBasicMgPortraitRemarkMg = "Pages.BasicMg.PortraitRemarkMg";

        public const string PagesBasicMgPortraitRemarkMgQuery = "Pages.BasicMg.PortraitRemarkMg.Query";

        public const string PagesBasicMgPortraitRemarkMgCreate = "Pages.BasicMg.PortraitRemarkMg.Create";

        public const string PagesBasicMgPortraitRemarkMgUpdate = "Pages.BasicMg.PortraitRemarkMg.Update";

        public const string PagesBasicMgPortraitRemarkMgDelete = "Pages.BasicMg.PortraitRemarkMg.Delete";

        public const string PagesBasicMgStudentHelpMg = "Pages.BasicMg.StudentHelpMg";

        public const string PagesBasicMgStudentHelpMgQuery = "Pages.BasicMg.StudentHelpMg.Query";

        public const string PagesBasicMgStudentHelpMgCreate = "Pages.BasicMg.StudentHelpMg.Create";

        public const string PagesBasicMgStudentHelpMgUpdate = "Pages.BasicMg.StudentHelpMg.Update";

        public const string PagesBasicMgStudentHelpMgDelete = "Pages.BasicMg.StudentHelpMg.Delete";

        public const string PagesBasicMgPhoneQuestionMg = "Pages.BasicMg.PhoneQuestionMg";

        /// <summary>
        /// Split over two lines only for width; the value is the single string shown.
        /// </summary>
        public const string PagesBasicMgPhoneQuestionMgQuery =
            "Pages.BasicMg.PhoneQuestionMg.Query";

        public const string PagesBasicMgPhoneQuestionMgCreate =
            "Pages.BasicMg.PhoneQuestionMg.Create";

        public const string PagesBasicMgPhoneQuestionMgUpdate =
            "Pages.BasicMg.PhoneQuestionMg.Update";

        public const string PagesBasicMgPhoneQuestionMgDelete =
            "Pages.BasicMg.PhoneQuestionMg.Delete";

        #endregion

        #region 系统管理

        /// <summary>
        /// System management branch for tenants, roles, users, states, settings, help, functions
        /// and logs.
        /// </summary>
        public const string PagesSystemMg = "Pages.SystemMg";

        public const string PagesSystemMgTenantMg = "Pages.SystemMg.TenantMg";

        public const string PagesSystemMgTenantMgQuery = "Pages.SystemMg.TenantMg.Query";

        public const string PagesSystemMgTenantMgCreate = "Pages.SystemMg.TenantMg.Create";

        public const string PagesSystemMgTenantMgUpdate = "Pages.SystemMg.TenantMg.Update";

        public const string PagesSystemMgTenantMgDelete = "Pages.SystemMg.TenantMg.Delete";

        public const string PagesSystemMgRoleMg = "Pages.SystemMg.RoleMg";

        public const string PagesSystemMgRoleMgQuery = "Pages.SystemMg.RoleMg.Query";

        public const string PagesSystemMgRoleMgCreate = "Pages.SystemMg.RoleMg.Create";

        public const string PagesSystemMgRoleMgUpdate = "Pages.SystemMg.RoleMg.Update";

        public const string PagesSystemMgRoleMgDelete = "Pages.SystemMg.RoleMg.Delete";

        /// <summary>
        /// Auth is an extra role action alongside the four CRUD actions.
        /// </summary>
        public const string PagesSystemMgRoleMgAuth = "Pages.SystemMg.RoleMg.Auth";

        public const string PagesSystemMgUserMg = "Pages.SystemMg.UserMg";

        public const string PagesSystemMgUserMgQuery = "Pages.SystemMg.UserMg.Query";

        public const string PagesSystemMgUserMgCreate = "Pages.SystemMg.UserMg.Create";

        public const string PagesSystemMgUserMgUpdate = "Pages.SystemMg.UserMg.Update";

        public const string PagesSystemMgUserMgDelete = "Pages.SystemMg.UserMg.Delete";

        /// <summary>
        /// Users add Auth, ResetPassword and ResetLock to the CRUD actions.
        /// </summary>
        public const string PagesSystemMgUserMgAuth = "Pages.SystemMg.UserMg.Auth";

        public const string PagesSystemMgUserMgResetPassword = "Pages.SystemMg.UserMg.ResetPassword";

        public const string PagesSystemMgUserMgResetLock = "Pages.SystemMg.UserMg.ResetLock";

        public const string PagesSystemMgStateMg = "Pages.SystemMg.StateMg";

        public const string PagesSystemMgStateMgQuery = "Pages.SystemMg.StateMg.Query";

        public const string PagesSystemMgStateMgCreate = "Pages.SystemMg.StateMg.Create";

        public const string PagesSystemMgStateMgUpdate = "Pages.SystemMg.StateMg.Update";

        public const string PagesSystemMgStateMgDelete = "Pages.SystemMg.StateMg.Delete";

        public const string PagesSystemMgSettingMg = "Pages.SystemMg.SettingMg";

        /// <summary>
        /// Settings have only Query and Update, with no Create or Delete key.
        /// </summary>
        public const string PagesSystemMgSettingMgQuery = "Pages.SystemMg.SettingMg.Query";

        public const string PagesSystemMgSettingMgUpdate = "Pages.SystemMg.SettingMg.Update";

        public const string PagesSystemMgHelpMg = "Pages.SystemMg.HelpMg";

        public const string PagesSystemMgHelpMgQuery = "Pages.SystemMg.HelpMg.Query";

        public const string PagesSystemMgHelpMgCreate = "Pages.SystemMg.HelpMg.Create";

        public const string PagesSystemMgHelpMgUpdate = "Pages.SystemMg.HelpMg.Update";

        public const string PagesSystemMgHelpMgDelete = "Pages.SystemMg.HelpMg.Delete";

        public const string PagesSystemMgFunctionMg = "Pages.SystemMg.FunctionMg";

        public const string PagesSystemMgFunctionMgQuery = "Pages.SystemMg.FunctionMg.Query";

        public const string PagesSystemMgFunctionMgCreate = "Pages.SystemMg.FunctionMg.Create";

        public const string PagesSystemMgFunctionMgUpdate = "Pages.SystemMg.FunctionMg.Update";

        public const string PagesSystemMgFunctionMgDelete = "Pages.SystemMg.FunctionMg.Delete";

        /// <summary>
        /// Function management adds MoveUp, MoveDown and Refresh to the CRUD actions.
        /// </summary>
        public const string PagesSystemMgFunctionMgMoveUp = "Pages.SystemMg.FunctionMg.MoveUp";

        public const string PagesSystemMgFunctionMgMoveDown = "Pages.SystemMg.FunctionMg.MoveDown";

        public const string PagesSystemMgFunctionMgRefresh = "Pages.SystemMg.FunctionMg.Refresh";

        public const string PagesSystemMgLogMg = "Pages.SystemMg.LogMg";

        /// <summary>
        /// Logs expose only Query.
        /// </summary>
        public const string PagesSystemMgLogMgQuery = "Pages.SystemMg.LogMg.Query";
        #endregion

        #region 个人助手

        /// <summary>
        /// Personal assistant is a single key with no child actions.
        /// </summary>
        public const string PagesUserHelpInfo = "Pages.UserHelpInfo";

        #endregion


        #region 个人设置
        /// <summary>
        /// Personal settings branch, whose children cover the login image, home image, cache
        /// refresh and language refresh.
        /// </summary>
        public const string PagesUserSysSetting = "Pages.UserSysSetting";

        public const string PagesUserSysSettingLoginImage = "Pages.UserSysSetting.LoginImage";

        public const string PagesUserSysSettingHomeImage = "Pages.UserSysSetting.HomeImage";

        public const string PagesUserSysSettingRefreshCache = "Pages.UserSysSetting.RefreshCache";

        public const string PagesUserSysSettingRefreshLang = "Pages.UserSysSetting.RefreshLang";


        #endregion
    }
}
