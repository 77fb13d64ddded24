using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MireRa.CommonUtils {
	/// <summary>
	/// 网络请求异常。
	/// </summary>
	public class NetException : Exception {
		/// <summary>
		/// 初始化 MireRa.CommonUtils.NetException 类的新实例。
		/// </summary>
		/// <param name="innerException">内部异常。</param>
		public NetException(Exception innerException) : base(string.Empty, innerException) { }
		/// <summary>
		/// 初始化 MireRa.CommonUtils.NetException 类的新实例。
		/// </summary>
		/// <param name="message">指示异常原因的消息。</param>
		/// <param name="innerException">内部异常。</param>
		public NetException(string message, Exception innerException) : base(message, innerException) { }
	}

	/// <summary>
	///  表示服务器返回错误的异常。
	/// </summary>
	public class NetResultException : Exception {
		private JObject result;
		private string message;
		private string json;

		/// <summary>
		/// 初始化 MireRa.CommonUtils.NetResultException 类的新实例。
		/// </summary>
		/// <param name="json">返回的 Json 数据。</param>
		/// <param name="ex">服务器异常。</param>
		public NetResultException(string json, Exception ex) : base(json, ex) {
			this.json = json;
			try {
				// Any parse failure, including a reply that is not a JSON object, is caught here;
				// the raw text then becomes the message and result stays null.
				result = (JObject)JsonConvert.DeserializeObject(json);
			} catch {
				message = json;
			}
		}

		/// <summary>
		/// 初始化 MireRa.CommonUtils.NetResultException 类的新实例。
		/// </summary>
		/// <param name="json">返回的 Json 数据。</param>
		public NetResultException(string json) : this(json, null) { }

		/// <summary>
		/// 指示是否已经成功解析错误消息。
		/// </summary>
		public bool HasRet {
			get { return result != null; }
		}

		/// <summary>
		/// 服务器返回的错误代码。
		/// </summary>
		public int ErrorCode {
			// Read only when HasRet is true. A missing or non-integer "result" throws.
			get { return int.Parse(result.GetValue("result").ToString()); }
		}

		/// <summary>
		/// 指示异常原因的消息。
		/// </summary>
		public override string Message {
			get {
				if (result != null) {
					try {
						// A missing "resultDesc" key returns null, so ToString throws and the catch
						// falls back to the code in "result", or to the raw reply when that is missing
						// too. ErrorCode gives the code either way.
						return result.GetValue("resultDesc").ToString();
					} catch {
						return result.GetValue("result")?.ToString() ?? json;
					}
				} else
					return message;
			}
		}

		/// <summary>
		/// 获取服务器返回的原始数据。
		/// </summary>
		public string Json {
			get { return json; }
		}
	}
}
