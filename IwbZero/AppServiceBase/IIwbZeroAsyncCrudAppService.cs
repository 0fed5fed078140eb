/*
 * Declares the remote contract of the CRUD base service: create, update and delete take input
 * DTOs, GetAll returns one page with a total count, the GetDto methods fetch one DTO by id or by a
 * code string, and the select methods return dropdown options as list items or HTML.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Application.Services.Dto;

namespace IwbZero.AppServiceBase
{
    public interface IIwbZeroAsyncCrudAppService<TEntityDto, TPrimaryKey, TGetAllInput, TCreateInput, TUpdateInput>
        : IApplicationService
        where TEntityDto : IEntityDto<TPrimaryKey>
        where TUpdateInput : IEntityDto<TPrimaryKey>
    {
        Task Create(TCreateInput input);

        Task Update(TUpdateInput input);

        Task Delete(EntityDto<TPrimaryKey> input);

        Task<PagedResultDto<TEntityDto>> GetAll(TGetAllInput input);

        Task<TEntityDto> GetDto(EntityDto<TPrimaryKey> input);

        Task<TEntityDto> GetDtoById(TPrimaryKey id);

        Task<TEntityDto> GetDtoByNo(string no);

        Task<List<System.Web.Mvc.SelectListItem>> GetSelectList();

        Task<string> GetSelectStr();
    }
}
