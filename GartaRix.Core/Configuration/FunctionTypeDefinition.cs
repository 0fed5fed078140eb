namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能:功能定义
    /// </summary>
    public class FunctionTypeDefinition
    {
        /// <summary>
        /// The catalog
        /// </summary>
        public const int Catalog = 1; //目录，非使用
        /// <summary>
        /// The menu
        /// </summary>
        public const int Menu = 2;//菜单
        /// <summary>
        /// The button
        /// </summary>
        public const int Button = 3;//按钮 
        /// <summary>
        /// The not show
        /// </summary>
        public const int NotShow = 9;//只作为权限存在
    }
}
