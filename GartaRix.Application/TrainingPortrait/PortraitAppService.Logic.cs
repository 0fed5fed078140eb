/*
 * Builds the per-round scene and behavior-tag data for a group's drill report.
 * ReportRoundSceneDtoFrom walks the round nodes of the running info. For each scene run in a round
 * it calls GetGroupSceneInfoWithBehavior, which joins the camp package's scene and behavior
 * definitions with the group's running data by Path. Both methods read the SIGONGWULITAG and
 * REPORTTAGLEVEL settings and lay out tag entries in the same fixed order: SiGong tags first, then
 * WuLi tags.
 */
using IwbZero.ToolCommon.LogHelpers;
using IwbZero.ToolCommon.StringModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GartaRix.Configuration.Cache;
using GartaRix.TrainingCamp;
using WeEngine.CommonDto;
using WeEngine.CommonDto.ReportDto;
using WeEngine.Packages;

namespace GartaRix.TrainingPortrait
{
    public partial class PortraitAppService
    {
        /// <summary>
        /// Returns one entry per child node of runningInfo, in node order, or an empty list when
        /// runningInfo or its children are null. scoreInfos supplies each round's tag scores,
        /// matched on RoundIndex.
        /// </summary>
        private async Task<List<ReportRoundSceneDto>> ReportRoundSceneDtoFrom(PackageDataNode runningInfo, string groupNo, List<GroupScoreInfo> scoreInfos)
        {
            var rounds = new List<ReportRoundSceneDto>();
            var roundNodes = runningInfo?.Children;
            if (roundNodes == null)
            {
                return rounds;
            }
            foreach (var item in roundNodes)
            {
                var roundInfo = new ReportRoundSceneDto();
                roundInfo.RoundIndex = item.RoundIndex;
                roundInfo.SceneInfos = new List<ReportSceneDto>();
                if (item.RunSceneInfos != null)
                    foreach (var runSceneInfo in item.RunSceneInfos)
                    {
                        // Scenes are looked up by the running scene's Id. Scenes the lookup cannot
                        // resolve are left out rather than added as null.
                        var sceneInfo = await GetGroupSceneInfoWithBehavior(groupNo, runSceneInfo.Id);
                        if (sceneInfo != null)
                            roundInfo.SceneInfos.Add(sceneInfo);
                    }
                var behaviorTags = new List<ReportBehaviorTagDto>();
                // Only the first score row for the round is used. A round with no row, or whose
                // tag string parses to null, gets an empty tag list.
                var gs = scoreInfos.FirstOrDefault(a => a.RoundIndex == item.RoundIndex);
                var tagScoreInfos = gs?.BehaviorTagScoreInfo.Str2Obj<List<TagScoreInfo>>();
                if (tagScoreInfos != null)
                {
                    // The setting holds two comma-separated tag lists joined by '|'. For example,
                    // "A,B|C" gives SiGong tags A and B and WuLi tag C, which become three entries
                    // in that order.
                    var tags = (await SettingManager.GetSettingValueAsync("SIGONGWULITAG")).Split('|');//标签设置
                    var reportLevel = await SettingManager.GetSettingValueAsync("REPORTTAGLEVEL");
                    if (tags.Length < 2)
                    {
                        return null;
                    }

                    var siGongTags = tags[0].Split(',');
                    var wuLiTags = tags[1].Split(',');

                    foreach (var tag in siGongTags)
                    {
                        var siGongTag = tagScoreInfos.FirstOrDefault(a => a.TagNo == tag);
                        // A tag missing from the scores, or with a zero total, still gets a
                        // name-only entry, so every configured tag appears. Tag scores whose TagNo
                        // is not configured are dropped.
                        if (siGongTag == null || siGongTag.TotalScore == 0)
                            behaviorTags.Add(new ReportBehaviorTagDto(tag));
                        else
                            behaviorTags.Add(new ReportBehaviorTagDto(siGongTag, reportLevel));
                    }

                    foreach (var tag in wuLiTags)
                    {
                        var wuLiTag = tagScoreInfos.FirstOrDefault(a => a.TagNo == tag);
                        if (wuLiTag == null || wuLiTag.TotalScore == 0)
                            behaviorTags.Add(new ReportBehaviorTagDto(tag));
                        else
                            behaviorTags.Add(new ReportBehaviorTagDto(wuLiTag, reportLevel));
                    }
                }
                roundInfo.BehaviorTags = behaviorTags;
                rounds.Add(roundInfo);
            }
            return rounds;
        }

