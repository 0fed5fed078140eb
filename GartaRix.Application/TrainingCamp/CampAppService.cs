/*
 * Application service for training camps: create, update, delete and query them, plus their
 * groups, per-scene attachments and phone questions, behavior tags, role groups and help numbers.
 * Package data (scenes, tags, roles, defaults) comes through CacheMangerEx using the data center
 * address from settings, while camp-owned links live in local repositories. Every write and most
 * camp lookups go through CheckEntity, so a camp can be changed only while it is New or Audit.
 * Update only moves a camp to Audit after tags and at least one role group are set, so tags and
 * role groups must be configured before that step.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using Abp.Application.Services.Dto;
using Abp.Domain.Repositories;
using GartaRix.BaseInfo;
using GartaRix.TrainingCamp.Dto;
using IwbZero.AppServiceBase;
using Abp.Extensions;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.AutoMapper;
using IwbZero.Auditing;
using Abp.Domain.Uow;
using WeEngine.ModelInfo;
using Microsoft.AspNet.SignalR;
using System.Web.Mvc;
using Abp.Configuration;
using IwbZero.MathModel;
using Abp.Collections.Extensions;
using IwbZero.ToolCommon;
using IwbZero.ToolCommon.StringModel;
using Abp.Auditing;
using Abp.Runtime.Caching;
using Abp.Timing;
using GartaRix.BasicInfo;
using GartaRix.BasicInfo.PhoneQuestion.Dto;
using WeEngine.CommonDto.WeInfo;
using GartaRix.Configuration;
using GartaRix.Configuration.Cache;
using GartaRix.TrainingCamp.Dto.Package;
using IwbZero.Authorization.Base;
using GartaRix.BasicInfo.TrainingRoleGroup.Dto;

namespace GartaRix.TrainingCamp
{
    /// <summary>
    /// 培训营
    /// </summary>
    [AbpAuthorize]
    [AuditLog("演练培训营管理")]
    public class CampAppService : IwbAsyncCrudAppService<CampInfo, CampDto, string, IwbPagedRequestDto, CampCreateDto, CampUpdateDto>, ICampAppService
    {
        /// <summary>
        /// The "Id" passed to the base is the key field name that GetEntityByNo later requires;
        /// each other repository is stored for the group, attachment, scene, role, question and
        /// help operations.
        /// </summary>
        public CampAppService(ICacheManager cacheManager,
            IRepository<CampInfo, string> repository,
            IRepository<CampGroupInfo, string> groupRepository,
            IRepository<SysAttachFile> attachRepository,
            IRepository<CampSceneMapInfo> sceneMapRepository,
            IRepository<BasicInfo.TrainingRoleGroupInfo, string> groupRoleRepository,
            IRepository<CampRelateGroupRoleInfo> crgRepository,
            IRepository<BasicInfo.PhoneQuestionInfo, string> questionRepository,
            IRepository<CampHelpInfo> campHelpRepository)
            : base(repository, "Id")
        {
            GroupRepository = groupRepository;
            AttachRepository = attachRepository;
            SceneMapRepository = sceneMapRepository;
            GroupRoleRepository = groupRoleRepository;
            CrgRepository = crgRepository;
            QuestionRepository = questionRepository;
            CampHelpRepository = campHelpRepository;
            CacheManager = cacheManager;
        }

        /// <summary>
        /// Left at its default of false, which fits Create assigning the Id itself from the record
        /// id generator.
        /// </summary>
        protected override bool KeyIsAuto { get; set; }

        protected IRepository<CampGroupInfo, string> GroupRepository { get; }

        protected IRepository<BasicInfo.TrainingRoleGroupInfo, string> GroupRoleRepository { get; }

        protected IRepository<CampRelateGroupRoleInfo> CrgRepository { get; }

        protected IRepository<SysAttachFile> AttachRepository { get; }

        protected IRepository<CampSceneMapInfo> SceneMapRepository { get; }

        /// <summary>
        /// Read by GetSceneAttaches to resolve the phone question configured for a scene.
        /// </summary>
        public IRepository<BasicInfo.PhoneQuestionInfo, string> QuestionRepository { get; }

        /// <summary>
        /// Holds one row per help number and camp, written by Create and kept in step by Update.
        /// </summary>
        public IRepository<CampHelpInfo> CampHelpRepository { get; }

        #region AppService覆盖

        /// <summary>
        /// Builds the dropdown from every camp row, with an unselectable-value placeholder first.
        /// </summary>
        [DisableAuditing]
        public override async Task<List<SelectListItem>> GetSelectList()
        {
            var list = await Repository.GetAllListAsync();
            // The placeholder has an empty value and is pre-selected, so a form that posts it
            // sends an empty camp id.
            var selectList = new List<SelectListItem>() { new SelectListItem { Text = "请选择...", Value = "", Selected = true } };
            foreach (var campInfo in list)
            {
                selectList.Add(new SelectListItem() { Value = campInfo.Id, Text = campInfo.Name });
            }
            return selectList;
        }

        [DisableAuditing]
        public override async Task<string> GetSelectStr()
        {
            // Same list as GetSelectList but rendered as raw option markup; ids and names are
            // HTML-encoded as they are concatenated.
            var list = await Repository.GetAllListAsync();
            string htmlSelect = "<option value=\"\" selected>请选择...</option>";
            foreach (var campInfo in list)
            {
                htmlSelect += "<option value=\"" + WebUtility.HtmlEncode(campInfo.Id) + "\">" + WebUtility.HtmlEncode(campInfo.Name) + "</option>";
            }
            return htmlSelect;
        }

        /// <summary>
        /// Read from settings on every access, so a changed data center address takes effect on the
        /// next package lookup.
        /// </summary>
        private string DataCenterUrl { get => SettingManager.GetSettingValue("WEDATACENTERIP"); }

        #region 方案包

        /// <summary>
        /// 获取方案包
        /// </summary>
        /// <returns></returns>
        [AbpAuthorize("Pages.TrainMg.CampMg.Query")]
        public Task<string> GetPackageSelectStr()
        {
            // The work here is synchronous; the result is wrapped in Task.FromResult only to fit
            // the async signature.
            var packageInfos = CacheMangerEx.GetPackageInfos(CacheManager, DataCenterUrl);
            string htmlSelect = "<option value=\"\" selected>请选择方案包...</option>";
            if (packageInfos != null && packageInfos.Any())
            {
                foreach (var packageInfo in packageInfos)
                {
                    // The engine model type and name ride along as data attributes so the page can
                    // read them when a package is picked.
                    htmlSelect += string.Format("<option value=\"{0}\" data-model-type=\"{1}\" data-model-name=\"{2}\">{3}</option>",
                        WebUtility.HtmlEncode(Convert.ToString(packageInfo.Id)),
                        WebUtility.HtmlEncode(Convert.ToString(packageInfo.EngineModelType)),
                        WebUtility.HtmlEncode(Convert.ToString(packageInfo.EngineModelName)),
                        WebUtility.HtmlEncode(Convert.ToString(packageInfo.PackageName)));
                }
            }
            return Task.FromResult(htmlSelect);
        }

        #endregion

        /// <summary>
        /// 获取附件
        /// </summary>
        [AbpAuthorize("Pages.TrainMg.CampMg.Attach")]
        public async Task<string> GetAttachSelectStr(string no)
        {
            // Only attachments stored for the Train table's CampPackage column are listed, matched
            // by SourceKey starting with the given number.
            var attachFiles = await AttachRepository.GetAllListAsync(a => a.TableName == "Train" && a.ColumnName == "CampPackage" && a.SourceKey.StartsWith(no));
            string htmlSelect = "<option value=\"\" selected>请选择附件...</option>";
            if (attachFiles != null && attachFiles.Any())
            {
                foreach (var attachFile in attachFiles)
                {
                    htmlSelect += "<option value=\"" + WebUtility.HtmlEncode(Convert.ToString(attachFile.AttachNo)) + "\" >" + WebUtility.HtmlEncode(attachFile.FileTitle) + "</option>";
                }
            }
            return htmlSelect;
        }

        [AbpAuthorize("Pages.TrainMg.CampMg.Create")]
        public override async Task Create(CampCreateDto input)
        {
            // The id is taken from the record id generator before any help rows are written,
            // because those rows reference it as CampNo. The state always starts at New, whatever
            // the caller sent.
            input.Id = await AppGuidManager.GetNextRecordIdAsync(DataLibType.Camp);
            input.CampState = CampStateDefinition.New;
            // Automatic assessment is switched off when no assessing role names are given.
            if (input.AssessRoleNames.IsEmpty())
                input.AssessAuto = false;
            if (input.StuHelp.IsNotEmpty())
            {
                // A comma-separated list such as "H1,H2" becomes two help rows, each tied to the
                // new camp id.
                var helpNos = input.StuHelp?.Split(',') ?? new string[] { };
                if (helpNos.Any())
                {
                    foreach (var helpNo in helpNos)
                        await CampHelpRepository.InsertAsync(new CampHelpInfo() { HelpNo = helpNo, CampNo = input.Id });
                }
            }
            // The entity itself is written only after the help rows have been queued in the same
            // call.
            await CreateEntity(input, true);
        }

        [AbpAuthorize("Pages.TrainMg.CampMg.Update")]
        public override async Task Update(CampUpdateDto input)
        {
            // Same rule as Create: no assessing roles means no automatic assessment.
            if (input.AssessRoleNames.IsEmpty())
                input.AssessAuto = false;

            // Also enforces that only New or Audit camps can be updated.
            CampInfo entity = await CheckEntity(input.Id);

            // Moving to Audit needs both behavior tags and at least one role group row for this
            // camp; otherwise an error is reported before anything is saved.
            if (input.CampState == CampStateDefinition.Audit)
            {
                if (entity.EvalBehaviorTags.IsEmpty())
                    CheckErrors("请先配置好行为评估标签，再通过审核！");
                if (await CrgRepository.CountAsync(a => a.CampNo == entity.Id) == 0)
                    CheckErrors("请先配置好角色预案，再通过审核！");
            }

            var res = await UpdateEntity(input, entity);
            // When StuHelp is empty the existing help rows are left as they are.
            if (input.StuHelp.IsNotEmpty())
            {
                // Syncs help rows by difference. Example: stored {A,B}, input "B,C": B is matched
                // and dropped from oldNos, C is inserted, and A is left in oldNos and deleted
                // below.
                var oldNos = await CampHelpRepository.GetAll().Where(a => a.CampNo == res.Id).Select(a => a.HelpNo).ToListAsync();
                string[] helpNos = input.StuHelp?.Split(',') ?? new string[] { };
                foreach (var helpNo in helpNos)
                {
                    if (oldNos.Contains(helpNo))
                        oldNos.Remove(helpNo);
                    else //添加
                        await CampHelpRepository.InsertAsync(new CampHelpInfo() { HelpNo = helpNo, CampNo = input.Id });
                }
                if (oldNos.Any())
                    await CampHelpRepository.DeleteAsync(a => a.CampNo == res.Id && oldNos.Contains(a.HelpNo)); //删除
            }
        }

        [AbpAuthorize("Pages.TrainMg.CampMg.Delete")]
        public override async Task Delete(EntityDto<string> input)
        {
            // Runs the state check first, so only New or Audit camps reach the base delete.
            await CheckEntity(input.Id);
            await base.Delete(input);
        }

        [DisableAuditing]
        [AbpAuthorize("Pages.TrainMg.CampMg.Query")]
        public override async Task<PagedResultDto<CampDto>> GetAll(IwbPagedRequestDto input)
        {
            var query = CreateFilteredQuery(input);
            query = ApplyFilter(query, input);
            // The total is counted after filtering but before sorting and paging, so it reflects
            // the whole filtered set rather than the page size.
            int count = await AsyncQueryableExecuter.CountAsync(query);

            query = ApplySorting(query, input);
            query = ApplyPaging(query, input);

            var entities = await AsyncQueryableExecuter.ToListAsync(query);
            // Paged entities are mapped one by one with MapToEntityDto.
            return new PagedResultDto<CampDto>(count, entities.Select(MapToEntityDto).ToList());
        }

        [DisableAuditing]
        [AbpAuthorize("Pages.TrainMg.CampMg.Query")]
        public override async Task<CampDto> GetDto(EntityDto<string> input)
        {
            CampInfo entity = await GetEntity(input);
            return MapToEntityDto(entity);
        }

        [DisableAuditing]
        [AbpAuthorize("Pages.TrainMg.CampMg.Query")]
        public override async Task<CampDto> GetDtoById(string id)
        {
            var entity = await GetEntityById(id);
            return MapToEntityDto(entity);
        }

        [DisableAuditing]
        [AbpAuthorize("Pages.TrainMg.CampMg.Query")]
        public override async Task<CampDto> GetDtoByNo(string no)
        {
            var entity = await GetEntityByNo(no);
            return MapToEntityDto(entity);
        }

        [DisableAuditing]
        [AbpAuthorize("Pages.TrainMg.CampMg.Query")]
        public override async Task<CampInfo> GetEntity(EntityDto<string> input)
        {
            // Delegates to GetEntityById, so lookup by DTO and by id behave the same.
            return await GetEntityById(input.Id);
        }

        [DisableAuditing]
        [AbpAuthorize("Pages.TrainMg.CampMg.Query")]
        public override async Task<CampInfo> GetEntityById(string id)
        {
            // Returns null when no camp has this id; no state check is applied on reads.
            return await Repository.FirstOrDefaultAsync(a => a.Id == id);
        }

        [DisableAuditing]
        [AbpAuthorize("Pages.TrainMg.CampMg.Query")]
        public override async Task<CampInfo> GetEntityByNo(string no)
        {
            // The key field name comes from the constructor; without it the base lookup by number
            // cannot run.
            if (KeyFieldName.IsEmpty())
                ThrowError("NoKeyFieldName", true);
            return await base.GetEntityByNo(no);
        }

        #endregion

        #region 分组

        /// <summary>
        /// 检查是否存在分组信息
        /// </summary>
        /// <param name="no">培训营编号</param>
        /// <returns>页面转向的路径</returns>
        [AbpAuthorize("Pages.TrainMg.CampMg.Group")]
        [DisableAuditing]
        public async Task<string> CheckCampGroup(string no)
        {
            // The soft-delete filter is off inside this block, so soft-deleted groups also count
            // as existing groups.
            using (CurrentUnitOfWork.DisableFilter(AbpDataFilters.SoftDelete))
            {
                var list = await GroupRepository.GetAllListAsync(a => a.CampNo == no);
                // A non-empty path tells the page to open the existing groups; an empty string
                // means none exist yet.
                if (list.Any())
                    return "/Train/CampGroup/" + no;
            }
            return "";
        }

        /// <summary>
        /// 方案包分组
        /// </summary>
        /// <param name="input">培训营编号</param>
        /// <returns>页面转向的路径</returns>
        [AbpAuthorize("Pages.TrainMg.CampMg.Group")]
        [AuditLog("方案包分组")]
        public async Task<string> Group(GroupCreateDto input)
        {
            // Checked first so groups are only created for an editable camp; this path is also the
            // return value.
            CampInfo entity = await CheckEntity(input.CampNo);
            for (int i = 1; i <= input.Count; i++)
            {
                // Ids are the camp number plus a three-digit index. Example: CampNo "C1", i = 2
                // gives Id "C1_002" and name "第2组". A Count of zero inserts nothing but still
                // returns the path.
                CampGroupInfo campGroupInfo = new CampGroupInfo()
                {
                    CampNo = input.CampNo,
                    Id = input.CampNo + "_" + StringHelper.LeftPad(i, 3, "0"),
                    Name = string.Format("第{0}组", i),
                    CampGroupState = CampGroupStateDefinition.New,
                };
                await GroupRepository.InsertAsync(campGroupInfo);
            }
            return "/Train/CampGroup/" + entity.Id;
        }
        #endregion

        #region 附件管理

        [AbpAuthorize("Pages.TrainMg.CampMg.Attach")]
        [DisableAuditing]
        public async Task<string> CheckAttach(string no)
        {
            // Used only to check that the camp exists and is editable before returning the
            // attachment page path.
            var entity = await CheckEntity(no);
            return "/Train/CampAttach/" + entity.Id;
        }

        [AbpAuthorize("Pages.TrainMg.CampMg.Attach")]
        [AuditLog("配置附件")]
        public async Task AttachFile(CampSceneAttachDto input)
        {
            var entity = await CheckEntity(input.CampNo);
            // Upserts one map row per camp and scene, holding the attachment numbers and phone
            // question number.
            var sceneMap = await SceneMapRepository.FirstOrDefaultAsync(a => a.CampNo == entity.Id && a.SceneNo == input.SceneNo);
            if (sceneMap == null)
            {
                sceneMap = new CampSceneMapInfo()
                {
                    CampNo = input.CampNo,
                    SceneNo = input.SceneNo,
                    SceneName = input.SceneName,
                    AttachNos = input.AttachNos,
                    PhoneQuestionNo = input.PhoneQuestionNos
                };
                // The insert branch clears no cache entries; only the update branch below does.
                await SceneMapRepository.InsertAsync(sceneMap);
            }
            else
            {
                sceneMap.AttachNos = input.AttachNos;
                sceneMap.PhoneQuestionNo = input.PhoneQuestionNos;
                await SceneMapRepository.UpdateAsync(sceneMap);
                // Changes are saved before the cache entries are removed, so a reload after
                // removal reads the stored values.
                await CurrentUnitOfWork.SaveChangesAsync();
                // Both cached forms of this scene are dropped: the plain "campId-sceneNo" key and
                // the "A-"-prefixed key.
                await CacheManager.GetCache("SceneInfoCache").RemoveAsync(entity.Id + "-" + input.SceneNo);
                await CacheManager.GetCache("SceneInfoCache").RemoveAsync("A-" + entity.Id + "-" + input.SceneNo);
            }

        }

        [AbpAuthorize("Pages.TrainMg.CampMg.Attach")]
        [AuditLog("删除情景附件")]
        public async Task DeleteAttach(string no)
        {
            // An attachment referenced by any scene map's AttachNos is refused; only unreferenced
            // ones are deleted by number.
            var sceneMap = await SceneMapRepository.FirstOrDefaultAsync(a => a.AttachNos.Contains(no));
            if (sceneMap != null)
            {
                CheckErrors("此附件已被配置，无法删除！");
                return;
            }
            await AttachRepository.DeleteAsync(a => a.AttachNo == no);
        }

        [AbpAuthorize("Pages.TrainMg.CampMg.Attach")]
        [DisableAuditing]
        public async Task<PagedResultDto<CampSceneAttachDto>> GetSceneAttaches(IwbPagedRequestDto input, string no)
        {
            // Scenes come from the package detail rather than the database, so filtering and
            // paging run in memory.
            var entity = await CheckEntity(no);

            var sceneMaps = await SceneMapRepository.GetAllListAsync(a => a.CampNo == no);

            var packageInfo = GetPackageDetail(entity.PackageNo);
            var scenes = packageInfo.Scenes;
            var query = scenes.AsQueryable();
            scenes = ApplyFilter(query, input).ToList();
            // Example: 25 scenes after filtering with SkipCount 20 and MaxResultCount 10 yields 5
            // items and a total of 25.
            int totalCount = scenes.Count;
            scenes = scenes.OrderBy(a => a.Id).Skip(input.SkipCount).Take(input.MaxResultCount).ToList();

            List<CampSceneAttachDto> result = new List<CampSceneAttachDto>();
            foreach (var scene in scenes)
            {
                var item = new CampSceneAttachDto
                {
                    SceneNo = scene.Id,
                    SceneName = scene.Name,
                    CampNo = no,
                    CampName = entity.Name
                };
                // Scenes with no map row are still returned, just without attachment or question
                // data.
                var sceneMap = sceneMaps.FirstOrDefault(a => a.SceneNo == scene.Id);
                if (sceneMap != null)
                {
                    item.AttachNos = sceneMap.AttachNos;
                    // Attachment details and the phone question are fetched per scene on the page,
                    // so each mapped scene costs two extra queries.
                    item.AttachInfos = await AttachRepository.GetAll().Where(a => sceneMap.AttachNos.Contains(a.AttachNo)).Select(attach => new CampAttachDto
                    {
                        AttachNo = attach.AttachNo,
                        CampNo = no,
                        FileType = attach.FileType,
                        FileTitle = attach.FileTitle,
                        FileName = attach.FileName,
                        FilePath = attach.FilePath
                    }).ToListAsync();

                    item.PhoneQuestionNos = sceneMap.PhoneQuestionNo;
                    item.QuestionInfo = await QuestionRepository.GetAll().Where(a => a.Id == sceneMap.PhoneQuestionNo).Select(a => new PhoneQuestionDto
                    {
                        Id = a.Id,
                        Name = a.Name,
                    }).FirstOrDefaultAsync();
                }
                result.Add(item);
            }
            return new PagedResultDto<CampSceneAttachDto>(totalCount, result);
        }

        [AbpAuthorize("Pages.TrainMg.CampMg.Attach")]
        [DisableAuditing]
        public async Task<PagedResultDto<CampAttachDto>> GetAttachFiles(IwbPagedRequestDto input, string no)
        {
            // The query is projected to CampAttachDto before filtering, so ApplyFilter sees the
            // DTO fields, and CampNo here carries the attachment's SourceKey.
            var query = AttachRepository.GetAll().Where(a => a.TableName == "Train" && a.ColumnName == "CampPackage" && a.SourceKey.StartsWith(no))
                .Select(a => new CampAttachDto
                {
                    AttachNo = a.AttachNo,
                    CampNo = a.SourceKey,
                    FileName = a.FileName,
                    FilePath = a.FilePath,
                    FileType = a.FileType,
                    FileTitle = a.FileTitle,
                    FileExt = a.FileExt
                });
            query = ApplyFilter(query, input);
            // Counted before ordering and paging so the total covers all filtered attachments.
            int totalCount = await AsyncQueryableExecuter.CountAsync(query);

            // Ordering must come before Skip and Take so the pages are stable.
            query = query.OrderBy(a => a.CampNo);
            query = query.Skip(input.SkipCount).Take(input.MaxResultCount);

            var result = await query.ToListAsync();
            return new PagedResultDto<CampAttachDto>(totalCount, result);
        }
        #endregion

        #region 标签配置
        [AbpAuthorize("Pages.TrainMg.CampMg.Tag")]
        [DisableAuditing]
        public async Task<CampTagDto> GetBehaviorTags(string no)
        {
            var entity = await CheckEntity(no);
            // BehaviorTagNos holds the camp's selected tags, while AllTags below lists every tag
            // the package offers.
            CampTagDto result = new CampTagDto
            {
                CampNo = no,
                BehaviorTagNos = entity.EvalBehaviorTags
            };

            var packageDetail = GetPackageDetail(entity.PackageNo);
            // Package tags are reduced to one per TagNo and sorted by TagNo for display.
            result.AllTags = packageDetail.BehaviorTags.IwbDistinct(a => a.TagNo).OrderBy(a => a.TagNo).ToList();
            return result;
        }
        [AbpAuthorize("Pages.TrainMg.CampMg.Tag")]
        [AuditLog("配置标签")]
        public async Task BehaviorTag(CampTagDto input)
        {
            // At least one tag is required. The tag cache for this camp is cleared after the
            // update, and again once the unit of work commits, so that a read in between does not
            // keep the old tags.
            if (input.BehaviorTagNos.IsEmpty())
                CheckErrors("至少选择一个评估标签！");
            var entity = await CheckEntity(input.CampNo);
            entity.EvalBehaviorTags = input.BehaviorTagNos;
            await Repository.UpdateAsync(entity);
            await CacheManager.GetCache("CampInfoCache").RemoveAsync("TAG" + input.CampNo);
            CurrentUnitOfWork.Completed += (sender, args) => CacheManager.GetCache("CampInfoCache").Remove("TAG" + input.CampNo);
        }
        #endregion

        #region 角色预案
        [AbpAuthorize("Pages.TrainMg.CampMg.Role")]
        [DisableAuditing]
        public async Task<CampRoleGroupDto> GetGroupRoles(string no)
        {
            // Runs the state check even for this read, so role groups of a running camp cannot be
            // opened.
            CampInfo entity = await CheckEntity(no);

            // Every training role group is offered, and the ones already linked to this camp are
            // returned separately as GroupNos.
            var roleGroups = await GroupRoleRepository.GetAllListAsync();
            var roleGroupAll = roleGroups.MapTo<List<TrainingRoleGroupDto>>();

            var selectedGroupNos = await CrgRepository.GetAll().Where(a => a.CampNo == entity.Id).Select(a => a.RoleGroupNo).ToListAsync();

            return new CampRoleGroupDto
            {
                CampNo = entity.Id,
                GroupNos = selectedGroupNos,
                AllGroups = roleGroupAll
            };
        }

        [AbpAuthorize("Pages.TrainMg.CampMg.Role")]
        [AuditLog("角色预案")]
        public async Task RoleGroup(CampRoleGroupDto input)
        {
            CampInfo entity = await CheckEntity(input.CampNo);
            // Syncs links by difference, like the help rows in Update: new numbers are inserted,
            // matched ones kept, and those no longer chosen deleted. An empty or null list is
            // reported as an error instead of clearing all links.
            if (input.GroupNos != null && input.GroupNos.Any())
            {
                var oldGroupNos = await CrgRepository.GetAll().Where(a => a.CampNo == entity.Id).Select(a => a.RoleGroupNo).ToListAsync();

                foreach (var groupno in input.GroupNos)
                {
                    if (oldGroupNos.Contains(groupno))
                        oldGroupNos.Remove(groupno);
                    else //添加
                    {
                        var rcg = new CampRelateGroupRoleInfo()
                        {
                            CampNo = entity.Id,
                            RoleGroupNo = groupno
                        };
                        await CrgRepository.InsertAsync(rcg);
                    }
                }
                if (oldGroupNos.Any())
                    await CrgRepository.DeleteAsync(a => a.CampNo == entity.Id && oldGroupNos.Contains(a.RoleGroupNo)); //删除
            }
            else
                CheckErrors("至少选择一个角色预案！");
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// Looks up a camp by id and refuses to go on unless it is still in the New or Audit
        /// state. Every edit, grouping, attachment, tag and role operation passes through here, so
        /// a camp in any other state is locked against all of them. The return after CheckErrors
        /// only matters if CheckErrors does not throw.
        /// </summary>
        private async Task<CampInfo> CheckEntity(string no)
        {
            CampInfo entity = await Repository.FirstOrDefaultAsync(a => a.Id == no);
            if (entity == null)
            {
                CheckErrors("未查询编号为【" + no + "】到培训营！");
                return null;
            }
            // New and Audit are the only states that pass; any other state reports that the camp
            // is already running.
            if (entity.CampState != CampStateDefinition.New && entity.CampState != CampStateDefinition.Audit)
                CheckErrors("培训营已运行，不能操作！");

            return entity;
        }
        #endregion

        /// <summary>
        /// 获取方案包配置
        /// </summary>
        /// <param name="id">原培训营编号</param>
        /// <param name="packageNo">方案包编号</param>
        /// <returns></returns>
        public async Task<PackageSettingDto> GetPackageSetting(string id, string packageNo)
        {
            // Defaults come from the package, and are replaced by the camp's own values only when
            // the camp uses this same package.
            PackageSettingDto result = new PackageSettingDto();
            if (packageNo.IsEmpty())
            {
                CheckErrors("方案包编号不能为空！");
                return null;
            }

            var package = CacheMangerEx.GetPackageInfo(CacheManager, packageNo, DataCenterUrl);
            result.AllRoles = package.AllRoles;
            result.AssessAuto = package.AssessAuto;
            result.AssessRoleNames = package.AssessRoleNames;
            result.RoundScore = 0;

            result.Variable = package.Variable;

            // An empty id or the literal "none" skips the camp lookup, so only package defaults
            // are returned.
            if (id.IsNotEmpty() && id != "none")
            {
                CampInfo campInfo = await Repository.FirstOrDefaultAsync(a => a.Id == id);
                if (campInfo == null)
                {
                    CheckErrors("未查询编号为【" + id + "】到培训营！");
                    return null;
                }
                if (campInfo.PackageNo == packageNo)
                {
                    result.AssessAuto = campInfo.AssessAuto;
                    result.AssessRoleNames = campInfo.AssessRoleNames;
                    // A stored RoundScore of 0 counts as unset and keeps the default 0; for
                    // example a stored 5 is returned as 5. An empty Variable likewise keeps the
                    // package value.
                    result.RoundScore = campInfo.RoundScore == 0 ? result.RoundScore : campInfo.RoundScore;
                    result.Variable = campInfo.Variable.IsEmpty() ? result.Variable : campInfo.Variable;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取方案包详情
        /// </summary>
        [AbpAuthorize("Pages.TrainMg.CampMg.Query")]
        public WePackageDetailDto GetPackageDetail(string no)
        {
            // Package detail is looked up through the cache helper with the current data center
            // address; GetSceneAttaches and GetBehaviorTags both depend on it.
            return CacheMangerEx.GetPackageDetail(CacheManager, no, DataCenterUrl);
        }
    }
}
