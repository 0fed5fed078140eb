using System;
using System.ComponentModel.DataAnnotations;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using IwbZero.AppServiceBase;

namespace GartaRix.TrainingCamp.Dto
{
    /// <summary>
    /// Create input for a camp, mapped onto CampInfo; the StringLength limits are checked before
    /// mapping.
    /// </summary>
    [AutoMapTo(typeof(CampInfo))]
    public class CampCreateDto : IwbEntityDto
    {
        [StringLength(50)] public string Name { get; set; }

        /// <summary>
        /// The attribute sits above the XML doc comment, so the summary is not bound to the
        /// property in generated docs, though validation still applies.
        /// </summary>
        [StringLength(20)]
        /// <summary>
        ///引用方案编码
        /// </summary>
        public string PackageNo { get; set; }

        [StringLength(50)]
        /// <summary>
        ///引用方案名称
        /// </summary>
        public string PackageName { get; set; }

        [StringLength(200)]
        /// <summary>
        ///培训地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        ///引擎模式;
        /// </summary>
        public int EngineModelType { get; set; }

        /// <summary>
        /// Holds either a fixed base score or a rule text, so the 100-character limit applies to
        /// the rule as well.
        /// </summary>
        [StringLength(100)]
        /// <summary>
        ///基本得分;或者得分规则说明，"100-MaxRoundMinute"语音播报总分,
        /// </summary>
        public string ScoreRule { get; set; }

        /// <summary>
        ///计划培训日期 
        /// </summary>
        public DateTime PlanDate { get; set; }

        /// <summary>
        ///简介
        /// </summary>
        [StringLength(500)]
        public string Description { get; set; }

        /// <summary>
        ///培训营状态：
        ///新建,
        ///已运行
        ///已停止 
        ///结束
        /// </summary>
        public int CampState { get; set; }

        /// <summary>
        /// 测评岗位名称，多个用逗号分开
        /// </summary>
        [StringLength(500)]
        public string AssessRoleNames { get; set; }
        /// <summary>
        /// 是否自动读取测评结果
        /// </summary>
        public bool AssessAuto { get; set; }

        /// <summary>
        ///每测评岗位基础分
        /// </summary>
        public decimal RoundScore { get; set;  }
        /// <summary>
        ///每测评岗位最大时间（分钟）
        /// </summary>
        public decimal MaxRoundMinute { get; set; }

        /// <summary>
        /// 变量
        /// </summary>
        [MaxLength(1000)]
        public string Variable { get; set; }

        /// <summary>
        /// Has no length limit here, unlike the other text fields.
        /// </summary>
        public string StuHelp { get; set; }
    }


    /// <summary>
    /// Maps both to and from CampInfo, so a new property must exist on CampInfo under the same name
    /// or the mapping leaves it unset.
    /// </summary>
    [AutoMapTo(typeof(CampInfo))]
    [AutoMapFrom(typeof(CampInfo))]
    public class CampDto : EntityDto<string>
    {
        /// <summary>
        /// Unlike the create and update inputs, this output type has no length attributes and no
        /// Variable or StuHelp fields.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///引用方案编码
        /// </summary>
        public string PackageNo { get; set; }

        /// <summary>
        ///引用方案名称
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        ///培训地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        ///培训营类型编码：1：视窗,2触屏
        /// </summary>
        public int EngineModelType { get; set; }

        /// <summary>
        /// 测评岗位名称，多个用逗号分开
        /// </summary>
        public string AssessRoleNames { get; set; }

        /// <summary>
        ///基本得分;或者得分规则说明，"return 100-MaxRoundMinute" 语音播报总分,
        /// </summary>
        public string ScoreRule { get; set; }

        /// <summary>
        /// 是否自动读取测评结果
        /// </summary>
        public bool AssessAuto { get; set; }

        /// <summary>
        ///每测评岗位基础分
        /// </summary>
        public decimal RoundScore { get; set; }


        /// <summary>
        ///计划培训日期 
        /// </summary>
        public DateTime PlanDate { get; set; }

        /// <summary>
        ///开始培训日期 
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        ///结束培训日期 
        /// </summary>
        public DateTime? EngDate { get; set; }

        /// <summary>
        ///简介
        /// </summary>
        public string Description { get; set; }



        /// <summary>
        ///每测评岗位最大时间（分钟）
        /// </summary>
        public decimal MaxRoundMinute { get; set; }

        /// <summary>
        ///培训营状态：
        ///新建,
        ///已运行
        ///已停止 
        ///结束
        /// </summary>
        public int CampState { get; set; }
    }

    /// <summary>
    /// Update input; it carries CampState, which the group service reads to allow or block group
    /// edits.
    /// </summary>
    [AutoMapTo(typeof(CampInfo))]
    public class CampUpdateDto : EntityDto<string>
    {
        [StringLength(50)] public string Name { get; set; }
        /// <summary>
        /// Same attribute placement as in the create input; the limit still applies.
        /// </summary>
        [StringLength(20)]
        /// <summary>
        ///引用方案编码
        /// </summary>
        public string PackageNo { get; set; }

        [StringLength(50)]
        /// <summary>
        ///引用方案名称
        /// </summary>
        public string PackageName { get; set; }

        [StringLength(200)]
        /// <summary>
        ///培训地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        ///培训营状态：
        ///新建,
        ///已运行
        ///已停止 
        ///结束
        /// </summary>
        public int CampState { get; set; }

        /// <summary>
        ///培训营类型编码：1：视窗,2触屏
        /// </summary>
        public int EngineModelType { get; set; }

        /// <summary>
        /// Must stay within 100 characters, the same as on create.
        /// </summary>
        [StringLength(100)]
        /// <summary>
        ///基本得分;或者得分规则说明，"return 100-MaxRoundMinute" 语音播报总分,
        /// </summary>
        public string ScoreRule { get; set; }

        [StringLength(500)]
        /// <summary>
        /// 测评岗位名称，多个用逗号分开
        /// </summary>
        public string AssessRoleNames { get; set; }

        /// <summary>
        /// 是否自动读取测评结果
        /// </summary>
        public bool AssessAuto { get; set; }

        /// <summary>
        ///每测评岗位基础分
        /// </summary>
        public decimal RoundScore { get; set; }


        /// <summary>
        ///计划培训日期 
        /// </summary>
        public DateTime PlanDate { get; set; }

        /// <summary>
        ///简介
        /// </summary>
        [StringLength(500)]
        public string Description { get; set; }



        /// <summary>
        ///每测评岗位最大时间（分钟）
        /// </summary>
        public decimal MaxRoundMinute { get; set; }

        /// <summary>
        /// 变量
        /// </summary>
        [MaxLength(1000)]
        public string Variable { get; set; }
        /// <summary>
        /// Has no length limit, as on create.
        /// </summary>
        public string StuHelp { get; set; }
    }
}
