/*
 * Generic temporary key and value row in Bs_TempInfos, addressed by TableName, ColumnName and Key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Authorization.Users;
using Abp.Domain.Entities.Auditing;
using GartaRix.Authorization.Users;

namespace GartaRix.BasicInfo
{
    /// <summary>
    /// 临时数据
    /// </summary>
    [Table("Bs_TempInfos")]
    public class TempInfo
        : CreationAuditedEntity<int,User>
    {
        [MaxLength(50)]
        public string TableName { get; set; }

        [MaxLength(50)]
        public string ColumnName { get; set; }

        /// <summary>
        /// 关键字
        /// </summary>
        [MaxLength(50)]
        public string Key { get; set; }
        /// <summary>
        /// The value columns widen in steps: 100, then 200, then 500, then no practical limit, so
        /// longer data goes into a later column.
        /// </summary>
        [MaxLength(100)]
        public string Value1 { get; set; }
        [MaxLength(200)]
        public string Value2 { get; set; }
        [MaxLength(500)]
        public string Value3 { get; set; }
      
        [MaxLength(500)]
        public string Value5 { get; set; }
    
        [MaxLength(500)]
        public string Value6 { get; set; }
        
        [MaxLength(500)]
        public string Value7 { get; set; }
        /// <summary>
        /// int.MaxValue removes any practical length limit on this column.
        /// </summary>
        [MaxLength(int.MaxValue)]
        public string Value8 { get; set; }

        
    }
}
