/*
 * Request shape for moving an item up, naming the previous item by PrevId.
 */
using System.ComponentModel.DataAnnotations;
using Abp.Domain.Entities;

namespace GartaRix.BaseSystem.Functions.Dto
{
    public class MoveUpFunctionDto : Entity<int>
    {
        [Required]
        public int PrevId { get; set; }
    }
}
