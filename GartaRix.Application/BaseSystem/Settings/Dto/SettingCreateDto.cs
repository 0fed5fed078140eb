/*
 * Declares an empty DTO for creating a setting, with no properties.
 */
namespace GartaRix.BaseSystem.Settings.Dto
{
    public class SettingCreateDto
    {
    }
}
