/*
 * Uploads an attachment, either from a create DTO or from separate file info, path, name and
 * extension strings.
 */
using System.Threading.Tasks;
using Abp.Domain.Services;

namespace GartaRix.CommonManager.AttachFiles
{
    public interface IAttachFileManager 
    {
        Task FileUpload(AttachFileCreateDto input);

        Task FileUpload(string fileInfo, string filePath, string fileName, string fileExt);
    }
}
