/*
 * Holds what was sent to start and stop one classroom activity: start commands as byte arrays,
 * stop commands as strings, the start data, a description and the activity state. One shared
 * foreground recorder and a dictionary of background recorders keyed by activity state are exposed
 * statically, with a lock object beside them.
 */
using System.Collections.Generic;

namespace MireRa.Net
{
	/// <summary>
	///互动课堂活动类
	/// </summary>
	public class NetworkActivityRecorder
	{
		/// <summary>
		/// 记录开始活动的所有组播命令序列
		/// </summary>
		private List<byte[]> _startCommandSequence = new List<byte[]>();
		public List<byte[]> StartCommandSequence { get { return this._startCommandSequence; } }

		/// <summary>
		/// 记录结束活动的所有组播命令序列
		/// </summary>
		private List<string> _stopCommandSequence = new List<string>();
		public List<string> StopCommandSequence { get { return this._stopCommandSequence; } }

		/// <summary>
		///当前活动状态
		/// </summary>
		private ClassActivityState _state;
		public ClassActivityState State
		{
			get { return _state; }
			set { _state = value; }
		}

		/// <summary>
		/// 数据内容
		/// </summary>
		private byte[] _startDataContent;
		public byte[] StartDataContent
		{
			get { return _startDataContent; }
			set { _startDataContent = value; }
		}

		/// <summary>
		/// 本次活动的描述,由活动资源类产生
		/// </summary>
		private string _description;
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}




		/// <summary>
		/// 复位活动记测器，为下一个活动发令做好准备
		/// </summary>
		public void Reset()
		{
			// The lists are emptied in place, so callers still holding StartCommandSequence or
			// StopCommandSequence see them cleared.
			this._startCommandSequence.Clear();
			this._stopCommandSequence.Clear();
			this._description = string.Empty;
			this._state = ClassActivityState.None;
			this._startDataContent = null;
		}

		#region Static members
		/// <summary>
		/// Created once with state None and an empty description, matching what Reset leaves.
		/// </summary>
		private static NetworkActivityRecorder _foregroundActivityRecorder = new NetworkActivityRecorder() { State = ClassActivityState.None, Description = string.Empty };
		public static NetworkActivityRecorder ForegroundActivityRecorder
		{
			get { return NetworkActivityRecorder._foregroundActivityRecorder; }
		}
		private static Dictionary<ClassActivityState, NetworkActivityRecorder> _backgroundActivityRecorderDic = new Dictionary<ClassActivityState, NetworkActivityRecorder>();
		public static Dictionary<ClassActivityState, NetworkActivityRecorder> BackgroundActivityRecorderDic
		{
			get { return NetworkActivityRecorder._backgroundActivityRecorderDic; }
		}
		/// <summary>
		/// Nothing in this class locks on this object; the static recorder and dictionary are only
		/// guarded if callers lock on it.
		/// </summary>
		private static object _synLockObject = new object();
		public static object SynLockObject { get { return _synLockObject; } }
		#endregion
	}
}
