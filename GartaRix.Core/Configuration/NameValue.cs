using Newtonsoft.Json;

namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能:返回参数集
    /// </summary>
    public class NameValue
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NameValue"/> class.
        /// </summary>
        public NameValue() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NameValue"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public NameValue(string name, string value)
        {
            // The properties serialize as "N" and "V", so JSON readers see those keys. Renaming
            // the properties leaves the JSON unchanged.
            Name = name;
            Value = value;
        }
        /// <summary>
        /// 获取或设置参数名
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [JsonProperty("N")]
        public string Name { get; set; }
        /// <summary>
        /// 获取或设置参数值
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        [JsonProperty("V")]
        public string Value { get; set; }
    }
}
