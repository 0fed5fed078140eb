namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能: 推演底线留痕标记
    /// </summary>
    public class PortraitRemarkTypeDefinition
    {
        /// <summary>
        /// The scene
        /// </summary>
        public const int Scene = 1;
        /// <summary>
        /// The si gong
        /// </summary>
        public const int SiGong = 2;
        /// <summary>
        /// The wu li
        /// </summary>
        public const int WuLi = 3;
        /// <summary>
        /// The short
        /// </summary>
        public const int Short = 4;
        /// <summary>
        /// The zhuan jia
        /// </summary>
        public const int ZhuanJia = 5;
        /// <summary>
        /// The manual log
        /// </summary>
        public const int ManualLog = 6;
    }
}
