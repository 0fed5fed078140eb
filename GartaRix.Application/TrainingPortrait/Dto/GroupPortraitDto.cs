/*
 * Carries a training group's portrait between the service layer and the GroupPortraitInfo entity.
 * The AutoMap attributes copy it both ways by matching property names, so renaming a property here
 * or on the entity silently stops that value from being copied. The per-round classes below nest
 * lists under a round number: role commands grouped by role, and scenes.
 */
using System;
using System.Collections.Generic;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using GartaRix.Configuration.Cache;
using GartaRix.TrainingCamp;

namespace GartaRix.TrainingPortrait.Dto
{
    /// <summary>
    /// 编队肖像Dto
    /// </summary>
    [AutoMapFrom(typeof(GroupPortraitInfo))]
    [AutoMapTo(typeof(GroupPortraitInfo))]
    public class GroupPortraitDto : EntityDto<string>
    {
        /// <summary>TrainingCamp的Id
        /// 
        /// </summary> 
        public string CampNo { get; set; }
        /// <summary>GroupNo
        /// 
        /// </summary> 
        public string GroupNo { get; set; }
        /// <summary>场景配置数量
        /// 
        /// </summary> 
        public int SceneCount { get; set; }
        /// <summary>角色数量
        /// 
        /// </summary> 
        public int RoleCount { get; set; }
        /// <summary>口令数量
        /// 
        /// </summary> 
        public int CmdCount { get; set; }
        /// <summary>场景应用情况点评
        /// 
        /// </summary> 
        public string SceneRemark { get; set; }
        /// <summary>场景应用情况点评
        /// 
        /// </summary> 
        public string SiGongRemark { get; set; }
        /// <summary>场景应用情况点评
        /// 
        /// </summary> 
        public string WuLiRemark { get; set; }
        /// <summary>简短训练情况点评
        /// 
        /// </summary> 
        public string ShortRemark { get; set; }
        /// <summary>专家评论
        /// 
        /// </summary> 
        public string ZhuanJiaRemark { get; set; }
        /// <summary>场景情况Json
        /// 
        /// </summary> 
        public string SceneInfos { get; set; }
        /// <summary>每场情况Json
        /// 
        /// </summary> 
        public string TrainingInfos { get; set; }
        /// <summary>角色口令情况Json
        /// 
        /// </summary> 
        public string RoleCmdInfos { get; set; }
        /// <summary>情况Json
        /// 
        /// </summary> 
        public string RoundScoreInfos { get; set; }
        /// <summary>思考
        /// 
        /// </summary> 
        public string SiGongInfos { get; set; }
        /// <summary>物理
        /// 
        /// </summary> 
        public string WuLiInfos { get; set; }
        /// <summary>编队友好称呼
        /// 
        /// </summary> 
        public string GroupName { get; set; }
        /// <summary>开始时间
        /// 
        /// </summary> 
        public DateTime? StartDate { get; set; }
        /// <summary>训练时间（来自PackageEntity）
        /// 
        /// </summary> 
        public DateTime? EngDate { get; set; }
        /// <summary>训练时间
        /// 
        /// </summary> 
        public decimal TrainingMinute { get; set; }
        /// <summary>编队名
        /// 
        /// </summary> 
        public string CampName { get; set; }
    }

    /// <summary>
    /// Groups the commands issued in one round by role. Each round holds one list of roles, and
    /// each role holds its own list of commands.
    /// </summary>
    public class RoundRoleCmdDto
    {
        /// <summary>
        /// Nothing here limits the range of the index or stops two entries in a collection from
        /// sharing it.
        /// </summary>
        public int RoundIndex { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until set; code reading it must check for null
        /// before iterating.
        /// </summary>
        public List<RoleCmdDto> RoleCmdInfos { get; set; }
    }

    public class RoleCmdDto
    {
        public string RoleName { get; set; }
        /// <summary>
        /// Commands are plain strings with no further structure. The list is null unless assigned,
        /// so code reading it must check before use.
        /// </summary>
        public List<string> CmdInfo { get; set; }
    }

    /// <summary>
    /// Has the same round-index-plus-list shape as RoundRoleCmdDto, but lists scenes instead of
    /// role commands.
    /// </summary>
    public class RoundSceneDto
    {
        public int RoundIndex { get; set; }
        /// <summary>
        /// Null until assigned, like the other lists in this file.
        /// </summary>
        public List<SceneDto> SceneInfos { get; set; }
    }

}
