/*
 * Carry the request bodies for starting and restarting a package run and for a role's action on a
 * scene. A restart sends back a serialized run state instead of the scoring and group settings a
 * fresh start needs. Both carry the client Id for the engine's messages, and RunOperationDto pairs
 * a group with a role and a behavior word.
 */
using System.Collections.Generic;

namespace WeEngine.CommonDto
{
    /// <summary>
    /// 引擎 api/services/Engine/Run/Start 的请求
    /// </summary>
    public class RunStartPackageDto
    {
        public string PackageId { get; set; }

        public bool AssessAuto { get; set; }

        public List<string> AssessRoles { get; set; }

        public bool AutoNextRound { get; set; }

        public decimal RoundScore { get; set; }

        public string Variable { get; set; }

        public List<string> GroupNos { get; set; }

        /// <summary>
        /// 引擎回发消息的客户端 Id
        /// </summary>
        public string TargetClientId { get; set; }
    }

    /// <summary>
    /// 引擎 api/services/Engine/Run/ReStart 的请求
    /// </summary>
    public class ReStartPackageDto
    {
        public string PackageId { get; set; }

        public bool AutoNextRound { get; set; }

        /// <summary>
        /// 保存的运行状态（PackageDataNode 的 JSON）
        /// </summary>
        public string RunningInfo { get; set; }

        public string TargetClientId { get; set; }
    }

    /// <summary>
    /// 角色对场景的处置
    /// </summary>
    public class RunOperationDto
    {
        public string GroupNo { get; set; }

        public string BehaviorRole { get; set; }

        public string BehaviorWord { get; set; }
    }
}
