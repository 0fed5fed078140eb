namespace GartaRix.CampPoints.VbOptions.Dto.Enum
{
    /// <summary>
    /// 培训营状态（同 CampStateDefinition）；与 int 列直接比较，故为常量
    /// </summary>
    public static class WbCampState
    {
        public const int InDesign = 1;
        /// <summary>
        /// 已审核、待开始(2)
        /// </summary>
        public const int Preaching = 2;
        public const int InProgress = 3;
    }
}
