using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using GartaRix.Authorization.Users;

namespace GartaRix.TrainingCamp
{
    /// <summary>
    ///     小组日志
    /// </summary>
    [Table("Train_CampGroupLogs")]
    public class GroupLogInfo : CreationAuditedEntity<int, User>
    {
        /// <summary>
        /// These constants size the log columns. The four ExtendInfo fields and LogMessage share
        /// MsgLength, so changing it widens all five columns.
        /// </summary>
        public const int CommandLength = 30;
        public const int MsgLength = 500;
        /// <summary>
        /// RoleNo is capped at 20 characters and RoleName at 50.
        /// </summary>
        public const int RoleNoLength = 20;
        public const int RoleNameLength = 50;
        /// <summary>
        /// The remark limit is 500, the same as MsgLength but a separate constant, so the two can
        /// be changed independently.
        /// </summary>
        public const int RemarkMaxLength = 500;

        /// <summary>
        ///     演练编号
        /// </summary>
        [MaxLength(128)]
        public string CampNo { get; set; }

        /// <summary>
        ///     小组编号
        /// </summary>
        [MaxLength(128)]
        public string GroupNo { get; set; }

        /// <summary>
        ///     小组信息
        /// </summary>
        [ForeignKey("GroupNo")]
        public CampGroupInfo CampGroupInfo { get; set; }

        /// <summary>
        ///     轮次
        /// </summary>
        public int RoundIndex { get; set; }

        /// <summary>
        ///     日志类型
        /// </summary>
        public int LogType { get; set; }

        /// <summary>
        ///     日志命令
        /// </summary>
        [MaxLength(CommandLength)]
        public string LogCommand { get; set; }

        /// <summary>
        ///     日志消息
        /// </summary>
        [MaxLength(MsgLength)]
        public string LogMessage { get; set; }

        /// <summary>
        ///     扩展信息1
        /// </summary>
        [MaxLength(MsgLength)]
        public string ExtendInfo1 { get; set; }

        /// <summary>
        ///     扩展信息2
        /// </summary>
        [MaxLength(MsgLength)]
        public string ExtendInfo2 { get; set; }

        /// <summary>
        ///     扩展信息3
        /// </summary>
        [MaxLength(MsgLength)]
        public string ExtendInfo3 { get; set; }

        /// <summary>
        ///     扩展信息4
        /// </summary>
        [MaxLength(MsgLength)]
        public string ExtendInfo4 { get; set; }

        /// <summary>
        ///     角色编号
        /// </summary>
        [MaxLength(RoleNoLength)]
        public string RoleNo { get; set; }

        /// <summary>
        ///     角色名称
        /// </summary>
        [MaxLength(RoleNameLength)]
        public string RoleName { get; set; }

        /// <summary>
        ///     记录状态
        /// </summary>
        public int LogState { get; set; }

        /// <summary>
        ///     分数
        /// </summary>
        public decimal LogScore { get; set; }
        /// <summary>
        ///     父日志编号
        /// </summary>
        [MaxLength(128)]
        public string ParentNo { get; set; }


        /// <summary>
        ///     备注
        /// </summary>
        [MaxLength(RemarkMaxLength)]
        public string Remark { get; set; }
    }

}
