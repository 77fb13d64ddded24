/*
 * Turns the designer items on the current course board into serializable descriptors and detects
 * when the set of items on a board changes. GetBoardDesignItemModelList reads each
 * hit-test-visible item's id, title, source category, kind and media state, and records the board
 * id in the static CurrentBoardId. OnBoardDesignerItemListChanged calls it and compares the
 * result, by item id only, with the last list stored for that board in a static dictionary.
 * StopCompare empties that dictionary. This static state is shared by all callers, and the
 * comparison depends on CurrentBoardId having been set by the list call just before it.
 */
using MireRa.Common;
using MireRa.DrawingBoard.BasicElements.FileControls;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Core.PageManager;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using MireRa.DrawingBoard.BasicElements.FileControls.View;

namespace MireRa.Model
{
    public class BoardDesignItemModel
    {
        /// <summary>
        /// Last snapshot per board id. An entry appears once OnBoardDesignerItemListChanged has
        /// seen the board, and it is replaced only when the id set differs.
        /// </summary>
        private static Dictionary<string, List<BoardDesignItemModel>> boardDesignItemModelDic = new Dictionary<string, List<BoardDesignItemModel>>();

        [JsonProperty("selfId")]
        public Guid SelfId { get; set; }

        [JsonProperty("type")]
        public BoardAdditionalContentType Type { get; set; }

        /// <summary>
        /// Although private, Json.NET still reads and writes it as sourceCategory because of the
        /// JsonProperty attribute.
        /// </summary>
        [JsonProperty("sourceCategory")]
        private SourceCategory SourceCategory { get; set; }

        [JsonProperty("additionalInfo")]
        public string AdditionalInfo { get; set; }

        [JsonProperty("boardId")]
        public string BoardId { get; set; }

        [JsonProperty("playerStatus")]
        public PlayerStatus PlayerStatus { get; set; }

        [JsonProperty("isFullScreen")]
        public bool IsFullScreen { get; set; }

        [JsonProperty("ismute")]
        public bool IsMute { get; set; }

        /// <summary>
        /// Without JsonProperty, Json.NET uses the member name IsPreview; nothing in this class
        /// assigns it.
        /// </summary>
        public bool IsPreview { get; set; }

        /// <summary>
        /// Because it is static, Json.NET leaves it out of each item; it holds the id of the board
        /// last read by GetBoardDesignItemModelList.
        /// </summary>
        public static string CurrentBoardId { get; set; }

        public static Dictionary<string, List<BoardDesignItemModel>> BoardDesignItemModelDic
        {
            get => boardDesignItemModelDic;
            set => boardDesignItemModelDic = value;
        }