        /// <summary>
        /// 演练报告专用
        /// </summary>
        /// <param name="no"></param>
        /// <param name="sceneNo"></param>
        /// <returns></returns>
        private async Task<ReportSceneDto> GetGroupSceneInfoWithBehavior(string no, string sceneNo)
        {
            // no is the group Id. The group is needed only for its CampNo, which selects the
            // cached package detail.
            var group = await GroupRepository.FirstOrDefaultAsync(a => a.Id == no);
            if (group == null)
            {
                CheckErrors($"未查询编号为【{no}】到培训营！");
                return null;
            }
            try
            {
                var pkg = await CacheMangerEx.GetCampPackageDetail(CacheManager, group.CampNo, DataCenterUrl, CampRepository);
                var packageScene = pkg?.Scenes.FirstOrDefault(a => a.Id == sceneNo);
                if (packageScene == null)
                {
                    return null;
                }

                var runningInfo = await CacheMangerEx.GetGroupRunningInfo(CacheManager, no, GroupRepository);
                if (runningInfo == null)
                {
                    return null;
                }
                // Package and running scenes are matched by Path, not Id. When no running scene
                // matches, the package scene keeps only its own variables and the tag list stays
                // empty.
                var scene = runningInfo.RunSceneInfos.FirstOrDefault(a => a.Path == packageScene.Path);
                if (scene != null)
                {
                    packageScene.Variables = packageScene.Variables.MergeHashtable(scene.GetVariables(true), true);
                }

                //行为规则项
                var behaviors = new List<BehaviorDto>();
                if (packageScene.BehaviorNos.IsNotEmpty())
                {
                    // Each comma-separated behavior number is kept only if it resolves first to a
                    // package behavior by Id and then to a running behavior with the same Path.
                    // The package side supplies the Description.
                    var behaviorNos = packageScene.BehaviorNos.Split(',');
                    foreach (var behaviorNo in behaviorNos)
                    {
                        var b = pkg.Behaviors?.FirstOrDefault(a => a.Id == behaviorNo);
                        if (b != null)
                        {
                            var behavior = runningInfo.RunBehaviorInfos?.FirstOrDefault(a => a.Path == b.Path);
                            if (behavior != null)
                            {
                                var be = new BehaviorDto(behavior) { Description = b.Description };
                                behaviors.Add(be);
                            }
                        }
                    }
                }
                //评分标签项
                var behaviorTags = new List<ReportBehaviorTagDto>();
                // With a null scene this comparison is false, so the block is skipped. Unlike the
                // round-level tags, a matching tag is scored here even when its total is zero.
                if (scene?.BehaviorTagPer.Count > 0)
                {
                    var tags = (await SettingManager.GetSettingValueAsync("SIGONGWULITAG")).Split('|');//标签设置
                    var reportLevel = await SettingManager.GetSettingValueAsync("REPORTTAGLEVEL");
                    if (tags.Length < 2)
                    {
                        return null;
                    }

                    var siGongTags = tags[0].Split(',');
                    var wuLiTags = tags[1].Split(',');

                    foreach (var tag in siGongTags)
                    {
                        var sgScore = scene.BehaviorTagPer.FirstOrDefault(a => a.TagNo == tag);
                        behaviorTags.Add(sgScore == null ? new ReportBehaviorTagDto(tag) : new ReportBehaviorTagDto(sgScore, reportLevel));
                    }
                    foreach (var tag in wuLiTags)
                    {
                        var wlScore = scene.BehaviorTagPer.FirstOrDefault(a => a.TagNo == tag);
                        behaviorTags.Add(wlScore == null ? new ReportBehaviorTagDto(tag) : new ReportBehaviorTagDto(wlScore, reportLevel));
                    }
                }

                return new ReportSceneDto(packageScene) { Behaviors = behaviors, BehaviorTags = behaviorTags };
            }
            catch (System.Exception e)
            {
                // Any exception while reading package or running data is logged, and the method
                // falls through to return null, which ReportRoundSceneDtoFrom treats as an
                // unresolved scene.
                LogHelper.LogError(this, e);
            }
            return null;
        }
    }
}
