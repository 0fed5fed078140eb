/*
 * Stores uploaded files under the application base directory and records them in SysAttachFile. An
 * upload first passes an extension check; then Base64ToFile decodes and writes the content.
 * Base64ToFile reports failure through an "error@" prefixed string instead of throwing, and the
 * caller turns that into a user-facing exception. The record-keeping overload then inserts or
 * updates the one record for the table, column and source key, while the other overload only
 * writes the file.
 */
using System;
using System.Threading.Tasks;
using Abp.Auditing;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Localization;
using Abp.Localization.Sources;
using Abp.ObjectMapping;
using Abp.UI;
using IwbZero.ToolCommon.LogHelpers;
using IwbZero.ToolCommon.StringModel;
using GartaRix.BaseInfo;
using GartaRix.CommonManager.AppGuids;

namespace GartaRix.CommonManager.AttachFiles
{
    /// <summary>
    /// 附件管理器
    /// </summary>
    public class AttachFileManager : IAttachFileManager,ISingletonDependency
    {
        public AttachFileManager(ISettingManager settingManager,
            IRepository<SysAttachFile> repository,
            IAppGuidManager appGuidManager)
        {
            SettingManager = settingManager;
            Repository = repository;
            AppGuidManager = appGuidManager;
            ObjectMapper = SingletonDependency<Abp.AutoMapper.AutoMapperObjectMapper>.Instance;
        }

        #region 属性
        private IAppGuidManager AppGuidManager { get; }
        private ISettingManager SettingManager { get; }

        private IRepository<SysAttachFile> Repository { get; }
        private IObjectMapper ObjectMapper { get; }
        #endregion

        #region
        
