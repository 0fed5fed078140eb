using System.Collections.Generic;
using WeEngine.CommonDto.WeInfo;

namespace GartaRix.TrainingCamp.Dto.Package
{
    /// <summary>
    /// Package-level assessment settings; AssessRoleNos and AssessRoleNames are parallel
    /// comma-separated lists checked against AllRoles.
    /// </summary>
    public class PackageSettingDto
    {
        /// <summary>
        /// 测评岗位编码，多个用逗号隔开
        /// </summary>
        public string AssessRoleNos { get; set; }
        /// <summary>
        /// 测评岗位名称，多个用逗号分开
        /// </summary>
        public string AssessRoleNames { get; set; }
        /// <summary>
        /// 所有岗位信息
        /// </summary>
        public  List<WeRoleDto> AllRoles { get; set; }
        /// <summary>
        /// 是否自动读取考评结果
        /// </summary>
        public bool AssessAuto { get; set; }
        /// <summary>
        ///每测评岗位基础分
        /// </summary>
        public decimal RoundScore { get; set; }

        /// <summary>
        /// Has no length limit here, while the camp inputs cap Variable at 1000.
        /// </summary>
        public  string Variable { get; set; }

    }
}
