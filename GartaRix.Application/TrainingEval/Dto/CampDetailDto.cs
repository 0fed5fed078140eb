/*
 * Plain data carriers for training camps, their groups, per-round group scores and related
 * requests, holding no logic beyond a derived round number. CampDetailDto nests a list of
 * GroupDto, and each GroupDto nests a list of GroupScoreDto, so one camp object can carry the
 * whole tree down to the scores.
 */
using System;
using System.Collections.Generic;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using GartaRix.TrainingCamp;

namespace GartaRix.TrainingEval.Dto
{
    /// <summary>
    /// Inherits a string-typed Id from ABP's EntityDto, while UpdateLogDto below uses an int Id
    /// instead.
    /// </summary>
    public class CampDetailDto : EntityDto<string>
    {
        public string Name { get; set; }
        public string PackageNo { get; set; }
        public string PackageName { get; set; }
        public int CampState { get; set; }
        public decimal RoundScore { get; set; }
        /// <summary>
        /// 关联的行为标签
        /// </summary>
        public string EvalBehaviorTags { get; set; }
        /// <summary>
        /// 计分规则
        /// </summary>
        public string ScoreRule { get; set; }
        public List<GroupDto> Groups { get; set; }
    }
    public class GroupDto : EntityDto<string>
    {
        public string CampNo { get; set; }
        public string Name { get; set; }
        public int CampGroupState { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EngDate { get; set; }
        public decimal TrainingMinute { get; set; }
        /// <summary>
        /// Read-only and derived: it reads CurrentRoundIndex from RunningInfo and falls back to 1
        /// whenever that lookup yields null, for example while RunningInfo is unset. A group with
        /// no running data therefore reports round 1.
        /// </summary>
        public int RoundIndex { get { return RunningInfo?.CurrentRoundIndex ?? 1; } }
        public WeEngine.Packages.PackageDataNode RunningInfo { get; set; }
        public List<GroupScoreDto> GroupScore { get; set; }
    }
    public class LogDto
    {
        public string No { get; set; }
        public string Msg { get; set; }
    }
    public class UpdateLogDto : EntityDto<int>
    {
        public string Text { get; set; }
    }

    public class ReviewsDto
    {
        public string GroupNo { get; set; }
        public int Id { get; set; }
        public string ReviewsType { get; set; }
    }

    /// <summary>
    /// ABP registers AutoMapper maps in both directions, so same-named properties copy to and from
    /// GroupScoreInfo.
    /// </summary>
    [AutoMapTo(typeof(GroupScoreInfo))]
    [AutoMapFrom(typeof(GroupScoreInfo))]
    public class GroupScoreDto
    {
        public int RoundIndex { get; set; }
        public string CampNo { get; set; }
        public string GroupNo { get; set; }
        public decimal SystemScore { get; set; }
        public decimal CorrectionScore { get; set; }
        public decimal SpecialistScore { get; set; }
        public decimal ReferenceScore { get; set; }
        public decimal FinalTotalScore { get; set; }
        public decimal AudienceScore { get; set; }
        public decimal PhoneScore { get; set; }
        public string BehaviorTagScoreInfo { get; set; }
        /// <summary>
        /// Excluded from the AutoMapper mapping, so a GroupScoreDto mapped from GroupScoreInfo
        /// keeps IsSend at its default false until it is set explicitly.
        /// </summary>
        [AutoMapper.Configuration.Annotations.Ignore]
        public bool IsSend { get; set; }
    }
    public class QueryGroupScoreDto
    {
        public int RoundIndex { get; set; }
        public string CampNo { get; set; }
        public string GroupNo { get; set; }
        public string GroupName { get; set; }
        /// <summary>
        /// Nullable, unlike the scores in GroupScoreDto, so a query row can carry no total or
        /// system score at all.
        /// </summary>
        public decimal? TotalScore { get; set; }
        public decimal? SystemScore { get; set; }
        public string BehaviorTagScoreInfo { get; set; }
    }
    public class RoleGroupDto
    {
        public string GroupNo { get; set; }
        public List<string> RoleGroupNos { get; set; }
        public List<string> SelfRoleNames { get; set; }
    }

    public class GroupRolePlanDto
    {
        public string GroupNo { get; set; }
        public List<RolePlanDto> Plans { get; set; }
    }
    public class RolePlanDto
    {
        public string Name { get; set; }
        public List<string> RoleName { get; set; }
    }

    public class StepDto
    {
        public string CampNo { get; set; }
        public string StepId { get; set; }
    }

    public class OpPhoneQuestionDto
    { 
        public int Id { get; set; }
        public string HandleContent { get; set; }
    }


}