        /// <summary>
        /// 上传附件
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task FileUpload(AttachFileCreateDto input)
        {
            if (await IsValidFileType(input))
            {
                // The drawn id is used only when a new record is inserted, since the update branch
                // below leaves the existing AttachNo as it is.
                if (string.IsNullOrEmpty(input.AttachNo))
                {
                    input.AttachNo = AppGuidManager.GetNextRecordId(DataLibType.Attach);
                }
                //文件存放是否存在指定路径
                string filePath = string.IsNullOrEmpty(input.FilePath)
                    ? this.SettingManager.GetSettingValue("SYSTEMDOWNLOADPATH") + "/" + input.TableName + "/" + input.ColumnName
                    :input.FilePath;
                // The stored name gets a millisecond timestamp: "photo" with ext "jpg" becomes
                // "photo-" plus a 15-digit yyMMddHHmmssfff stamp plus ".jpg". This keeps repeated
                // uploads of one name apart unless they land in the same millisecond.
                string lcRetVal = this.Base64ToFile(input.FileInfo, string.Format("{0}-{1:yyMMddHHmmssfff}", input.FileName, DateTime.Now), input.FileExt, filePath);
                if (lcRetVal.StartsWith("error@"))
                {
                    // Splitting "error@FileUploadException" on '@' with empty entries removed
                    // leaves the message key at index 1.
                    throw new UserFriendlyException(lcRetVal.Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries)[1]);
                }
                input.FilePath = lcRetVal;
                // One record is kept per table, column and source key. A new upload for the same
                // triple points the existing record at the new file and leaves the earlier file on
                // disk.
                var file = await Repository.FirstOrDefaultAsync(a => a.TableName == input.TableName && a.ColumnName == input.ColumnName && a.SourceKey == input.SourceKey);
                if (file == null)
                {
                    file = ObjectMapper.Map<SysAttachFile>(input);
                    await this.Repository.InsertAsync(file);
                }
                else
                {
                    file.FileExt = input.FileExt;
                    file.FileName = input.FileName;
                    file.FileTitle = input.FileTitle;
                    file.FilePath = lcRetVal;
                    file.FileType = input.FileType;
                    await this.Repository.UpdateAsync(file);
                }

            }
            else
            {
                // The message lists the extensions the check used: the caller's AllowExt if set,
                // otherwise the setting.
                string strExt = string.IsNullOrEmpty(input.AllowExt)
                    ? await SettingManager.GetSettingValueAsync("SYSTEMUPLOADFILEEXT")
                    : input.AllowExt;
                throw new UserFriendlyException(L("FileUploadFileTypeInvalidFormatter", input.FileName + "." + input.FileExt, strExt));
            }
        }
        /// <summary>
        /// 文件上传
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="filePath"></param>
        /// <param name="fileName"> </param>
        /// <param name="fileExt"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task FileUpload(string fileInfo, string filePath, string fileName, string fileExt)
        {
            // Writes only the file, with no record, and checks against the SYSTEMUPLOADFILEEXT
            // list alone. A null fileName produces a file named just "." plus the extension.
            if (await IsValidFileType(fileExt, null, false, true))
            {
                string lcRetVal = this.Base64ToFile(fileInfo, fileName ?? "", fileExt, filePath);
                if (lcRetVal.StartsWith("error@"))
                {
                    throw new UserFriendlyException(lcRetVal.Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries)[1]);
                }
            }
            else
            {
                var strExt = await SettingManager.GetSettingValueAsync("SYSTEMUPLOADFILEEXT");
                throw new UserFriendlyException(L("FileUploadFileTypeInvalidFormatter", fileName + "." + fileExt, strExt));
            }
        }
        #endregion

        /// <summary>
        /// A caller-supplied AllowExt replaces the setting list entirely; only an empty AllowExt
        /// falls back to the setting.
        /// </summary>
        private async Task<bool> IsValidFileType(AttachFileCreateDto input)
        {
            return await IsValidFileType(input.FileExt, input.AllowExt, false,
                string.IsNullOrEmpty(input.AllowExt));
        }
        /// <summary>
        /// 是否为可用文件后缀
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="allowExts"></param>
        /// <param name="isName"></param>
        /// <param name="checkAll"></param>
        /// <returns></returns>
        private async Task<bool> IsValidFileType(string fileName, string allowExts = null, bool isName = false, bool checkAll = false)
        {
            //取得文件后缀
            string ext = isName ? GetFileExt(fileName) : fileName;
            // With checkAll set, the lists are joined with a comma. AllowExt null and setting
            // "jpg,png" give ",jpg,png", and the split below drops the empty first entry.
            allowExts = checkAll ? allowExts + "," + await SettingManager.GetSettingValueAsync("SYSTEMUPLOADFILEEXT") : allowExts;
            if (string.IsNullOrEmpty(allowExts))
            {
                return true;
            }
            // Matching is case-insensitive but otherwise exact, so "JPG" matches "jpg" while
            // ".jpg" does not.
            foreach (string fileExt in allowExts.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (ext.ToLower() == fileExt.ToLower())
                {
                    return true;
                }
            }
            LogHelper.LogError(this, "上传的文件非法:" + fileName);
            return false;
        }
        /// <summary>
        /// 获取文件后缀
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string GetFileExt(string fileName)
        {
            // Takes the text after the last dot, lower-cased. "report.PDF" has its dot at index 6,
            // giving Substring(7, 10 - 6 - 1 = 3) = "pdf". A name without a dot is returned whole,
            // since LastIndexOf gives -1.
            return fileName.Substring(fileName.LastIndexOf(".", StringComparison.Ordinal) + 1, fileName.Length - fileName.LastIndexOf(".", StringComparison.Ordinal) - 1).ToLower();
        }
        //无类型base64字符串转换可识别文件
        /// <summary>
        /// Base64字符串转换为指定格式文件
        /// </summary>
        /// <param name="base64Str">base64字符串</param>
        /// <param name="fileName">文件名 无后缀</param>
        /// <param name="fileExt">文件后缀</param>
        /// <param name="filePath">存储路径</param>
        /// <returns>文件路径</returns>
        private string Base64ToFile(string base64Str, string fileName, string fileExt, string filePath)
        {
            string lcRetVal = "error@";
            try
            {
                fileName = fileName + "." + fileExt;
                filePath = StringHelper.Sw(filePath, "/");
                filePath = StringHelper.Ew(filePath, "/");
           
                // The upload path is relative to the application base directory. The value
                // returned on success is that relative path plus the file name, not the full disk
                // path.
                string saveDir = AppDomain.CurrentDomain.BaseDirectory + filePath;
                string baseDir = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
                if (!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    baseDir += System.IO.Path.DirectorySeparatorChar;
                }
                // Both the folder and the final file path are resolved with GetFullPath and must
                // lie under the base directory, so a path whose ".." segments climb out of it is
                // refused. The exception is caught below like any other failure.
                if (!IsInDirectory(System.IO.Path.GetFullPath(saveDir), baseDir) ||
                    !IsInDirectory(System.IO.Path.GetFullPath(saveDir + fileName), baseDir))
                {
                    throw new UnauthorizedAccessException("上传路径无效:" + filePath + fileName);
                }
                if (!System.IO.Directory.Exists(saveDir))
                {
                    System.IO.Directory.CreateDirectory(saveDir);
                }
                byte[] data = Convert.FromBase64String(base64Str);
                using (System.IO.FileStream fs = new System.IO.FileStream(saveDir + fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    fs.Write(data, 0, data.Length);
                    fs.Close();
                }
                lcRetVal = filePath + fileName;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(this, ex);
                // Every failure, a refused path or invalid base64 included, returns
                // "error@FileUploadException". Callers see one message key, and the details go
                // only to the log.
                lcRetVal += "FileUploadException";
            }
            return lcRetVal;
        }
        /// <summary>
        /// 路径是否位于指定目录内
        /// </summary>
        /// <param name="fullPath">完整路径</param>
        /// <param name="baseDir">以分隔符结尾的目录</param>
        /// <returns></returns>
        private static bool IsInDirectory(string fullPath, string baseDir)
        {
            // Both sides end with a separator before the comparison. So base "C:\app\" accepts
            // "C:\app" itself but rejects the sibling "C:\app2\x", and case is ignored.
            string path = fullPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())
                ? fullPath
                : fullPath + System.IO.Path.DirectorySeparatorChar;
            return path.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 本地化
        /// </summary>
        /// <param name="name"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private string L(string name, params object[] args)
        {
            // Message texts come from the "IwbZero" localization source, with args filling the
            // format placeholders.
            return LocalizationSourceExtensions.GetString(LocalizationHelper.GetSource("IwbZero"), name, args);
        }
    }
}
