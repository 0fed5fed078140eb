using System;
using System.Collections.Generic;
using Abp.Application.Services.Dto;
using GartaRix.TrainingCamp;
using WeEngine.CommonDto.PortraitDto;
using WeEngine.CommonDto.ReportDto;

namespace GartaRix.TrainingPortrait.Dto
{
    /// <summary>
    /// 编队肖像Dto
    /// </summary>
    public class GroupReportDto : EntityDto<string>
    {
        /// <summary>
        /// Name of the camp's package. It sits beside CampName and Name as a separate display
        /// label for the report.
        /// </summary>
        public string PackageName { get; set; }
        /// <summary>
        /// 报表名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 训练编队No
        /// </summary>
        public string CampNo { get; set; }
        /// <summary>
        /// 训练名
        /// </summary>
        public string CampName { get; set; }


        /// <summary>
        /// 训练开始时间
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        ///训练结束
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// 训练时间
        /// </summary>
        public decimal TrainingMinute { get; set; }

        /// <summary>
        /// 角色
        /// </summary>
        public string RoleNames { get; set; }
        /// <summary>
        /// 组织
        /// </summary>
        public string Organizer { get; set; }
        /// <summary>
        /// 训练目的
        /// </summary>
        public string Purposes { get; set; }

        /// <summary>
        /// No mapping attribute is present on this class, so this and the other fields must be
        /// filled explicitly when the report is built.
        /// </summary>
        public string EvalQualitativeResult { get; set; }


        /// <summary>
        /// 轮次情况
        /// </summary>
        public List<TrainingRoundInfoDto> ChartData { get; set; }

        /// <summary>
        /// 场景情况
        /// </summary>
        public List<ReportRoundSceneDto> Scenes { get; set; }

        /// <summary>
        /// 各类型分值
        /// </summary>
        public RoundScoreDto ScoreData { get; set; }
        /// <summary>
        /// 各类型评语
        /// </summary>
        public List<ReportEvalString> ReportEvalStrings { get; set; }
    }
    /// <summary>
    /// 各类型评语
    /// </summary>
    public class ReportEvalString
    {
        /// <summary>
        /// Parameterless constructor kept for serializers and object initializers. Without it, only
        /// the typed constructors below could create instances.
        /// </summary>
        public ReportEvalString()
        {
        }
        /// <summary>
        /// Full form used when an evaluation text needs its own title.
        /// </summary>
        public ReportEvalString(int type, string name, string content)
        {
            Type = type;
            Name = name;
            Content = content;
        }
        /// <summary>
        /// Untitled form. Name stays null, so anything rendering Name must handle a missing title.
        /// </summary>
        public ReportEvalString(int type, string content)
        {
            Type = type;
            Content = content;
        }
        /// <summary>
        /// 类型 PortraitRemarkTypeDefinition
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }
    }
    /// <summary>
    /// 更新批注
    /// </summary>
    public class UpdateRemarkDto
    {
        /// <summary>
        /// 编组号
        /// </summary>
        public string GroupNo { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 评论
        /// </summary>
        public string Remark { get; set; }
    }
}
