/*
 * Integer codes for the two gender values.
 */
namespace GartaRix.Configuration
{
    public class GenderTypeDefinition
    {
        public const int Man = 1;
        public const int Women = 2;
    }
}
