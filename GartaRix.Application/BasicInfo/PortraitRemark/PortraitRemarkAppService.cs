/*
 * Provides create, update, delete, lookup and dropdown operations for preset portrait remarks,
 * each guarded by its own permission. GetEntity, GetDto and GetDtoById all resolve through
 * GetEntityById, so single-entity reads look up by Id in the repository. GetRemarkByType combines
 * stored presets with group log entries read through GlRepository. For the expert type it returns
 * only that group's expert log messages. For any other type it returns the presets of that type,
 * followed by the group's manual log messages when a group number is given.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp.Application.Services.Dto;
using Abp.Domain.Repositories;
using Abp.Extensions;
using IwbZero.Auditing;
using Abp.Runtime.Caching;
using IwbZero.AppServiceBase;
using IwbZero.ToolCommon.StringModel;
using System.Web.Mvc;
using Abp.Authorization;
using GartaRix.BasicInfo.PortraitRemark.Dto;
using GartaRix.Configuration;
using GartaRix.TrainingCamp;
using System.Linq;
using Abp.Auditing;

namespace GartaRix.BasicInfo.PortraitRemark
{
    [AbpAuthorize]
    [AuditLog("画像预置信息维护")]
    public class PortraitRemarkAppService : IwbAsyncCrudAppService<PortraitRemarkInfo,
            PortraitRemarkDto, int, IwbPagedRequestDto, PortraitRemarkCreateDto, PortraitRemarkUpdateDto>, IPortraitRemarkAppService
    {
        /// <summary>
        /// Group log store that GetRemarkByType reads to turn a group's log messages into remark
        /// DTOs.
        /// </summary>
        protected IRepository<GroupLogInfo> GlRepository { get; }

        public PortraitRemarkAppService(ICacheManager cacheManager,
            IRepository<PortraitRemarkInfo, int> repository, IRepository<GroupLogInfo> glRepository) : base(repository,"")
        {
            GlRepository = glRepository;
            this.CacheManager = cacheManager;
        }

        /// <summary>
        /// Not assigned in this class, so it starts as false.
        /// </summary>
        protected override bool KeyIsAuto { get; set; }

        [DisableAuditing]
        public override async Task<List<SelectListItem>> GetSelectList()
        {
            var remarkList = await Repository.GetAllListAsync();
            List<SelectListItem> selectList = new List<SelectListItem>();
            // The placeholder comes first, is preselected and has an empty value, so a form left
            // at its default posts no remark Id.
            selectList.Add(new SelectListItem()
            {
                Text = "请选择...",
                Value = "",
                Selected = true
            });
            foreach (var remark in remarkList)
            {
                // Remarks follow in the order the repository returns them, with Id as the option
                // value and Name as the visible text.
                selectList.Add(new SelectListItem() { Value = remark.Id.ToString(), Text = remark.Name });
            }

            return selectList;
        }

        [DisableAuditing]
        public override async Task<string> GetSelectStr()
        {
            var remarkList = await Repository.GetAllListAsync();
            // Builds the same choices as GetSelectList, but as raw option markup for views that
            // insert HTML directly.
            string selectStr = "<option value=\"\" selected>请选择...</option>";
            foreach (var remark in remarkList)
            {
                // Names are HTML-encoded because they are spliced into markup; the integer Id
                // needs no encoding.
                selectStr += "<option value=\"" + remark.Id + "\">" + System.Net.WebUtility.HtmlEncode(remark.Name) + "</option>";
            }
            return selectStr;
        }



        [AbpAuthorize("Pages.BasicMg.PortraitRemarkMg.Create")]
        public override async Task Create(PortraitRemarkCreateDto input)
        {
            await CreateEntity(input, true);
        }

        [AbpAuthorize("Pages.BasicMg.PortraitRemarkMg.Update")]
        public override async Task Update(PortraitRemarkUpdateDto input)
        {
            await UpdateEntity(input);
        }

        [AbpAuthorize("Pages.BasicMg.PortraitRemarkMg.Delete")]
        public override Task Delete(EntityDto<int> input)
        {
            return Repository.DeleteAsync(input.Id);
        }

        [AbpAuthorize("Pages.BasicMg.PortraitRemarkMg.Query")]
        [DisableAuditing]
        public override async Task<PagedResultDto<PortraitRemarkDto>> GetAll(IwbPagedRequestDto input)
        {
            var query = CreateFilteredQuery(input);
            var filterModel = ApplyFilter<PortraitRemarkInfo>(query, input);
            // The count is taken after filtering but before sorting and paging, so it covers every
            // matching row; for example, 45 matches with a page size of 10 give a totalCount of 45
            // and 10 entities.
            var totalCount = await AsyncQueryableExecuter.CountAsync(filterModel);
            filterModel = ApplySorting(filterModel, input);
            filterModel = ApplyPaging(filterModel, input);
            var entities = await AsyncQueryableExecuter.ToListAsync(filterModel);

            return new PagedResultDto<PortraitRemarkDto>(
                totalCount,
                entities.Select(MapToEntityDto).ToList()
            );

        }

        [DisableAuditing]
        [AbpAuthorize("Pages.BasicMg.PortraitRemarkMg.Query")]
        public override async Task<PortraitRemarkDto> GetDto(EntityDto<int> input)
        {
            var entity = await GetEntity(input);
            return MapToEntityDto(entity);
        }

        [DisableAuditing]
        [AbpAuthorize("Pages.BasicMg.PortraitRemarkMg.Query")]
        public override async Task<PortraitRemarkDto> GetDtoById(int id)
        {
            var entity = await GetEntityById(id);
            return MapToEntityDto(entity);
        }


        [DisableAuditing]
        [AbpAuthorize("Pages.BasicMg.PortraitRemarkMg.Query")]
        public override async Task<PortraitRemarkDto> GetDtoByNo(string no)
        {
            var entity = await GetEntityByNo(no);
            return MapToEntityDto(entity);
        }

        [DisableAuditing]
        [AbpAuthorize("Pages.BasicMg.PortraitRemarkMg.Query")]
        public override async Task<PortraitRemarkInfo> GetEntity(EntityDto<int> input)
        {
            return await GetEntityById(input.Id);
        }

        [DisableAuditing]
        [AbpAuthorize("Pages.BasicMg.PortraitRemarkMg.Query")]
        public override async Task<PortraitRemarkInfo> GetEntityById(int id)
        {
            // FirstOrDefaultAsync yields null when no row has this Id, and the other Id-based
            // reads receive that same result.
            return await Repository.FirstOrDefaultAsync(a => a.Id == id);
        }

        [DisableAuditing]
        [AbpAuthorize("Pages.BasicMg.PortraitRemarkMg.Query")]
        public override async Task<PortraitRemarkInfo> GetEntityByNo(string no)
        {
            // Fails early with the NoKeyFieldName error when no key field name is set; otherwise
            // the lookup is handed to the base implementation.
            if (KeyFieldName.IsEmpty())
            {
                ThrowError("NoKeyFieldName", true);
            }
            return await base.GetEntityByNo(no);
        }

        public async Task<List<PortraitRemarkDto>> GetRemarkByType(int type, string no)
        {
            var remarkList = new List<PortraitRemarkDto>();
            // The expert type is answered only from the group's expert log entries, and stored
            // presets are not included.
            if (type == PortraitRemarkTypeDefinition.ZhuanJia)
            {
                // Log entries are shaped as remark DTOs. Id 0 marks them as not being stored
                // presets.
                remarkList =await GlRepository.GetAll().Where(a => a.GroupNo == no && a.LogType == LogTypeDefinition.ZhuanJia)
                    .Select(a => new PortraitRemarkDto()
                    {
                        Id = 0,
                        Name = "专家评语",
                        RemarkContent = a.LogMessage,
                        RemarkType = PortraitRemarkTypeDefinition.ZhuanJia
                    }).ToListAsync();
            }
            else {
                // Presets of the requested type are mapped first, so they come before any entries
                // built from log messages.
                var presetList = await Repository.GetAllListAsync(a => a.RemarkType == type);
                remarkList = presetList.Select(MapToEntityDto).ToList();
                // Manual log entries are added only when a group number is given; a non-expert
                // type with an empty number returns just the presets of that type.
                if (no.IsNotEmpty())
                {
                    var teacherRemarkList = await GlRepository.GetAll().Where(a => a.GroupNo == no && a.LogType == LogTypeDefinition.Manual)
                        .Select(a => new PortraitRemarkDto()
                        {
                            Id = 0,
                            Name = "手动记录",
                            RemarkContent = a.LogMessage,
                            RemarkType = PortraitRemarkTypeDefinition.ManualLog
                        }).ToListAsync();
                    // Log entries are appended after the presets, in the order the query returned
                    // them.
                    if (teacherRemarkList.Count > 0)
                    {
                        remarkList.AddRange(teacherRemarkList);
                    }
                }
            }
            
            // The result is never null: it starts as an empty list, so callers get an empty list
            // when nothing matches.
            return remarkList;
        }
    }
}
