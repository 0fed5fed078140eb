/*
 * Creates, edits, deletes and queries training role groups on top of the inherited CRUD base, and
 * keeps a separate table of group-to-role relation rows in step with the role codes each call
 * supplies. Create and Update write those codes into the group's comma-joined Roles field and
 * insert or delete relation rows before the group itself is saved. Every read builds its DTO
 * through Map2Dto, which reloads role codes and names from the relation rows rather than from
 * Roles. The service also offers the groups as dropdown data, either as list items or as an HTML
 * option string, and lists enabled roles for picking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic;
using System.Threading.Tasks;
using System.Data;

using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Domain.Repositories;
using Abp.Runtime.Caching;
using Abp.Authorization;
using Abp.Auditing;

using GartaRix.BasicInfo.TrainingRole.Dto;

using IwbZero.AppServiceBase;
using IwbZero.Auditing;

using GartaRix;
using GartaRix.BasicInfo.TrainingRoleGroup.Dto;
using System.Data.Entity;

namespace GartaRix.BasicInfo.TrainingRoleGroup
{
    /// <summary>
    /// 演练角色组维护
    /// </summary>
    [AbpAuthorize]
    [AuditLog("演练角色组维护")]
    public class TrainingRoleGroupAppService : IwbAsyncCrudAppService<TrainingRoleGroupInfo, TrainingRoleGroupDto, string, IwbPagedRequestDto, TrainingRoleGroupCreateDto, TrainingRoleGroupUpdateDto>,
        ITrainingRoleGroupAppService
    {
        public TrainingRoleGroupAppService(ICacheManager cacheManager, IRepository<TrainingRoleGroupInfo, string> repository
            , IRepository<TrainingRoleInfo, string> roleRepository, IRepository<TrainingGroupRelateRoleInfo> grrRepository)
            : base(repository, "Id")
        {
            RoleRepository = roleRepository;
            GrrRepository = grrRepository;
            CacheManager = cacheManager;
        }

        protected IRepository<TrainingRoleInfo, string> RoleRepository { get; }

        protected IRepository<TrainingGroupRelateRoleInfo> GrrRepository { get; }

        /// <summary>
        /// 主键值是否自增
        /// </summary>
        protected override bool KeyIsAuto { get; set; } = false;
        /// <summary>
        /// 获取下拉列表List形式
        /// </summary>        
        [DisableAuditing]
        public async override Task<List<System.Web.Mvc.SelectListItem>> GetSelectList()
        {
            // Every group is loaded without filtering or explicit ordering.
            List<TrainingRoleGroupInfo> list = await Repository.GetAllListAsync();
            // The first item is a selected placeholder with an empty value, so an empty table
            // still yields one item.
            List<System.Web.Mvc.SelectListItem> selectList = new List<System.Web.Mvc.SelectListItem>() { new System.Web.Mvc.SelectListItem() { Text = "请选择...", Value = "", Selected = true } };
            foreach (TrainingRoleGroupInfo info in list)
            {
                selectList.Add(new System.Web.Mvc.SelectListItem() { Value = info.Id, Text = info.RoleGroupName });
            }
            return selectList;
        }
        /// <summary>
        /// 获取下拉列表String形式
        /// </summary>
        [DisableAuditing]
        public async override Task<string> GetSelectStr()
        {
            List<TrainingRoleGroupInfo> list = await Repository.GetAllListAsync();
            string selectStr = "<option value=\"\" selected>请选择...</option>";
            foreach (TrainingRoleGroupInfo info in list)
            {
                // Id and name are HTML-encoded, so quotes or angle brackets in them stay text
                // inside the option markup.
                selectStr += "<option value=\"" + System.Net.WebUtility.HtmlEncode(info.Id) + "\">" + System.Net.WebUtility.HtmlEncode(info.RoleGroupName) + "</option>";
            }
            return selectStr;
        }

        /// <summary>
        /// 新增
        /// </summary>
        [AbpAuthorize("Pages.BasicMg.GroupRoleMg.Create")]
        public async override Task Create(TrainingRoleGroupCreateDto input)
        {

            // The Id is fetched first because each relation row below stores it as RoleGroupNo.
            input.Id = await AppGuidManager.GetNextRecordIdAsync(DataLibType.TrainRoleGroup);
            // When RoleNos is null or empty, Roles keeps whatever the caller sent and no relation
            // rows are written.
            if (input.RoleNos != null && input.RoleNos.Any())
            {
                // For example, RoleNos ["R1","R2"] gives Roles "R1,R2".
                input.Roles = string.Join(",", input.RoleNos.ToArray());
                foreach (string no in input.RoleNos)
                {
                    var grr = new TrainingGroupRelateRoleInfo() { RoleGroupNo = input.Id, TrainRoleNo = no };
                    await GrrRepository.InsertAsync(grr);
                }
            }
            // The group entity is saved only after its relation rows have been queued.
            await CreateEntity(input, true);
        }
        /// <summary>
        /// 编辑
        /// </summary>
        [AbpAuthorize("Pages.BasicMg.GroupRoleMg.Update")]
        public async override Task Update(TrainingRoleGroupUpdateDto input)
        {
            var entity = await Repository.FirstOrDefaultAsync(a => a.Id == input.Id);
            if (entity == null)
            {
                // The return makes sure nothing is changed for a missing group if CheckErrors does
                // not end the call itself.
                CheckErrors("未查询到编号未【" + input.Id + "】的角色组预案");
                return;
            }
            //取出原有信息
            List<string> oldNos = await GrrRepository.GetAll().Where(a => a.RoleGroupNo == input.Id).Select(a => a.TrainRoleNo).ToListAsync();
            // With null or empty RoleNos, both Roles and the existing relation rows are left as
            // they were, so this path cannot clear a group's roles.
            if (input.RoleNos != null && input.RoleNos.Any())
            {
                input.Roles = string.Join(",", input.RoleNos.ToArray());
                foreach (string no in input.RoleNos)
                {
                    // Codes that already have a row are struck from oldNos and neither inserted
                    // nor deleted. For old [A,B] and new [B,C], B is kept, C is inserted, and A
                    // remains in oldNos.
                    if (oldNos.Contains(no))
                    {
                        oldNos.Remove(no);
                    }
                    else
                    {
                        var trainGroupInfo = new TrainingGroupRelateRoleInfo() { RoleGroupNo = input.Id, TrainRoleNo = no };
                        await GrrRepository.InsertAsync(trainGroupInfo);
                    }

                }
                //最后,这些Nos是需要删除的
                if (oldNos.Any())
                {
                    foreach (var oldNo in oldNos)
                    {
                        // Each code still left in oldNos, such as A above, was dropped by the
                        // caller, and its row is deleted by group and code.
                        await GrrRepository.DeleteAsync(a => a.RoleGroupNo == input.Id && a.TrainRoleNo == oldNo);
                    }
                }
            }

            // The loaded entity receives the input's fields, including the rebuilt Roles string.
            await UpdateEntity(input, entity);
        }
        /// <summary>
        /// 删除
        /// </summary>        
        [AbpAuthorize("Pages.BasicMg.GroupRoleMg.Delete")]
        public async override Task Delete(EntityDto<string> input)
        {
            // Only the base delete runs; this override adds the delete permission check.
            await base.Delete(input);
        }

        #region Gets
        /// <summary>
        /// 查询
        /// </summary>
        [DisableAuditing]
        [AbpAuthorize("Pages.BasicMg.GroupRoleMg.Query")]
        public async override Task<PagedResultDto<TrainingRoleGroupDto>> GetAll(IwbPagedRequestDto input)
        {
            var query = CreateFilteredQuery(input);

            query = ApplyFilter(query, input);

            // Counting after filtering but before sorting and paging makes the total cover every
            // matching row, not just the current page.
            var totalCount = await AsyncQueryableExecuter.CountAsync(query);

            query = ApplySorting(query, input);
            query = ApplyPaging(query, input);
            var entities = await AsyncQueryableExecuter.ToListAsync(query);

            return new PagedResultDto<TrainingRoleGroupDto>(
                totalCount,
                entities.Select(Map2Dto).ToList()
            );
        }

        /// <summary>
        /// 转换
        /// </summary>
        private TrainingRoleGroupDto Map2Dto(TrainingRoleGroupInfo entity)
        {
            // The base mapping comes first; the role fields are then filled from relation rows.
            var dto = MapToEntityDto(entity);
            // The query loads the role navigation so role names can be read. It is defined once
            // but runs twice below, so a page of N groups issues 2N extra queries.
            var query = GrrRepository.GetAllIncluding(a => a.TrainingRoleInfo).Where(a => a.RoleGroupNo == entity.Id);
            dto.RoleNos = query.Select(a => a.TrainRoleNo).ToList();
            // Role names are comma-joined; roles named X and Y give "X,Y".
            dto.RoleNames = string.Join(",", query.Select(a => a.TrainingRoleInfo.RoleName).ToArray());
            return dto;
        }

        /// <summary>
        /// 获得一个Dto
        /// </summary>
        [DisableAuditing]
        [AbpAuthorize("Pages.BasicMg.GroupRoleMg.Query")]
        public async override Task<TrainingRoleGroupDto> GetDto(EntityDto<string> input)
        {
            var entity = await GetEntity(input);
            // A missing group yields null rather than an error.
            return entity == null ? null : Map2Dto(entity);
        }
        /// <summary>
        /// 获取某个实体传输对象(只接受主键作为参数)
        /// </summary>
        [DisableAuditing]
        [AbpAuthorize("Pages.BasicMg.GroupRoleMg.Query")]
        public async override Task<TrainingRoleGroupDto> GetDtoById(string id)
        {
            var entity = await GetEntityById(id);
            return entity == null ? null : Map2Dto(entity);
        }
        /// <summary>
        /// 通过系统编码获取实体
        /// </summary>
        [DisableAuditing]
        [AbpAuthorize("Pages.BasicMg.GroupRoleMg.Query")]
        public async override Task<TrainingRoleGroupDto> GetDtoByNo(string no)
        {
            var entity = await GetEntityByNo(no);
            return entity == null ? null : Map2Dto(entity);
        }
        /// <summary>
        /// 获取某个实体
        /// </summary>
        [DisableAuditing]
        [AbpAuthorize("Pages.BasicMg.GroupRoleMg.Query")]
        public async override Task<TrainingRoleGroupInfo> GetEntity(EntityDto<string> input)
        {
            // This delegates to GetEntityById so both share one lookup.
            return await GetEntityById(input.Id);
        }
        /// <summary>
        /// 根据主键获得实体
        /// </summary>
        [DisableAuditing]
        [AbpAuthorize("Pages.BasicMg.GroupRoleMg.Query")]
        public async override Task<TrainingRoleGroupInfo> GetEntityById(string id)
        {
            // FirstOrDefaultAsync returns null when no group has this Id.
            return await Repository.FirstOrDefaultAsync(a => a.Id == id);
        }
        /// <summary>
        /// 通过系统编码获实体
        /// </summary>
        [DisableAuditing]
        [AbpAuthorize("Pages.BasicMg.GroupRoleMg.Query")]
        public async override Task<TrainingRoleGroupInfo> GetEntityByNo(string no)
        {
            // The lookup by system code depends on KeyFieldName, so an empty one raises the
            // "NoKeyFieldName" error before the base call.
            if (string.IsNullOrEmpty(KeyFieldName)) ThrowError("NoKeyFieldName", true);
            return await base.GetEntityByNo(no);
        }

        /// <summary>
        /// 获得全部可用演练角色
        /// </summary>
        [DisableAuditing]
        [AbpAuthorize("Pages.BasicMg.GroupRoleMg.Query")]
        public async Task<List<TrainingRoleDto>> GetAllRoles()
        {
            // Only enabled roles are listed, oldest first, and each is reduced to Id, name and
            // description.
            List<TrainingRoleInfo> infos = await RoleRepository.GetAll().Where(a => a.IsEnabled == true).OrderBy(a => a.CreationTime).ToListAsync();
            return infos.Select(a => new TrainingRoleDto()
            {
                Id = a.Id,
                RoleName = a.RoleName,
                Description = a.Description
            }).ToList();
        }
        #endregion
    }
}
