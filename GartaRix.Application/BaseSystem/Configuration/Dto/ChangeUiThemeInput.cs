/*
 * Theme name input: required, at most 32 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace GartaRix.BaseSystem.Configuration.Dto
{
    public class ChangeUiThemeInput
    {
        [Required]
        [MaxLength(32)]
        public string Theme { get; set; }
    }
}
