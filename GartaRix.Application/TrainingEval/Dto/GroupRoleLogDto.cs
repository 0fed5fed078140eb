/*
 * Carries one log entry for a group role: the group's number and name, the role, its text in Word,
 * an int state and four free extension strings.
 */
namespace GartaRix.TrainingEval.Dto
{
    /// <summary>
    /// 小组角色的处置/沟通日志
    /// </summary>
    public class GroupRoleLogDto
    {
        public int Id { get; set; }

        public string GroupNo { get; set; }

        public string GroupName { get; set; }

        public string Role { get; set; }

        public string Word { get; set; }

        public int LogState { get; set; }

        public string ExtendInfo1 { get; set; }

        public string ExtendInfo2 { get; set; }

        public string ExtendInfo3 { get; set; }

        public string ExtendInfo4 { get; set; }
    }
}
