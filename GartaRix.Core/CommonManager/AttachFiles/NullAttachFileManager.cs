/*
 * An attachment manager that accepts both upload calls and finishes at once without checking,
 * writing or recording anything.
 */
using System.Threading.Tasks;

namespace GartaRix.CommonManager.AttachFiles
{
    /// <summary>
    /// 空附件管理器
    /// </summary>
    public sealed class NullAttachFileManager:IAttachFileManager
    {
        public static NullAttachFileManager Instance { get; } = new NullAttachFileManager();
        public Task FileUpload(AttachFileCreateDto input)
        {
            return Task.CompletedTask;
        }

        public Task FileUpload(string fileInfo, string filePath, string fileName, string fileExt)

        {
            return Task.CompletedTask;
        }
    }
}
