/*
 * Generic base for application services that create, update, delete, page, look up and list one
 * entity type as dropdown options. The public methods delegate to protected CreateEntity,
 * UpdateEntity and DeleteEntity, which subclasses can call directly when they need the returned
 * entity or an immediate save. GetEntityByNo builds a LINQ equality expression on the property
 * named at construction. GetAll applies the request's keyword filter before counting and paging.
 * Errors reach the caller as UserFriendlyException, and the inherited ABP Async methods are kept
 * off the remote API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Threading.Tasks;
using System.Web.Mvc;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Runtime.Caching;
using Abp.UI;
using GartaRix.CommonManager.AppGuids;

namespace IwbZero.AppServiceBase
{
    /// <summary>
    /// 增删改查服务基类。Create/Update/Delete/GetAll/GetDto*/GetEntity*/GetSelect* 是本类自己的方法，
    /// ABP 的 *Async 方法不再作为远程接口公开（否则与同名动作冲突，且会绕过子类的校验）。
    /// </summary>
    public abstract class IwbAsyncCrudAppService<TEntity, TEntityDto, TPrimaryKey, TGetAllInput, TCreateInput, TUpdateInput>
        : AsyncCrudAppService<TEntity, TEntityDto, TPrimaryKey, TGetAllInput, TCreateInput, TUpdateInput>,
          IIwbZeroAsyncCrudAppService<TEntityDto, TPrimaryKey, TGetAllInput, TCreateInput, TUpdateInput>
        where TEntity : class, IEntity<TPrimaryKey>
        where TEntityDto : IEntityDto<TPrimaryKey>
        where TGetAllInput : IwbPagedRequestDto
        where TUpdateInput : IEntityDto<TPrimaryKey>
    {
        /// <param name="repository">实体仓储</param>
        /// <param name="keyFieldName">系统编码属性名，GetEntityByNo 按它查询；为空时不能按编码查询</param>
        protected IwbAsyncCrudAppService(IRepository<TEntity, TPrimaryKey> repository, string keyFieldName)
            : base(repository)
        {
            // Stored as given; GetEntityByNo checks it for null or empty only when called, so a
            // subclass without a code field can pass null.
            KeyFieldName = keyFieldName;
            // ThrowError resolves its names with L, which reads from this source.
            LocalizationSourceName = "IwbZero";
            // Starts with a non-null default, so code that uses it has an object to call even when
            // nothing is injected.
            AppGuidManager = NullAppGuidManager.Instance;
        }

        /// <summary>
        /// 主键值是否自增（自增时新增会丢弃输入的主键，由数据库生成）
        /// </summary>
        protected abstract bool KeyIsAuto { get; set; }

        protected string KeyFieldName { get; }

        public ICacheManager CacheManager { get; set; }

        public IAppGuidManager AppGuidManager { get; set; }

        #region 接口方法

        public virtual async Task Create(TCreateInput input)
        {
            await CreateEntity(input);
        }

        public virtual async Task Update(TUpdateInput input)
        {
            await UpdateEntity(input);
        }

        public virtual async Task Delete(EntityDto<TPrimaryKey> input)
        {
            await DeleteEntity(input);
        }

        public virtual async Task<PagedResultDto<TEntityDto>> GetAll(TGetAllInput input)
        {
            // The count is taken after CreateFilteredQuery and the keyword filter but before
            // sorting and paging, so TotalCount is all matching rows: 53 matches with SkipCount 50
            // and MaxResultCount 10 give TotalCount 53 and 3 items.
            var query = ApplyFilter(CreateFilteredQuery(input), input);
            var count = await AsyncQueryableExecuter.CountAsync(query);
            query = ApplyPaging(ApplySorting(query, input), input);
            var entities = await AsyncQueryableExecuter.ToListAsync(query);
            return new PagedResultDto<TEntityDto>(count, entities.Select(MapToEntityDto).ToList());
        }

        public virtual async Task<TEntityDto> GetDto(EntityDto<TPrimaryKey> input)
        {
            return MapToDtoOrDefault(await GetEntity(input));
        }

        public virtual async Task<TEntityDto> GetDtoById(TPrimaryKey id)
        {
            return MapToDtoOrDefault(await GetEntityById(id));
        }

        public virtual async Task<TEntityDto> GetDtoByNo(string no)
        {
            return MapToDtoOrDefault(await GetEntityByNo(no));
        }

        public virtual Task<TEntity> GetEntity(EntityDto<TPrimaryKey> input)
        {
            return GetEntityById(input.Id);
        }

        public virtual Task<TEntity> GetEntityById(TPrimaryKey id)
        {
            // Returns null for a missing id rather than throwing, and the GetDto methods pass that
            // on as a null DTO.
            return Repository.FirstOrDefaultAsync(id);
        }

        /// <summary>
        /// 按 KeyFieldName 指定的属性查询实体，未找到时返回 null
        /// </summary>
        public virtual async Task<TEntity> GetEntityByNo(string no)
        {
            // ThrowError always throws a localized UserFriendlyException, so the expression code
            // below only runs with a field name.
            if (string.IsNullOrEmpty(KeyFieldName))
            {
                ThrowError("NoKeyFieldName");
            }
            var param = Expression.Parameter(typeof(TEntity), "a");
            var member = Expression.Property(param, KeyFieldName);
            object value;
            try
            {
                // The code string is converted to the property's type, using the underlying type
                // for nullables: for an int? field, "42" becomes int 42, while text that does not
                // parse, such as "4x", raises FormatException and yields null, the same result as
                // no match.
                value = member.Type == typeof(string) ? no : Convert.ChangeType(no, Nullable.GetUnderlyingType(member.Type) ?? member.Type);
            }
            catch (FormatException)
            {
                return null;
            }
            // Typing the constant as member.Type gives both sides of Equal the same type, so the
            // boxed int 42 compares against an int? property. The lambda is a => a.Field == value,
            // and the repository query can translate it.
            var predicate = Expression.Lambda<Func<TEntity, bool>>(Expression.Equal(member, Expression.Constant(value, member.Type)), param);
            return await AsyncQueryableExecuter.FirstOrDefaultAsync(Repository.GetAll().Where(predicate));
        }

        /// <summary>
        /// 下拉列表：首项为“请选择...”，其后每个实体一项（值为主键，文本见 GetSelectText）
        /// </summary>
        public virtual async Task<List<SelectListItem>> GetSelectList()
        {
            // The placeholder has an empty value and is selected, so a form that posts it sends an
            // empty string rather than an id.
            var list = new List<SelectListItem> { new SelectListItem { Text = "请选择...", Value = "", Selected = true } };
            foreach (var entity in await Repository.GetAllListAsync())
            {
                list.Add(new SelectListItem { Value = entity.Id.ToString(), Text = GetSelectText(entity) });
            }
            return list;
        }

        /// <summary>
        /// 与 GetSelectList 相同的选项，拼成 option 标签
        /// </summary>
        public virtual async Task<string> GetSelectStr()
        {
            var str = "<option value=\"\" selected>请选择...</option>";
            // Skip(1) drops GetSelectList's placeholder because the string above already starts
            // with its own.
            foreach (var item in (await GetSelectList()).Skip(1))
            {
                // Values and texts are HTML-encoded, so a name such as A<B arrives as A&lt;B
                // inside the option.
                str += "<option value=\"" + WebUtility.HtmlEncode(item.Value) + "\">" + WebUtility.HtmlEncode(item.Text) + "</option>";
            }
            return str;
        }

        #endregion

        #region 供子类使用

        /// <summary>
        /// 把输入映射为实体并新增；saveNow 为 true 时立即保存到数据库
        /// </summary>
        protected virtual async Task<TEntity> CreateEntity(TCreateInput input, bool saveNow = false)
        {
            var entity = MapToEntity(input);
            if (KeyIsAuto)
            {
                entity.Id = default(TPrimaryKey);
            }
            await Repository.InsertAsync(entity);
            // Without saveNow, the insert is saved when the ambient unit of work completes, so a
            // database-generated Id is not yet on the returned entity. Pass true when the caller
            // needs it.
            await SaveNow(saveNow);
            return entity;
        }

        /// <summary>
        /// 把输入映射到实体并更新；entity 为 null 时按 input.Id 查询，查不到时报错
        /// </summary>
        protected virtual async Task<TEntity> UpdateEntity(TUpdateInput input, TEntity entity = null)
        {
            // A caller that has already loaded the entity passes it in to skip the second lookup.
            entity = entity ?? await Repository.FirstOrDefaultAsync(input.Id);
            if (entity == null)
            {
                // CheckErrors throws, so mapping never runs on a null entity; unlike ThrowError,
                // the message is not localized.
                CheckErrors("未查询到编号为【" + input.Id + "】的记录！");
            }
            MapToEntity(input, entity);
            // No SaveNow here: the change is written when the unit of work completes.
            await Repository.UpdateAsync(entity);
            return entity;
        }

        /// <summary>
        /// 按主键删除；saveNow 为 true 时立即保存到数据库
        /// </summary>
        protected virtual async Task DeleteEntity(EntityDto<TPrimaryKey> input, bool saveNow = false)
        {
            await Repository.DeleteAsync(input.Id);
            await SaveNow(saveNow);
        }

        /// <summary>
        /// 按查询条件的关键字过滤，可用于实体查询，也可用于内存中的列表
        /// </summary>
        protected IQueryable<T> ApplyFilter<T>(IQueryable<T> query, IwbPagedRequestDto input)
        {
            // A null request leaves the query unchanged. For an in-memory list, call AsQueryable
            // first so the same expression runs as LINQ to Objects.
            return input == null ? query : input.ApplyTo(query);
        }

        protected void CheckErrors(string message)
        {
            throw new UserFriendlyException(message);
        }

        /// <summary>
        /// 抛出错误；localize 为 true 时 name 是本地化键（源 IwbZero）
        /// </summary>
        protected void ThrowError(string name, bool localize = true)
        {
            throw new UserFriendlyException(localize ? L(name) : name);
        }

        #endregion

        #region ABP 自带方法不作远程接口

        /// <summary>
        /// Overridden only to carry RemoteService(false). The behavior is the base implementation,
        /// which server code can still call.
        /// </summary>
        [RemoteService(false)]
        public override Task<TEntityDto> GetAsync(EntityDto<TPrimaryKey> input)
        {
            return base.GetAsync(input);
        }

        [RemoteService(false)]
        public override Task<PagedResultDto<TEntityDto>> GetAllAsync(TGetAllInput input)
        {
            return base.GetAllAsync(input);
        }

        [RemoteService(false)]
        public override Task<TEntityDto> CreateAsync(TCreateInput input)
        {
            return base.CreateAsync(input);
        }

        [RemoteService(false)]
        public override Task<TEntityDto> UpdateAsync(TUpdateInput input)
        {
            return base.UpdateAsync(input);
        }

        [RemoteService(false)]
        public override Task DeleteAsync(EntityDto<TPrimaryKey> input)
        {
            return base.DeleteAsync(input);
        }

        #endregion

        /// <summary>
        /// 下拉项显示文本：实体的 Name 属性，没有时为主键
        /// </summary>
        protected virtual string GetSelectText(TEntity entity)
        {
            // Reflection looks up Name on every call. A null Name value also falls back to the id:
            // an entity with Id 5 and Name null shows "5".
            return (typeof(TEntity).GetProperty("Name")?.GetValue(entity) ?? entity.Id)?.ToString();
        }

        /// <summary>
        /// Returns default (null for a class DTO) when no entity was found, so the GetDto methods
        /// return null instead of mapping null.
        /// </summary>
        private TEntityDto MapToDtoOrDefault(TEntity entity)
        {
            return entity == null ? default(TEntityDto) : MapToEntityDto(entity);
        }

        private async Task SaveNow(bool saveNow)
        {
            // Skipped when there is no current unit of work, so saveNow then has no effect.
            if (saveNow && CurrentUnitOfWork != null)
            {
                await CurrentUnitOfWork.SaveChangesAsync();
            }
        }
    }
}
