/*
 * Holds the lookup key for a state (table, column, code) and the code-to-display pair that state
 * lists return.
 */
namespace GartaRix.CommonManager.States
{
    /// <summary>
    /// 状态查询条件：表名、列名、状态编码
    /// </summary>
    public class QueryStateDisplayValue
    {
        public string TableName { get; set; }

        public string ColumnName { get; set; }

        public string CodeValue { get; set; }
    }

    /// <summary>
    /// 状态编码和状态值
    /// </summary>
    public class StateDisplayDto
    {
        public string CodeValue { get; set; }

        public string DisplayValue { get; set; }
    }
}
