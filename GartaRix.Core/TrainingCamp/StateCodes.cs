namespace GartaRix.TrainingCamp
{
    /// <summary>
    /// 培训营状态（同 CampStateDefinition）
    /// </summary>
    public enum CampState
    {
        Init = 1,
        Approved = 2,
        Running = 3
    }

    /// <summary>
    /// 分组状态（同 CampGroupStateDefinition）；与 int 列直接比较，故为常量
    /// </summary>
    public static class CampGroupState
    {
        public const int InDesign = 1;
        public const int Starting = 2;
        /// <summary>
        /// 无暂停状态，取异常(4)：运行已中断
        /// </summary>
        public const int InPause = 4;
        public const int Closing = 9;
    }

    /// <summary>
    /// 日志类型（同 LogTypeDefinition）
    /// </summary>
    public enum GroupLogType
    {
        Exe = 2,
        Answer = 7
    }

    /// <summary>
    /// 日志状态（同 LogStateDefinition）
    /// </summary>
    public enum GroupLogState
    {
        ScoreReceived = 5
    }

    /// <summary>
    /// 画像评语类型（同 PortraitRemarkTypeDefinition）
    /// </summary>
    public enum PortraitCjQuestionType
    {
        SceneResult = 1,
        SiGong = 2,
        WuLi = 3,
        ShortGeneral = 4,
        ShortExpert = 5
    }
}