        /// <summary>
        /// Returns null when there is no current board or its item list is null, and an empty list
        /// when no item is hit-test visible. Any exception is swallowed and the items collected so
        /// far are returned, so a partial list looks the same as a full one.
        /// </summary>
        public static List<BoardDesignItemModel> GetBoardDesignItemModelList()
        {
            List<BoardDesignItemModel> boardDesignItemModelList = new List<BoardDesignItemModel>();
            try
            {
                CourseBoard board = Course.Instance.CurrentBoard;
                if (board == null)
                {
                    return null;
                }
                List<DesignerItem> designerItemList = board.DesignerItemList;
                if (designerItemList == null)
                {
                    return null;
                }

                CurrentBoardId = board.PageGuid.ToString();

                PlayerStatus tempPlayerStatus;
                bool tempIsFullScreen = false;
                bool tempIsMute = false;
                foreach (var designerItem in designerItemList)
                {
                    // Status and full-screen flag start each item as Closed and false; only the
                    // branch matching the item's kind overrides them.
                    tempPlayerStatus = PlayerStatus.Closed;
                    tempIsFullScreen = false;
                    if (designerItem.ChildTypeExtend == DesignerItemType.Image)
                    {
                        if (designerItem.Content is ImageDisplayer)
                        {
                            tempIsFullScreen = designerItem.IsPreviewForImage;
                        }
                    }
                    //Media
                    if (designerItem.ChildTypeExtend == DesignerItemType.Audio)
                    {
                        if (designerItem.Content is SoundDisplayer)
                        {
                            var soundDis = designerItem.Content as SoundDisplayer;
                            if (soundDis != null)
                            {
                                // Once its content is a SoundDisplayer, audio reports only Playing
                                // or Pause, never Closed.
                                tempPlayerStatus = soundDis.IsPlaying ? PlayerStatus.Playing : PlayerStatus.Pause;
                                tempIsMute = soundDis.IsSilence;
                            }
                        }
                    }
                    // Video
                    if (designerItem.ChildTypeExtend == DesignerItemType.Video)
                    {
                        if (designerItem.Content is VideoDisplayer)
                        {
                            var video = designerItem.Content as VideoDisplayer;
                            if (video != null)
                            {
                                tempPlayerStatus = video.playerStatus;
                                tempIsFullScreen = video.videoDisplayerData.isFullScreen;
                                tempIsMute = video.videoDisplayerData.IsSilence;
                            }
                        }
                    }
                    //Flash
                    if (designerItem.ChildTypeExtend == DesignerItemType.Flash)
                    {
                        FlashDisplayer fDis;
                        if (designerItem.Content is FlashDisplayer)
                        {
                            fDis = designerItem.Content as FlashDisplayer;
                        }
                        else
                        {
                            // When the item's own content is not a FlashDisplayer, the board-level
                            // FlashDisplayer is used instead. Flash status is Closed or Pause,
                            // never Playing.
                            fDis = Course.Instance.CurrentBoard.FlashDisplayer;
                        }
                        tempIsFullScreen = fDis.VM.IsFullScreen;
                        tempPlayerStatus = fDis.IsNotPlaying ? PlayerStatus.Closed : PlayerStatus.Pause;
                        tempIsMute = fDis.IsMute;
                    }
                    // Items that are not hit-test visible are still inspected above but are left
                    // out of the result.
                    if (designerItem.IsHitTestVisible)
                    {
                        BoardDesignItemModel itemModel = new BoardDesignItemModel();
                        itemModel.SelfId = designerItem.ID;
                        itemModel.BoardId = CurrentBoardId;
                        itemModel.SourceCategory = designerItem.SourceCategory;
                        itemModel.PlayerStatus = tempPlayerStatus;
                        itemModel.IsFullScreen = tempIsFullScreen;
                        itemModel.AdditionalInfo = designerItem.Title;
                        itemModel.IsMute = tempIsMute;
                        if (designerItem.ChildTypeExtend == DesignerItemType.Image)
                        {
                            itemModel.Type = BoardAdditionalContentType.Image;
                        }
                        else if (designerItem.ChildTypeExtend == DesignerItemType.Video)
                        {
                            itemModel.Type = BoardAdditionalContentType.Media;
                        }
                        else if (designerItem.ChildTypeExtend == DesignerItemType.Flash)
                        {
                            itemModel.Type = BoardAdditionalContentType.Flash;
                        }
                        else if (designerItem.ChildTypeExtend == DesignerItemType.Audio)
                        {
                            itemModel.Type = BoardAdditionalContentType.Audio;
                        }
                        else switch (Path.GetExtension(designerItem.Title).TrimStart('.').ToLower())
                            {
                                case "doc":
                                case "docx":
                                    itemModel.Type = BoardAdditionalContentType.Word;
                                    break;
                                case "ppt":
                                case "pptx":
                                    itemModel.Type = BoardAdditionalContentType.PPT;
                                    break;
                                case "html":
                                    itemModel.Type = BoardAdditionalContentType.Html;
                                    break;

                                default:
                                    itemModel.Type = BoardAdditionalContentType.None;
                                    break;
                            }

                        boardDesignItemModelList.Add(itemModel);
                    }
                }
            }
            catch
            {
            }
            return boardDesignItemModelList;
        }
        /// <summary>
        /// Returns true when the current board is seen for the first time since the last
        /// StopCompare, or when an item id was added or removed; in that case the stored list is
        /// replaced. Changes to player status, mute, full screen or order alone return false, as do
        /// a null list and any exception.
        /// </summary>
        public static bool OnBoardDesignerItemListChanged()
        {
            List<BoardDesignItemModel> boardDesignItemModelList = GetBoardDesignItemModelList();
            if (boardDesignItemModelList == null)
            {
                return false;
            }
            try
            {
                // CurrentBoardId comes from the list call. If that call hit its catch before
                // setting the id, the id from an earlier call is used here, and a null id makes
                // ContainsKey throw into the catch below.
                if (!boardDesignItemModelDic.ContainsKey(CurrentBoardId))
                {
                    boardDesignItemModelDic[CurrentBoardId] = boardDesignItemModelList;
                    return true;
                }

                var lastModelList = boardDesignItemModelDic[CurrentBoardId];
                //当前的上一张对比

                var isChange = false;
                // 比较是否有元素被删掉
                foreach (var model in lastModelList)
                {
                    // The comparison makes two one-way passes: first for ids removed since the
                    // last snapshot, then for ids added. With last {A, B} and now {B, C}, the
                    // first pass stops at A. With last {A, B} and now {B, A}, nothing is found and
                    // the result is false.
                    if (!boardDesignItemModelList.Exists(latestModel => latestModel.SelfId == model.SelfId))
                    {
                        isChange = true;
                        break;
                    }
                }

                if (!isChange)
                {
                    foreach (var latestModel in boardDesignItemModelList)
                    {
                        if (!lastModelList.Exists(model => model.SelfId == latestModel.SelfId))
                        {
                            isChange = true;
                            break;
                        }
                    }
                }

                if (isChange)
                {
                    boardDesignItemModelDic[CurrentBoardId] = boardDesignItemModelList;
                }

                return isChange;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }

        /// <summary>
        /// After clearing, the next OnBoardDesignerItemListChanged call reports true for whichever
        /// board is current, because no snapshot exists yet.
        /// </summary>
        public static void StopCompare()
        {
            boardDesignItemModelDic.Clear();
            CurrentBoardId = string.Empty;
        }
    }
}
