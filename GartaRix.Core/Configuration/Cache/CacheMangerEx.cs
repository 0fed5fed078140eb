/*
 * Extension methods on ICacheManager that return package, camp, group and scene data. Most results
 * sit in a named cache, so their loader runs only on a cache miss; the full package list is
 * fetched anew on every call. Loaders either post to the WePlatform web API under the given
 * urlPrev and deserialize the JSON reply, or query the repositories passed in. Several results
 * build on others: scene paths come from the cached group running info, camp package details reuse
 * the package-detail entry, and the page and flow trees are derived from the cached package XML.
 * Entries in the same cache are told apart by key prefixes such as "PD", "XML", "SCORE-" and "A-".
 */
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Runtime.Caching;
using IwbZero.ToolCommon;
using IwbZero.ToolCommon.StringModel;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using GartaRix.BaseInfo;
using GartaRix.TrainingCamp;
using WeEngine.CommonDto.WeInfo;
using WeEngine.Packages;

namespace GartaRix.Configuration.Cache
{

    /// <summary>
    /// CacheManager扩展
    /// </summary>
    public static class CacheMangerEx
    {
        #region SceneNodes 场景切换扩展
        /// <summary>
        /// 获取场景中跳转至场景的场景No
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <param name="rep"></param>
        /// <returns></returns>
        public static async Task<ScenePathDto> GetSceneNos(this ICacheManager CacheManager, string no, IRepository<CampGroupInfo, string> rep)
        {
            // Cached in "SceneInfoCache" under "SceneNos-" plus the group number, so the walk
            // below runs once per group while the entry lives. A group with no running info yields
            // an empty path list, which is cached the same way.
            return await CacheManager.GetCache("SceneInfoCache").GetAsync("SceneNos-" + no,
                        async () =>
                        {
                            // Scene ids are collected in visit order: rounds by Id, then their
                            // blocks by Id, then flows by Id, then flow nodes by Id. Each level
                            // keeps only children whose IsStart is true.
                            List<string> list = new List<string>();
                            //获取分组信息
                            PackageDataNode node = await CacheManager.GetGroupRunningInfo(no, rep);
                            if (node != null)
                            {
                                // Children?. yields null when a node has no child list; the null
                                // check below then skips that level instead of throwing.
                                var rounds = node.Children?.Where(a => a.IsStart == true).OrderBy(a => a.Id);
                                if (rounds != null)
                                {
                                    foreach (var round in rounds)
                                    {
                                        var blocks = round.Children?.Where(a => a.IsStart == true).OrderBy(a => a.Id);
                                        if (blocks != null)
                                        {
                                            foreach (var block in blocks)
                                            {
                                                var flows = block.Children?.Where(a => a.IsStart == true).OrderBy(a => a.Id);
                                                if (flows != null)
                                                {
                                                    foreach (var flow in flows)
                                                    {

                                                        var flownodes = flow.Children?.Where(a => a.IsStart == true).OrderBy(a => a.Id);
                                                        if (flownodes != null)
                                                        {
                                                            foreach (var flownode in flownodes)
                                                            {
                                                                // Each started flow node adds its own scenes and
                                                                // those down its chain of first started children.
                                                                // Example: started rounds R1 and R2, each with one
                                                                // started block, flow and flow node whose chains
                                                                // give [S1, S2] and [S3], produce PathList [S1, S2,
                                                                // S3].
                                                                list = GetSceneNoFromNode(list, flownode);
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                        }

                                    }
                                }
                            }
                            // hasChange is false here, and PathList is empty, never null, when
                            // nothing was found.
                            return new ScenePathDto()
                            {
                                hasChange = false,
                                PathList = list
                            };
                        });
        }

        /// <summary>
        /// Appends a flow node's scene ids, then follows only the first child whose IsStart is
        /// true, recursing down that single chain; other started siblings are not visited. Example:
        /// node A with scenes [S1, S2] whose first started child B has scene [S3] and no started
        /// children appends S1, S2, S3. Recursion depth equals the chain length.
        /// </summary>
        private static List<string> GetSceneNoFromNode(List<string> list, FlowNodeDataNode node)
        {
            // A null list is replaced by a new one; the same list instance is then appended to and
            // returned through every level.
            list = list ?? new List<string>();
            if (node.SceneNodes != null)
            {
                // All scene nodes are taken in their stored order, with no IsStart filter.
                var scenes = node.SceneNodes.Select(a => a.Id).ToList();
                list.AddRange(scenes);
            }
            var snext = node.Children?.FirstOrDefault(a => a.IsStart == true);
            if (snext != null)
            {
                list = GetSceneNoFromNode(list, snext);
            }
            return list;
        }


        #endregion



        #region 套餐扩展
        /// <summary>
        /// 从获取指定NO的套餐
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <param name="urlPrev"></param>
        /// <returns></returns>
        public static WePackageDetailDto GetPackageDetail(this ICacheManager CacheManager, string no, string urlPrev)
        {
            // Keyed "PD" plus the package number in "PackageInfoCache". The request posts an empty
            // body and puts the number in the query string as it is.
            return CacheManager.GetCache("PackageInfoCache").Get("PD" + no,
                () =>
                {
                    // The address is StringHelper.Ew applied to urlPrev and "/", followed by the
                    // relative API path.
                    var jsondata = HttpHelper.RequestPost(StringHelper.Ew(urlPrev, "/")
                            + "api/services/WePlatform/WePackage/GetPackageDetail?no=" + no, "");
                    return JsonObjectHelper.Str2Obj<WePackageDetailDto>(jsondata);
                });
        }

        /// <summary>
        /// 从获取指定NO的套餐
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <param name="urlPrev"></param>
        /// <param name="rep"></param>
        /// <returns></returns>
        public static async Task<WePackageDetailDto> GetCampPackageDetail(this ICacheManager CacheManager, string no, string urlPrev, IRepository<CampInfo, string> rep)
        {
            // Keyed "CPD" plus the camp number. The package details are also cached under "PD"
            // plus the package number, so camps using the same package share one web request while
            // that entry lives.
            return await CacheManager.GetCache("PackageInfoCache").GetAsync("CPD" + no,
                async() =>
            {
                CampInfo ci = await rep.FirstOrDefaultAsync(a=>a.Id == no);
                if (ci == null)
                {
                    // A missing camp gives null without any package request.
                    return null;
                }
                return CacheManager.GetPackageDetail(ci.PackageNo, urlPrev);
            });
        }

        /// <summary>
        /// 获取套餐信息
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <param name="urlPrev"></param>
        /// <returns></returns>
        public static WePackageDto GetPackageInfo(this ICacheManager CacheManager, string no, string urlPrev)
        {
            // Same pattern as the detail lookup, but keyed "PI" plus the number and deserialized
            // as WePackageDto from GetPackageInfo.
            return CacheManager.GetCache("PackageInfoCache").Get("PI" + no,
                () =>
                {
                    var jsondata = HttpHelper.RequestPost(StringHelper.Ew(urlPrev, "/")
                        + "api/services/WePlatform/WePackage/GetPackageInfo?no=" + no, "");
                    return JsonObjectHelper.Str2Obj<WePackageDto>(jsondata);
                });
        }

        /// <summary>
        /// 获取所有套餐信息
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="urlPrev"></param>
        /// <returns></returns>
        public static List<WePackageDto> GetPackageInfos(this ICacheManager CacheManager, string urlPrev)
        {
            // Not cached: every call posts a new request for the whole package list.
            var jsondata = HttpHelper.RequestPost(StringHelper.Ew(urlPrev, "/")
                + "api/services/WePlatform/WePackage/GetPackageInfos", "");
            return JsonObjectHelper.Str2Obj<List<WePackageDto>>(jsondata);
        }

        /// <summary>
        /// 获取套餐的所有XML数据
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <param name="urlPrev"></param>
        /// <returns></returns>
        public static WePackageXmlDto GetPackageXmlInfos(this ICacheManager CacheManager, string no, string urlPrev)
        {
            // The raw package XML is cached under "XML" plus the number; GetPackageNode and
            // GetPackageDataNode both build on this entry.
            return CacheManager.GetCache("PackageInfoCache").Get("XML" + no,
                () =>
                {
                    var jsondata = HttpHelper.RequestPost(StringHelper.Ew(urlPrev, "/")
                        + "api/services/WePlatform/WePackage/GetPackageXml?no=" + no, "");
                    return JsonObjectHelper.Str2Obj<WePackageXmlDto>(jsondata);
                });


        }

        /// <summary>
        /// 获取套餐界面结构信息
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <param name="urlPrev"></param>
        /// <returns></returns>
        public static PackageNode GetPackageNode(this ICacheManager CacheManager, string no, string urlPrev)
        {
            // Converts the cached XML with ToPackage and stores the tree under its own "XML_NODE"
            // key, so later calls skip both the XML fetch and the conversion.
            return CacheManager.GetCache("PackageInfoCache").Get("XML_NODE" + no,
                () =>
                {
                    return CacheManager.GetPackageXmlInfos(no, urlPrev).ToPackage();
                });
        }

        /// <summary>
        /// 获取套餐流程结构信息
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <param name="urlPrev"></param>
        /// <returns></returns>
        public static PackageDataNode GetPackageDataNode(this ICacheManager CacheManager, string no, string urlPrev)
        {
            // Same as the page tree above, but converted with ToDataNode and stored under
            // "XML_DATA_NODE".
            return CacheManager.GetCache("PackageInfoCache").Get("XML_DATA_NODE" + no,
                () =>
                {
                    return CacheManager.GetPackageXmlInfos(no, urlPrev).ToDataNode();
                });
        }

        #endregion

        /// <summary>
        /// 获取消息通信客户端消息
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="appid"></param>
        /// <param name="urlPrev"></param>
        /// <returns></returns>
        public static WeEngine.CommonDto.MsgClientDto GetMsgClientDto(this ICacheManager CacheManager, string appid, string urlPrev)
        {
            // A null appid is keyed together with an empty one in the GartaRixClient cache.
            return CacheManager.GetCache("GartaRixClient").Get(appid ?? "",
                () =>
                {
                    // On a miss, posts to MessageServer/GetClient with the appid in the query
                    // string and deserializes the reply into MsgClientDto.
                    var jsondata = HttpHelper.RequestPost(StringHelper.Ew(urlPrev, "/")
                        + "api/services/WePlatform/MessageServer/GetClient?appid=" + appid, "");
                    return JsonObjectHelper.Str2Obj<WeEngine.CommonDto.MsgClientDto>(jsondata);
                });
        }

        /// <summary>
        /// 获取指定组的分数
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <param name="round"></param>
        /// <param name="rep"></param>
        /// <returns></returns>
        public static async Task<GroupScoreInfo> GetGroupRoundScore(this ICacheManager CacheManager, string no, int round, IRepository<GroupScoreInfo> rep)
        {
            // Keyed "SCORE-" plus group number and round; for example, group "G1" and round 2 give
            // "SCORE-G1-2". The prefix keeps these entries apart from the running-info entries in
            // the same cache, which use the bare group number.
            return await CacheManager.GetCache("GroupRunningInfoCache").GetAsync($"SCORE-{no}-{round}",
                async () =>
                {
                    // CampGroupInfo is loaded eagerly with the score row, so callers can read it
                    // from the cached object. Only the first row matching both group and round is
                    // used.
                    return await rep.GetAllIncluding(a => a.CampGroupInfo).FirstOrDefaultAsync(a => a.GroupNo == no && a.RoundIndex == round);

                });
        }

        /// <summary>
        /// 获取训练营的标签
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <param name="rep"></param>
        /// <returns></returns>
        public static async Task<List<string>> GetCampTags(this ICacheManager CacheManager, string no, IRepository<CampInfo, string> rep)
        {
            // Keyed "TAG" plus the camp number in "CampInfoCache".
            return await CacheManager.GetCache("CampInfoCache").GetAsync("TAG" + no,
                async () =>
                    {
                        CampInfo ci = await rep.FirstOrDefaultAsync(a => a.Id == no);
                        if (ci == null || ci.EvalBehaviorTags.IsEmpty())
                        {
                            // A missing camp and empty tag text both return null rather than an
                            // empty list, so callers must check for null.
                            return null;
                        }
                        // Split on commas with no trimming and no removal of empty parts: "a,
                        // b,,c" gives ["a", " b", "", "c"].
                        return ci.EvalBehaviorTags.Split(',').ToList();

                    });
        }

        /// <summary>
        /// 获取训练营当前分组的运行信息
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <param name="rep"></param>
        /// <returns></returns>
        public static async Task<PackageDataNode> GetGroupRunningInfo(this ICacheManager CacheManager, string no, IRepository<CampGroupInfo, string> rep)
        {
            // The key is the group number alone; GetSceneNos reads its tree from this entry.
            return await CacheManager.GetCache("GroupRunningInfoCache").GetAsync(no,
                    async () =>
                    {
                        CampGroupInfo g = await rep.GetAllIncluding(a => a.CampInfo).FirstOrDefaultAsync(a => a.Id == no);
                        if (g == null)
                        {
                            return null;
                        }
                        else
                        {
                            PackageDataNode node = null;
                            // Null is returned both for an unknown group and for a group whose
                            // RunningInfo is empty, so callers cannot tell the two apart.
                            if (g.RunningInfo.IsNotEmpty())
                            {
                                // RunningInfo holds the running tree as JSON. Name is overwritten
                                // with the group's name before the node is cached.
                                node = JsonObjectHelper.Str2Obj<PackageDataNode>(g.RunningInfo);
                                node.Name = g.Name;
                            }
                            return node;
                        }
                    });
        }

        /// <summary>
        /// 获取步骤与资源（图片等）关联关系
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="campNo"></param>
        /// <param name="no"></param>
        /// <param name="rep"></param>
        /// <param name="rep2"></param>
        /// <returns></returns>
        public static async Task<List<CampAttachDto>> GetSceneAttaches(this ICacheManager CacheManager, string campNo, string no, IRepository<CampSceneMapInfo> rep, IRepository<SysAttachFile> rep2)
        {
            // Keyed "A-" plus camp number, "-" and scene number; for example, camp "C1" and scene
            // "S5" give "A-C1-S5".
            return await CacheManager.GetCache("SceneInfoCache").GetAsync("A-" + campNo + "-" + no,
                async () =>
                {
                    CampSceneMapInfo smp = await rep.FirstOrDefaultAsync(a => a.CampNo == campNo && a.SceneNo == no);
                    if (smp == null)
                    {
                        // No mapping row returns null; a row with no attachment numbers returns an
                        // empty list instead.
                        return null;
                    }
                    else
                    {
                        List<CampAttachDto> attachInfos = new List<CampAttachDto>();
                        // Attachment numbers are stored comma-separated and are not trimmed, so a
                        // space after a comma becomes part of the number looked up.
                        var attaches = smp.AttachNos?.Split(',');
                        if (attaches != null)
                        {
                            foreach (var aNo in attaches)
                            {
                                // One query is made per attachment number, in list order. Numbers
                                // with no file row are skipped, and a repeated number gives a
                                // repeated entry.
                                var info = await rep2.FirstOrDefaultAsync(a => a.AttachNo == aNo);
                                if (info != null)
                                {
                                    // FileExt is not set here and stays null.
                                    attachInfos.Add(new CampAttachDto()
                                    {
                                        AttachNo = aNo,
                                        CampNo = campNo,
                                        FileType = info.FileType,
                                        FileTitle = info.FileTitle,
                                        FileName = info.FileName,
                                        FilePath = info.FilePath
                                    });
                                }
                            }
                        }
                        return attachInfos;
                    }
                });
        }

    }

    /// <summary>
    /// Holds attachment data for one scene of a camp, as GetSceneAttaches builds it from the scene
    /// mapping row and the attachment file table.
    /// </summary>
    public class CampAttachDto
    {
        /// <summary>
        /// 附件NO
        /// </summary>
        public string AttachNo
        {
            get; set;
        }

        /// <summary>
        /// 训练营NO
        /// </summary>
        public string CampNo
        {
            get; set;
        }

        /// <summary>
        /// 附件类型
        /// </summary>
        public string FileType
        {
            get; set;
        }


        /// <summary>
        /// 文件标题
        /// </summary>
        public string FileTitle
        {
            get; set;
        }

        /// <summary>
        /// 文件扩展名
        /// </summary>
        public string FileExt
        {
            get; set;
        }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName
        {
            get; set;
        }

        /// <summary>
        /// 文件物理路径
        /// </summary>
        public string FilePath
        {
            get; set;
        }
    }
}
