namespace GartaRix
{
    /// <summary>
    /// Values are explicit and leave gaps; a member added without a value would take the previous
    /// value plus one.
    /// </summary>
    public enum DataLibType
    {
        /// <summary>
        /// 培训班
        /// </summary>
        Camp=1,

        /// <summary>
        /// 训练角色
        /// </summary>
        TrainRole=11,

        /// <summary>
        /// 训练角色组
        /// </summary>
        TrainRoleGroup = 12,

        /// <summary>
        /// 学生辅助
        /// </summary>
        StudentHelp = 14,

        /// <summary>
        /// 电话测试问题
        /// </summary>
        PhoneQuestion = 13,

        /// <summary>
        /// 附件
        /// </summary>
        Attach = 101,      
    }
}

namespace GartaRix.BaseInfo
{
    /// <summary>
    /// DataLib is 0, so it is the default of an unset AppGuidType.
    /// </summary>
    public enum AppGuidType
    {
        /// <summary>
        /// 数据库对象
        /// </summary>
        DataLib = 0,


        /// <summary>
        /// 用户编码
        /// </summary>
        UserNo = 1,

        /// <summary>
        /// 游客
        /// </summary>
        Guest =2

    }
}
