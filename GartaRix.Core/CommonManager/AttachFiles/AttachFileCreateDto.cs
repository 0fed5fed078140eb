/*
 * Carries one attachment upload: where it belongs (table, column and source key), how it should be
 * named and stored, and its content as a base64 string. AutoMapper maps it onto a SysAttachFile
 * entity when AttachFileManager inserts a new record.
 */
using Abp.AutoMapper;
using AutoMapper.Configuration.Annotations;
using System.ComponentModel.DataAnnotations;
using Abp.Timing;
using GartaRix.BaseInfo;

namespace GartaRix.CommonManager.AttachFiles
{
    [AutoMapTo(typeof(SysAttachFile))]
    public class AttachFileCreateDto
    {
        public AttachFileCreateDto(string tableName, string columnName, string sourceKey)
        {
            TableName = tableName;
            ColumnName = columnName;
            SourceKey = sourceKey;
        }
        /// <summary>
        /// Fills the location keys through the three-argument constructor, then the content and
        /// naming. When allowExt is given, it replaces the system-wide extension list in the upload
        /// check.
        /// </summary>
        public AttachFileCreateDto(string tableName,string columnName, string sourceKey,  string fileInfo, string fileName, string fileExt, string allowExt = null):this(tableName,columnName,sourceKey)
        {
            FileInfo = fileInfo;
            FileName = fileName;
            FileExt = fileExt;
            AllowExt = allowExt;
        }

        /// <summary>
        /// Leaves every property null, for callers that set them one by one.
        /// </summary>
        public AttachFileCreateDto()
        {
            
        }
        /// <summary>
        /// 文件编号 附件编号为附件记录ID
        /// </summary>
        [StringLength(32)]
        public string AttachNo { get; set; }
        /// <summary>
        /// 所属源表
        /// </summary>
        [StringLength(50)]
        public string TableName { get; set; }
        /// <summary>
        /// 列名
        /// </summary>
        [StringLength(50)]
        public string ColumnName { get; set; }

        /// <summary>
        /// 源键
        /// </summary>
        [StringLength(50)]
        public string SourceKey { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        [StringLength(50)]
        public string FileTitle { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        [StringLength(50)]
        public string FileName { get; set; }
        /// <summary>
        /// 文件路径
        /// </summary>
        [StringLength(500)]
        public string FilePath { get; set; }
        /// <summary>
        /// 文件类型
        /// </summary>
        [StringLength(20)]
        public string FileType { get; set; }
        /// <summary>
        /// 文件后缀
        /// </summary>
        [StringLength(10)]
        public string FileExt { get; set; }
        /// <summary>
        /// 文件说明
        /// </summary>
        [StringLength(500)]
        public string Description { get; set; }

        /// <summary>
        /// 文件信息 二进制 base64字符串
        /// </summary>
        public string FileInfo { get; set; }
        /// <summary>
        /// Excluded from the mapping because it only steers the extension check in
        /// AttachFileManager. A null or empty value there means the SYSTEMUPLOADFILEEXT setting
        /// list is used instead.
        /// </summary>
        [Ignore]
        public string AllowExt { get; set; }
    }
}
