namespace BelraTro.MireRa.Communication.Toolkit.Serialize
{
    /// <summary>
    /// Json序列化/反序列化器
    /// 需引用Newtonsoft.Json, 支持.NET 4.0
    /// </summary>
    public static class JsonSerializer
    {
        /// <summary>
        /// 将对象类型序列化为字符串
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="o">对象实例</param>
        /// <returns>字符串序列化值</returns>
        public static string Serialize<T>(T o)
        {
            // Default JsonConvert settings are used.
            return Newtonsoft.Json.JsonConvert.SerializeObject(o);
        }

        /// <summary>
        /// 将字符串反序列化为对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="strJson"></param>
        /// <returns></returns>
        public static T DeSerialize<T>(string strJson)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(strJson);
        }

        /// <summary>
        /// 将字符串反序列化为匿名(AnonymousType)对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="strJson"></param>
        /// <returns></returns>
        public static T DeSerializeAnonymousType<T>(string strJson, T anonymousTypeObject)
        {
            // The anonymous-type argument is used only to infer T; its values are ignored.
            return Newtonsoft.Json.JsonConvert.DeserializeAnonymousType<T>(strJson, anonymousTypeObject);
        }
    }
}
