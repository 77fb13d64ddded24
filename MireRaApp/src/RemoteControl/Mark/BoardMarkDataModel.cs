/*
 * Serializable container for the board mark list. Each property maps to a camelCase JSON key
 * through Newtonsoft attributes. It holds the current board's id and index, two listener port
 * numbers, a guid, a version number and the list of BoardMarkItem entries.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace MireRa.RemoteControl.Mark
{
    /// <summary>
    /// 黑板数据列表模型
    /// </summary>
    public class BoardMarkDataModel
    {
        
        [JsonProperty("currentBoardId")]
        public string CurrentBoardId { set; get; }

        [JsonProperty("currentBoardIndex")]
        public int CurrentBoardIndex { set; get; }
        [JsonProperty("guid")]
        public string Guid { set; get; }
        [JsonProperty("imageListenerPort")]
        public int ImageListenerPort { set; get; }

        [JsonProperty("operationListenerPort")]
        public int OperationListenerPort { set; get; }
        /// <summary>
        /// Nothing here initializes the list, so it stays null unless assigned or present in the
        /// JSON.
        /// </summary>
        [JsonProperty("dataList")]
        public List<BoardMarkItem> DataList { set; get; }

        /// <summary>
        /// 版本号
        /// </summary>
        [JsonProperty("version")]
        public int Version { set; get; }

    }
}
