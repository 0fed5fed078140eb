/*
 * Manages training-camp groups: it creates, edits and deletes them and runs lookups on
 * CampGroupInfo, using a second repository to read the owning CampInfo. Create and Update refuse
 * changes unless the camp is New or Audit. Update and Delete also require the group itself to be
 * New. Create builds the group key from the camp number and the highest number already used for
 * that camp, counting soft-deleted groups, so a key is never handed out twice. The read methods
 * need the query permission and are excluded from auditing.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;
using Abp.Application.Services.Dto;
using Abp.Auditing;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Linq.Extensions;
using Abp.Runtime.Caching;
using IwbZero.AppServiceBase;
using IwbZero.Auditing;
using IwbZero.ToolCommon.StringModel;
using GartaRix.Authorization;
using GartaRix.Configuration;
using GartaRix.TrainingCamp;
using GartaRix.TrainingCamp.Dto;
using GartaRix.TrainingCampGroup.Dto;

namespace GartaRix.TrainingCampGroup
{
    /// <summary>
    /// 培训营分组AppService
    /// </summary>
    [AbpAuthorize]
    [AuditLog("培训营分组维护")]

    public  class CampGroupAppService: IwbAsyncCrudAppService<CampGroupInfo, CampGroupDto, string, IwbPagedRequestDto,CampGroupCreateDto, CampGroupUpdateDto>, ICampGroupAppService
    {
        /// <summary>
        /// CampRepository is used only for the camp lookups in Create and Update.
        /// </summary>
        public CampGroupAppService(
            ICacheManager cacheManager,IRepository<CampGroupInfo, string> repository,
            IRepository<CampInfo,string> campRepository)
            : base(repository,"Id")
        {
            CampRepository = campRepository;
            this.CacheManager = cacheManager;
        }
        protected IRepository<CampInfo, string> CampRepository { get; }
        /// <summary>
        /// Create fills input.Id itself from GetGroupNo, so the key is not left to be generated.
        /// </summary>
        protected override bool KeyIsAuto { get; set; } = false;

        [DisableAuditing]
        public override async Task<List<SelectListItem>> GetSelectList()
        {
            var list =await Repository.GetAllListAsync();
            // The list opens with a selected placeholder that has an empty value. It then adds one
            // item per group of every camp, because GetAllListAsync is not filtered by camp.
            var items = new List<SelectListItem>() { new SelectListItem() { Text = "请选择...", Value = "", Selected = true } };
            foreach (var item in list)
            {
                items.Add(new SelectListItem() { Value = item.Id, Text = item.Name });
            }

            return items;
        }
        [DisableAuditing]
        public override async Task<string> GetSelectStr()
        {
            var list =await  Repository.GetAllListAsync();
            var items = "<option value=\"\" selected>请选择...</option>";
            foreach (var item in list)
            {
                // Id and Name are HTML-encoded because they are joined straight into option
                // markup.
                items += "<option value=\"" + System.Net.WebUtility.HtmlEncode(item.Id) + "\">" + System.Net.WebUtility.HtmlEncode(item.Name) + "</option>";
            }
            return items;
        }
        [AbpAuthorize("Pages.TrainMg.GroupMg.Create")]
        public override async Task Create(CampGroupCreateDto input)
        {
            // An unknown CampNo is refused before the state check.
            var campInfo =await CampRepository.FirstOrDefaultAsync(a => a.Id == input.CampNo);
            if (campInfo == null)
            {
                CheckErrors("未查询编号为【" + input.CampNo + "】到培训营！");
            }
            // Groups change only while the camp is in the New or Audit state.
            if (campInfo.CampState != CampStateDefinition.New && campInfo.CampState != CampStateDefinition.Audit)
            {
                CheckErrors("培训营已运行(或结束)，不能再操作！");
            }
            // The key must be set before CreateEntity; for camp C01 whose highest group key is
            // C01_004, this yields C01_005.
            input.Id =  await GetGroupNo(input.CampNo);
            // New groups always start as New, the state Update and Delete require.
            input.CampGroupState = CampGroupStateDefinition.New;
            await CreateEntity(input, true);
        }

        [AbpAuthorize("Pages.TrainMg.GroupMg.Update")]
        public override async Task Update(CampGroupUpdateDto input)
        {
            var campInfo = await CampRepository.FirstOrDefaultAsync(a => a.Id == input.CampNo);
            if (campInfo == null)
            {
                CheckErrors("未查询编号为【" + input.CampNo + "】到培训营！");
            }
            if (campInfo.CampState != CampStateDefinition.New && campInfo.CampState != CampStateDefinition.Audit)
            {
                CheckErrors("培训营已运行(或结束)，不能再操作！");
            }
          // The camp check above uses input.CampNo, so the edit is refused whenever the camp named
          // in the input is not New or Audit.
          var entity = await Repository.FirstOrDefaultAsync(a => a.Id == input.Id);
            if (entity == null)
            {
                CheckErrors("未查询编号为【" + input.Id + "】到分组！");
                return;
            }

            // Only groups still in the New state may be edited.
            if (entity.CampGroupState != CampGroupStateDefinition.New)
            {
                CheckErrors("新建状态的培训营才能修改！");
            }

            await UpdateEntity(input, null);
        }

        [AbpAuthorize("Pages.TrainMg.GroupMg.Delete")]
        public override async Task Delete(EntityDto<string> input)
        {
            var entity = await Repository.FirstOrDefaultAsync(a =>a.Id== input.Id);
            if (entity == null)
            {
                CheckErrors("未查询编号为【" + input.Id + "】到分组！");
                return;
            }
            // Only groups in the New state may be deleted.
            if (entity.CampGroupState != CampGroupStateDefinition.New)
            {
                CheckErrors("新建状态的培训营才能删除！");
            }
            await base.Delete(input);
        }

        [AbpAuthorize("Pages.TrainMg.GroupMg.Query")]
        [DisableAuditing]
        public override async Task<PagedResultDto<CampGroupDto>> GetAll(IwbPagedRequestDto input)
        {
            // Each group is loaded together with its CampInfo. The count below is taken after
            // filtering but before sorting and paging, so it is the total across all pages.
            var query = Repository.GetAllIncluding(a=>a.CampInfo);
            query = ApplyFilter(query, input);

            var totalCount = await AsyncQueryableExecuter.CountAsync(query);

            query = ApplySorting(query, input);
            // Paging is applied only when a sort is given; with no Sorting the rows are ordered by
            // Id and every filtered row is returned.
            if (!string.IsNullOrEmpty(input.Sorting))
            {
               query = ApplyPaging(query, input);
            }
            else
            {
                query = query.OrderBy(a => a.Id);
            }
            var entityList = await AsyncQueryableExecuter.ToListAsync(query);
            return new PagedResultDto<CampGroupDto>(totalCount,entityList.Select(MapToEntityDto).ToList());
        }
        [AbpAuthorize("Pages.TrainMg.GroupMg.Query")]
        [DisableAuditing]
        public override async Task<CampGroupDto> GetDto(EntityDto<string> input)
        {
            var entity = await GetEntity(input);
            return MapToEntityDto(entity);
        }
        [AbpAuthorize("Pages.TrainMg.GroupMg.Query")]
        [DisableAuditing]
        public override async Task<CampGroupDto> GetDtoById(string id)
        {
            var entity = await GetEntityById(id);
            return MapToEntityDto(entity);
        }
        [AbpAuthorize("Pages.TrainMg.GroupMg.Query")]
        [DisableAuditing]
        public override async Task<CampGroupDto> GetDtoByNo(string no)
        {
            var entity = await GetEntityByNo(no);
            return MapToEntityDto(entity);
        }
        [AbpAuthorize("Pages.TrainMg.GroupMg.Query")]
        [DisableAuditing]
        public override async Task<CampGroupInfo> GetEntity(EntityDto<string> input)
        {
            return await GetEntityById(input.Id);
        }
        [AbpAuthorize("Pages.TrainMg.GroupMg.Query")]
        [DisableAuditing]
        public override async Task<CampGroupInfo> GetEntityById(string id)
        {
            return await Repository.FirstOrDefaultAsync(a => a.Id == id);
        }
        [AbpAuthorize("Pages.TrainMg.GroupMg.Query")]
        [DisableAuditing]
        public override async Task<CampGroupInfo> GetEntityByNo(string no)
        {
            // Stops with ThrowError when no key field name is set, before handing the lookup to
            // the base class.
            if (string.IsNullOrEmpty(KeyFieldName))
            {
                ThrowError("NoKeyFieldName", true);
            }
            return await base.GetEntityByNo(no);
        }

        /// <summary>
        /// Builds the next group key for a camp as the camp number, an underscore and a three-digit
        /// counter that continues from the highest existing key. For example, a last key of C01_012
        /// gives suffix 012, so index 12 becomes 13 and the key is C01_013. A camp with no groups
        /// gets C01_001.
        /// </summary>
        private  async  Task<string > GetGroupNo(string campNo)
        {
            if (campNo.IsEmpty())
            {
                CheckErrors("培训营编号不能为空！");
            }
            var prefix = campNo + "_";
            var index = 0;
            //分组编号不区分是否已删除，即删除过的编号将不再使用
            using (CurrentUnitOfWork.DisableFilter("SoftDelete"))
            {
                // Turning off the SoftDelete filter lets deleted groups count; without it, a
                // deleted last key would be issued again. Keys are ordered as strings, which
                // matches numeric order only while every suffix keeps the same zero-padded width.
                var lastGroup = await Repository.GetAll().Where(a => a.CampNo == campNo).OrderByDescending(a => a.Id)
                .FirstOrDefaultAsync();
               

                if (lastGroup != null)
                {
                    // Substring skips the camp prefix, so it relies on every key of this camp
                    // starting with campNo plus an underscore, as the keys built here do.
                    index = StringHelper.ValI(lastGroup.Id.Substring(prefix.Length));
                }
            }

            index++;
            return prefix + StringHelper.LeftPad(index, 3, "0");
        }


    }
}
