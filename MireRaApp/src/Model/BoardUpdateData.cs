/*
 * Defines the JSON shapes for board image updates. A per-board item carries its position, id and
 * JPEG bytes. Two envelopes group items into add and modify lists plus a list of deleted ids; the
 * Android envelope has the same fields except the previous board index. Every list field starts as
 * an empty list rather than null, so it serializes as an empty array unless a caller replaces it.
 */
using MireRa.CommonUtils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MireRa.Model
{
    /// <summary>
    /// There is no parameterless constructor, so Json.NET builds the item through this constructor,
    /// matching boardId, jpegData and isCurrentBoard to JSON names, and then sets Index through its
    /// property.
    /// </summary>
    public class BoardUpdateItem
    {
        private int _index;
        private byte[] _jpegData;

        [JsonProperty("index")]
        public int Index
        {
            get => _index; set => _index = value;
        }

        [JsonProperty("boardId")]
        public String BoardId { get; set; }

        /// <summary>
        /// Json.NET writes a byte array as a base64 string and a null array as null.
        /// </summary>
        [JsonProperty("jpegData")]
        public byte[] JpegData
        {
            get => _jpegData; set => _jpegData = value;
        }

        /// <summary>
        /// Without JsonProperty it is written under the name IsCurrentBoard. BoardDataModel.Create
        /// sets it true only for the current board when in-memory bytes are used.
        /// </summary>
        public bool IsCurrentBoard { get; set; }

        public BoardUpdateItem(string boardId, byte[] jpegData, bool isCurrentBoard = false)
        {
            BoardId = boardId;
            _jpegData = jpegData;
            IsCurrentBoard = isCurrentBoard;
        }
    }

    public class BoardUpdateDataModel
    {
        private int _currentBoardIndex = 0;
        /// <summary>
        /// A fresh envelope carries -1 here and 0 for the current index until a caller sets them.
        /// </summary>
        private int _previousBoardIndex = -1;
        private int _boardCount = 0;

        private List<BoardUpdateItem> _addList = new List<BoardUpdateItem>();
        private List<BoardUpdateItem> _modifyList = new List<BoardUpdateItem>();
        private List<String> _deleteIdList = new List<string>();

        [JsonProperty("currentBoardIndex")]
        public int CurrentBoardIndex
        {
            get => _currentBoardIndex; set => _currentBoardIndex = value;
        }

        [JsonProperty("previousBoardIndex")]
        public int PreviousBoardIndex
        {
            get => _previousBoardIndex; set => _previousBoardIndex = value;
        }

        [JsonProperty("boardCount")]
        public int BoardCount
        {
            get => _boardCount; set => _boardCount = value;
        }

        [JsonProperty("currentBoardId")]
        public string CurrentBoardId { get; set; }

        [JsonProperty("addList")]
        public List<BoardUpdateItem> AddList
        {
            get => _addList; set => _addList = value;
        }

        [JsonProperty("modifyList")]
        public List<BoardUpdateItem> ModifyList
        {
            get => _modifyList; set => _modifyList = value;
        }

        [JsonProperty("deleteIdList")]
        public List<string> DeleteIdList
        {
            get => _deleteIdList; set => _deleteIdList = value;
        }
    }

    //Android传递数据类
    public class BoardUpdateDataModelForAndroid
    {
        private int _currentBoardIndex = 0;
        private int _boardCount = 0;
        private List<BoardUpdateItem> _addList = new List<BoardUpdateItem>();
        private List<BoardUpdateItem> _modifyList = new List<BoardUpdateItem>();
        private List<String> _deleteIdList = new List<string>();

        [JsonProperty("currentBoardIndex")]
        public int CurrentBoardIndex
        {
            get => _currentBoardIndex; set => _currentBoardIndex = value;
        }

        [JsonProperty("boardCount")]
        public int BoardCount
        {
            get => _boardCount; set => _boardCount = value;
        }

        [JsonProperty("currentBoardId")]
        public string CurrentBoardId { get; set; }

        [JsonProperty("addList")]
        public List<BoardUpdateItem> AddList
        {
            get => _addList; set => _addList = value;
        }

        [JsonProperty("modifyList")]
        public List<BoardUpdateItem> ModifyList
        {
            get => _modifyList; set => _modifyList = value;
        }

        [JsonProperty("deleteIdList")]
        public List<string> DeleteIdList
        {
            get => _deleteIdList; set => _deleteIdList = value;
        }
    }
}
