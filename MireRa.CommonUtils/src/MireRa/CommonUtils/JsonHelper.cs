namespace MireRa.CommonUtils
{
    using Newtonsoft.Json;
    public class JsonHelper
    {
        /// <summary>
        /// 序列化
        /// </summary>
        /// <typeparam name="T">要序列化的类型</typeparam>
        /// <param name="obj">要序列化的对象</param>
        /// <returns></returns>
        public static string Serialize<T>(T obj)
        {
            // Serializes the runtime type of obj; T does not limit what is written.
            return JsonConvert.SerializeObject(obj);
        }


        /// <summary>
        /// 反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="strJson"></param>
        /// <returns></returns>
        public static T DeSerialize<T>(string strJson)
        {
            return JsonConvert.DeserializeObject<T>(strJson);
        }

        /// <summary>
        /// 匿名类型反序列化 new class
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="strJson">json对象</param>
        /// <param name="anonymousTypeObject"> 匿名类型对象</param>
        /// <returns></returns>
        public static T DeSerializeAnonymousType<T>(string strJson, T anonymousTypeObject)
        {
            // anonymousTypeObject only gives the shape to deserialize into. Its values are not
            // used.
            return JsonConvert.DeserializeAnonymousType<T>(strJson, anonymousTypeObject);
        }

    }

}
