/*
 * Request shape for moving an item down, naming the next item by NextId.
 */
using System.ComponentModel.DataAnnotations;
using Abp.Domain.Entities;

namespace GartaRix.BaseSystem.Functions.Dto
{
    public class MoveDownFunctionDto : Entity<int>
    {
        [Required]
        public int NextId { get; set; }
    }
}
