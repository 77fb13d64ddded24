/*
 * Two read-only Json.NET converters: one takes a property whose JSON value is a string holding
 * JSON text and parses that text into T, and the other turns strings, numbers and booleans into
 * bool. Both set CanWrite to false, so the serializer writes these values normally and does not
 * call WriteJson.
 */
using System;
using System.IO;
using MireRa;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Newtonsoft.Json
{
    /// <summary>
    /// 也能对对象类型进行转换
    /// main => 如果你确定该对象 传来的一定是Json字符串 并且无法更改定义 那么使用这个转换器
    /// 该转换器 会将 预先知道的Json字符串 传来的字符串进行 二次解析
    /// 使用转换更为简单
    /// var temp = JsonConvert.DeserializeObject<GetPaperBaseContentResp>(model.Json())
    /// eg: 
    /// =======================================================================================
    /// class Say 
    /// {
    ///     string var1;
    ///     [JsonConvert(typeof(string),typeof(JsonTextToObjectConverter<Data>))]
    ///     int var2;
    /// }
    /// =======================================================================================
    /// 通过实现的JsonConvert 先将 var2的json字符串 转换为对象
    /// 这样再进行json转换时 才算正确的转换
    /// </summary>
    public sealed class JsonTextToObjectConverter<T> : JsonConverter
    {
        public override bool CanWrite => false;

        /// <summary>
        /// Only the exact type T matches; subtypes and base types are not converted.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(T);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                                        JsonSerializer serializer)
        {
            if (Directory.Exists(@"R:\") && reader.Path == "result.paperContent")
            {
                File.WriteAllText(@"R:\.Exam2.Examples.json",
                                  JObject.Parse(reader.Value as string ?? "{}").ToString());
            }
            // A JSON null or any non-string token yields default(T); otherwise the text must be a
            // JSON object, since JObject.Parse rejects arrays and other values.
            var text = reader.Value as string;
            return text == null ? default(T) : JObject.Parse(text).ToObject<T>();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }

    /// <summary>
    /// 转换器，使 类似"aa", 0, 1, 1,  aa 这样类型的 数据
    /// 转换为 bool类型， 只会影响 定义为bool的json解析，不影响 定义为 string 的json解析
    /// 
    /// 当前已知的有“老师详情接口”返回的“IsNotRand”属性为0或1的情况下，需要将类型解析为bool类型；
    /// “错题信息接口”返回的"answerLetter"可能是字符串840或数值类型840，它们都需要转换为bool类型，但该属性不能定义为string类型。
    /// </summary>
    public sealed class NumberToBooleanConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            // bool? is accepted too, but a JSON null comes back as false rather than null, because
            // a null reader value falls to the last branch.
            return objectType == typeof(bool) || objectType == typeof(bool?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                                        JsonSerializer serializer)
        {
            try
            {
                // Json.NET reports JSON integers as long, so 0 and 1 from an API normally take the
                // long branch below.
                var value = reader.Value;
                if (value is string s)
                {
                    // A string counts as true only if it parses as a non-zero int: "840" and "1"
                    // give true, while "0", "", "true" and "1.5" give false.
                    return (!string.IsNullOrWhiteSpace(s) && int.TryParse(s, out var n) && n != 0)
                               ? BooleanBoxes.TrueBox
                               : BooleanBoxes.FalseBox;
                }
                else if (value is float f)
                {
                    return f != 0 ? BooleanBoxes.TrueBox : BooleanBoxes.FalseBox;
                }
                else if (value is long ln)
                {
                    return ln != 0 ? BooleanBoxes.TrueBox : BooleanBoxes.FalseBox;
                }
                else if (value is int i)
                {
                    return i != 0 ? BooleanBoxes.TrueBox : BooleanBoxes.FalseBox;
                }
                else if (value is bool b)
                {
                    return b ? BooleanBoxes.TrueBox : BooleanBoxes.FalseBox;
                }
                else
                    return BooleanBoxes.FalseBox;
            }
            catch (Exception)
            {
                // Any exception while reading also gives false, so this converter does not fail a
                // deserialization itself.
                return BooleanBoxes.FalseBox;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
