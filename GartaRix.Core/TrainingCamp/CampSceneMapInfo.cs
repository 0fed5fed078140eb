using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using GartaRix.Authorization.Users;

namespace GartaRix.TrainingCamp
{
    /// <summary>
    ///     演练场景关系
    /// </summary>
    [Table("Train_CampSceneMaps")]
    public class CampSceneMapInfo : CreationAuditedEntity<int, User>
    {
        /// <summary>
        ///     场景编号
        /// </summary>
        public string SceneNo { get; set; }

        /// <summary>
        ///     场景名称
        /// </summary>
        public string SceneName { get; set; }

        /// <summary>
        ///     关联附件编号串
        /// </summary>
        public string AttachNos { get; set; }

        /// <summary>
        ///     关联电话语音发布编号
        /// </summary>
        public string PhoneQuestionNo { get; set; }

        /// <summary>
        ///     演练编号
        /// </summary>
        [MaxLength(128)]
        public string CampNo { get; set; }

        /// <summary>
        ///     演练信息
        /// </summary>
        [ForeignKey("CampNo")]
        public CampInfo CampInfo { get; set; }
    }
}
