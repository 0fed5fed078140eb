using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace IwbZero.ToolCommon.StringModel
{
    public static class JsonObjectHelper
    {
        // Only property names: keys of dictionaries (a scene's Variables) are data and stay as they are
        private static readonly JsonSerializerSettings CamelCaseSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy(false, true) }
        };

        /// <summary>
        /// 序列化为 JSON，属性名保持原样
        /// </summary>
        public static string Obj2String(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// 序列化为 JSON，属性名首字母小写
        /// </summary>
        public static string Obj2StringCamelCase(this object obj)
        {
            return JsonConvert.SerializeObject(obj, CamelCaseSettings);
        }

        /// <summary>
        /// 反序列化，内容为空或不是有效 JSON 时返回默认值
        /// </summary>
        public static T Str2Obj<T>(this string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default(T);
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                return default(T);
            }
        }
    }
}
