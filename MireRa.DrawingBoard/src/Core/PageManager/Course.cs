/*
 * Holds the state of the open courseware: its list of boards, the board being edited, view and
 * tool settings, page layout, and the identifier and paths used for saving. Every settable
 * property raises a change notification only when its value actually changes, with two exceptions:
 * BoardList and NodeList notify on every assignment. The shared instance returned by Instance is
 * what Limited and Add act on. CourseID ties the other paths together: WorkingPath and
 * AutoSavePath are derived from it until explicit paths are stored. Clear resets the board list
 * and the identifier, so the next read of CourseID creates a fresh one.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using MireRa.DrawingBoard.Model;
using System.Windows.Controls;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Model.Drawing;
using System.Windows;
using System.Windows.Documents;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Windows.Media.Animation;
using MireRa.DrawingBoard.Core;
namespace MireRa.DrawingBoard.Core.PageManager
{
  public   class Course:ObservableObject
    {
        /// <summary>
        /// 课件实例
        /// </summary>
        private static Course _instance = new Course();
        /// <summary>
        /// Shared instance used across the application; assigning it raises no change notification,
        /// so bindings to the old instance's properties are not refreshed.
        /// </summary>
        public static Course Instance
        {
            get
            {
                return Course._instance;
            }
            set
            {
                if (Course._instance != value)
                {
                    Course._instance = value;
                }
            }
        }
        /// <summary>
        /// Notifies through the PropertyNames constant rather than a literal name, so the constant
        /// must match this property's name for bindings to update.
        /// </summary>
        public bool CanSave
        {
            get
            {
                return this._canSave;
            }
            set
            {
                if (this._canSave == value)
                {
                    return;
                }
                this._canSave = value;
                OnPropertyChanged(PropertyNames.CanSave);
            }
        }

        private bool _canSave = true;
        private string _imgPath = "";

        private PenModel _pModel = new PenModel();
        private ObservableCollection<FuncModel> _menuFuncModel = new ObservableCollection<FuncModel>();
        /// <summary>
        /// Starts at 1, while EraserType starts at 0; these are the defaults a new course starts
        /// with.
        /// </summary>
        private int _editingmodetype = 1;
        public Action NotifyCountFlow;
        /// <summary>
        /// Assigning through the CourseID setter rather than the field raises the WorkingPath,
        /// AutoSavePath and CourseID notifications during construction.
        /// </summary>
        public Course()
        {
            this.CourseID = Guid.NewGuid(); ;
        }
        /// <summary>
        /// Raised after the CurrentBoard property notification, with the previous board (possibly
        /// null) first and the new board second.
        /// </summary>
        public event Action<CourseBoard, CourseBoard> CurrentBoardChanged;
        protected void OnCurrentBoardChanged(CourseBoard lastBoard, CourseBoard currentBoard)
        {
            if (CurrentBoardChanged != null)
            {
                CurrentBoardChanged(lastBoard, currentBoard);
            }
        }
        /// <summary>
        /// Raised before the CurrentBoard property notification, but after the field already holds
        /// the new board, so handlers reading CurrentBoard see the new value.
        /// </summary>
        public event Action<CourseBoard, CourseBoard> CurrentBoardBeforeChanged;
        protected void OnCurrentBoardBeforeChanged(CourseBoard lastBoard, CourseBoard currentBoard)
        {
            if (CurrentBoardBeforeChanged != null)
            {
                CurrentBoardBeforeChanged(lastBoard, currentBoard);
            }
        }
        /// <summary>
        /// 当前画板
        /// </summary>
        private CourseBoard currentBoard = null;
        public CourseBoard CurrentBoard
        {
            get
            {
                return this.currentBoard;
            }
            // Assigning null or the board already current does nothing. Otherwise the HasMark flag
            // moves from the old board to the new one. Listeners then fire in a fixed order:
            // before-changed event, property notification, changed event.
            set
            {
                if (value != currentBoard && value != null)
                {
                    if (currentBoard != null)
                    {
                        currentBoard.HasMark = false;
                    }
                    // The old board is captured before the field is overwritten so that both
                    // events can report it.
                    CourseBoard lastBoard = currentBoard;
                    currentBoard = value;
                    currentBoard.HasMark = true;
                        OnCurrentBoardBeforeChanged(lastBoard, currentBoard);
                        base.OnPropertyChanged("CurrentBoard");
                        OnCurrentBoardChanged(lastBoard, currentBoard);
                    
                }
            }
        }

        /// <summary>
        /// 是否以概述的形式展示页面
        /// </summary>
        private bool _isShowNode = false;
        public bool IsShowNode
        {
            get
            { return this._isShowNode; }
            set
            {
                if (this._isShowNode != value)
                {
                    this._isShowNode = value;
                    this.OnPropertyChanged("IsShowNode");
                }
            }
        }
        public string ImgPath
        {
            get
            { return this._imgPath; }
            set
            {
                if (this._imgPath != value)
                {
                    this._imgPath = value;

                    this.OnPropertyChanged("ImgPath");
                }
            }
        }
        public PenModel PModel
        {
            get
            {
                return this._pModel;
            }

            set
            {
                if (this._pModel != value)
                {
                    this._pModel = value;
                    OnPropertyChanged("PModel");
                }
            }
        }
        public ObservableCollection<FuncModel> MenuFuncModel
        {
            get
            {
                return this._menuFuncModel;
            }
            set
            {
                if (this._menuFuncModel != value)
                {
                    this._menuFuncModel = value;
                    OnPropertyChanged("MenuFuncModel");
                }
            }
        }
        /// <summary>
        /// 是否允许在设计时编辑对象
        /// </summary>
        private bool _isHitTest = false;
        public bool IsHitTest
        {
            get
            { return this._isHitTest; }
            set
            {
                if (this._isHitTest != value)
                {
                    this._isHitTest = value;
                    this.OnPropertyChanged("IsHitTest");
                }
            }
        }
        private bool _isDrawing = false;
        public bool IsDrawing
        {
            get
            {
                return this._isDrawing;
            }
            set
            {
                if (this._isDrawing != value)
                {
                    this._isDrawing = value;
                    this.OnPropertyChanged("IsDrawing");
                }
            }
        }
        private int _erasertype = 0;
        public int EraserType
        {
            get
            {
                return this._erasertype;
            }
            set
            {
                if (this._erasertype != value)
                {
                    this._erasertype = value;
                    this.OnPropertyChanged("EraserType");
                }
            }
        }
        public int EditingModeType
        {
            get
            {
                return this._editingmodetype;
            }
            set
            {
                if (this._editingmodetype != value)
                {
                    this._editingmodetype = value;
                    this.OnPropertyChanged("EditingModeType");
                }
            }
        }

        #region 页面管理
        /// <summary>
        /// 画板列表
        /// </summary>
        private ObservableCollection<CourseBoard> _boardList = new ObservableCollection<CourseBoard>();
        public ObservableCollection<CourseBoard> BoardList
        {
            get
            {

                return _boardList;
            }
            // Notifies even when the same collection is assigned again, so reassigning it forces
            // bound views to re-read the list.
            set
            {
                if (this._boardList != value)
                {
                    _boardList = value;
                }
                this.OnPropertyChanged(PropertyNames.BoardList);
            }
        }
        /// <summary>
        /// 概述列表
        /// </summary>
        private ObservableCollection<Model.Node> _nodeList = new ObservableCollection<Model.Node>();
        public ObservableCollection<Model.Node> NodeList
        {
            get
            {
                return _nodeList;
            }
            // Like BoardList, notifies on every assignment, including when the same collection is
            // assigned again.
            set
            {
                if (this._nodeList != value)
                {
                    _nodeList = value;
                }
                this.OnPropertyChanged(PropertyNames.NodeList);
            }
        }


        private CourseSlideType _slideType = CourseSlideType.Local;
        public CourseSlideType SlideType
        {
            get
            {
                return this._slideType;
            }
            set
            {
                if (this._slideType == value)
                {
                    return;
                }
                this._slideType = value;
                this.OnPropertyChanged(PropertyNames.SlideType);
            }
        }

       
        private int _boardIndex = 0;
        /// <summary>
        /// One-based position of the current board; it stays 0 after Clear until a valid index is
        /// assigned.
        /// </summary>
        public int BoardIndex
        {
            get
            {
                return this._boardIndex;
            }
            set
            {
                // Only values from 1 to BoardCount are accepted; anything else is ignored without
                // notification. For example, with 3 boards, assigning 2 selects _boardList[1],
                // while 0 or 4 changes nothing.
                if (value > 0 && value <= BoardCount)
                {
                    this._boardIndex = value;
                    if (_boardList.Count >= _boardIndex)
                    {
                        CurrentBoard = _boardList[_boardIndex - 1];
                    }
                    // Writes the field directly, so SlideType listeners get no notification when
                    // navigation switches back to Local.
                    _slideType = CourseSlideType.Local;
                    // Assigning PenSerial its own value runs that property's setter on the newly
                    // selected board.
                    CurrentBoard.PenSerial = CurrentBoard.PenSerial;
                    this.OnPropertyChanged("BoardIndex");
                }
            }
        }

        /// <summary>
        /// 画板列表页面总数
        /// </summary>
        public int BoardCount
        {
            get
            {
                return _boardList.Count;
            }
        }
        private int _themeIndex;
        public int ThemeIndex
        {
            get
            { return this._themeIndex; }
            set
            {
                if (this._themeIndex != value)
                {
                    this._themeIndex = value;
                    this.OnPropertyChanged("ThemeIndex");
                }
            }
        }

        private List<string> _edupath = new List<string>();
        public List<string> EduPath
        {
            get
            {
                return this._edupath;
            }
            set
            {
                if (this._edupath != value)
                {
                    this._edupath = value;
                    this.OnPropertyChanged("EduPath");
                }
            }
        }
        /// <summary>
        /// 页面比例
        /// </summary>
        private double _scale = 1;
        public double Scale
        {
            get
            {
                return this._scale;
            }
            set
            {
                // Zero and negative scales are rejected and leave the previous value in place.
                if (this._scale != value && value > 0)
                {
                    this._scale = value;
                    this.OnPropertyChanged("Scale");
                }
            }
        }

        /// <summary>
        /// 课件名
        /// </summary>
        private string _courseName = string.Empty;
        public string CourseName
        {
            get
            {
                return this._courseName;
            }
            set
            {
                // string.Equals treats two nulls as equal, so assigning null when the name is
                // already null is a no-op.
                if(string.Equals(_courseName, value))
                {
                    return;
                }
                _courseName = value;
                this.OnPropertyChanged("CourseName");
            }
        }

        /// <summary>
        /// 保存路径
        /// </summary>
        private string _savedPath = null;
        public string SavePath
        {
            get
            {
                return this._savedPath;
            }
            set
            {
                if (this._savedPath != value)
                {
                    this._savedPath = value;
                    this.OnPropertyChanged("SavePath");
                }
            }
        }

        /// <summary>
        /// 工作路径
        /// </summary>
        private string _workingPath = null;
        public string WorkingPath
        {
            get
            {
                // Without an explicit path, the value is derived from the current CourseID, such
                // as "<CourseID>\WorkingCopy". It therefore follows any change of CourseID.
                return _workingPath??(CourseID.ToString()+"\\WorkingCopy");
            }
            set
            {
                if (string.Equals(_workingPath, value))
                {
                    return;
                }
                // The value is split on backslashes, so it must be non-null once a path has been
                // stored.
                Guid tgid;
                // A path whose first segment is a Guid, such as "<guid>\WorkingCopy", is not
                // stored. It replaces CourseID instead, and the getter keeps deriving the path
                // from that id. A path like "D:\Work" fails the parse and is stored as given.
                if (Guid.TryParse(value.Split('\\')[0], out tgid))
                {
                    CourseID = tgid;
                }
                else
                {
                    _workingPath = value;
                    // AutoSavePath is notified along with WorkingPath, so listeners to either path
                    // re-read both.
                    OnPropertyChanged(PropertyNames.AutoSavePath);
                    OnPropertyChanged(PropertyNames.WorkingPath);
                }
           }
        }public string RootPath
        {
            get
            {
                return _rootPath;
            }
            set
            {
                if (_rootPath != value)
                {
                    _rootPath = value; OnPropertyChanged(PropertyNames.RootPath);
                }
            }
        }

        private string _rootPath = "";
        /// <summary>
        /// 是否可以利用鼠标滚轮放大缩小
        /// </summary>
        private bool _isScale = false;
        public bool IsScale
        {
            get
            {
                return this._isScale;
            }
            set
            {
                if (this._isScale != value)
                {
                    this._isScale = value;
                    this.OnPropertyChanged("IsScale");
                }
            }
        }

        private ScaleType _scaleType;
        public ScaleType ScaleType
        {
            get
            {
                return this._scaleType;
            }
            set
            {
                if (this._scaleType != value)
                {
                    this._scaleType = value;
                    this.OnPropertyChanged("ScaleType");
                }
            }
        }

        /// <summary>
        /// 比例百分比
        /// </summary>
        private double _scaleNum = 100;
        public double ScaleNum
        {
            get
            {
                return this._scaleNum;
            }
            set
            {
                if (this._scaleNum != value)
                {
                    this._scaleNum = value;
                    this.OnPropertyChanged("ScaleNum");
                }
            }
        }
        #endregion

        #region 版面设置
        private string _backgroundMode = "无";
        private System.Windows.Media.Color _backgroundColor = System.Windows.Media.Colors.White;
        private string _watermarkMode = "无";
        private string _watermarkPath = string.Empty;

        /// <summary>
        /// Fill of the course's pages: "无", "颜色填充" or "图片填充" (ColorTypes).
        /// </summary>
        public string BackgroundMode
        {
            // Holds one of the strings listed above; the setter accepts any string without
            // checking it.
            get { return _backgroundMode; }
            set { if (_backgroundMode != value) { _backgroundMode = value; OnPropertyChanged("BackgroundMode"); } }
        }

        public System.Windows.Media.Color BackgroundColor
        {
            get { return _backgroundColor; }
            set { if (_backgroundColor != value) { _backgroundColor = value; OnPropertyChanged("BackgroundColor"); } }
        }

        /// <summary>
        /// Watermark of the course's pages: "无", "文字水印" or "图片水印" (WatermarkTypes), and
        /// its picture.
        /// </summary>
        public string WatermarkMode
        {
            get { return _watermarkMode; }
            set { if (_watermarkMode != value) { _watermarkMode = value; OnPropertyChanged("WatermarkMode"); } }
        }

        public string WatermarkPath
        {
            get { return _watermarkPath; }
            set { if (_watermarkPath != value) { _watermarkPath = value; OnPropertyChanged("WatermarkPath"); } }
        }

        /// <summary>
        /// Videos of the course, written into its manifest.
        /// </summary>
        public ObservableCollection<CourseVideoModel> VideoList { get; } = new ObservableCollection<CourseVideoModel>();
        #endregion

        /// <summary>
        /// Calls ReleaseObject on every designer item on the current board whose content implements
        /// IDeleteRelease. Items are detached and removed only when _isClearCourseware is true;
        /// otherwise they stay on the canvas after release.
        /// </summary>
        public   void ClearcurrentBoard(bool _isClearCourseware = false)
        {
            // Copying the children into a list first lets the loop remove items from Children
            // without changing the sequence it is enumerating.
            List<DesignerItem> deleteItems = currentBoard.DesingerCanvas.Children.OfType<DesignerItem>().ToList();
            foreach (var child in deleteItems)
            {
                if (child.Content is Interface.IDeleteRelease)
                {
                    (child.Content as Interface.IDeleteRelease).ReleaseObject();
                }
                if (_isClearCourseware)
                {
                    child.Content = null;
                    currentBoard.DesingerCanvas.Children.Remove(child);
                }
            }
            deleteItems.Clear();
        }

        /// <summary>
        /// 重置课件
        /// </summary>
        public   void Clear()
        {
            // Resets the field directly, so BoardIndex listeners are not notified.
            this._boardIndex = 0;
            // Each board is disposed before the list is emptied, while the boards are still
            // reachable through BoardList.
            foreach (var board in BoardList)
            {
                board.Dispose();
            }
            if (BoardList.Count > 0)
            {
                BoardList.Clear();
            }
            // The CurrentBoard setter ignores null, so this assignment leaves currentBoard, its
            // HasMark flag and the board events untouched.
            CurrentBoard = null;
            IsDrawing = false;
            // Clearing the field rather than the property sends no notifications. The next read of
            // CourseID generates a new Guid, which changes the derived working and autosave paths.
            _courseID= Guid.Empty;
            
            // Forces a blocking garbage collection of all generations, followed by a second
            // explicit generation-2 collection.
            GC.Collect();
            GC.Collect(2);
        }
        public   void DeleteFile()
        {
        }

        private Guid _courseID;
        public Guid CourseID
        {
            get
            {
                // An empty id is replaced on first read through the setter. Reading CourseID can
                // therefore raise WorkingPath, AutoSavePath and CourseID notifications.
                if (_courseID == Guid.Empty)
                {
                    CourseID = Guid.NewGuid();
                }
                return _courseID;
            }
            set
            {
                if (_courseID == value)
                {
                    return;
                }
                _courseID = value;
                OnPropertyChanged(PropertyNames.WorkingPath);
                OnPropertyChanged(PropertyNames.AutoSavePath);
                OnPropertyChanged(PropertyNames.CourseID);
            }
        }
        /// <summary>
        /// 自动工作路径
        /// </summary>
        private string _autoSavePath = null;
        public string AutoSavePath
        {
            get
            {
                // Derived from CourseID the same way as WorkingPath, ending in "\AutoSave" instead
                // of "\WorkingCopy".
                return _autoSavePath ?? (CourseID.ToString() + "\\AutoSave");
            }
            set
            {
                if (string.Equals(_autoSavePath, value))
                {
                    return;
                }
                _autoSavePath = value;
                OnPropertyChanged(PropertyNames.AutoSavePath);
            }
        }

        public void ClearBoardListResource()
        {
            foreach (var board in BoardList)
            {
            }
        }
        /// <summary>
        /// Reports whether the current board's adorner layer already holds at least limit elements
        /// of type T. It looks at the shared instance, not this object. Whenever any link in the
        /// chain is missing (instance, current board, canvas, adorner decorator or adorner layer),
        /// it answers true, as if the limit were reached. For example, with the default limit of 5,
        /// four T adorners give false and five give true.
        /// </summary>
        public bool Limited<T>(int limit = 5) where T:UIElement
        {
            if (_instance == null)
            {
                return true;
            }
            CourseBoard b = _instance.currentBoard;
            if (b == null)
            {
                return true;
            }
            var c = b.DesingerCanvas;
            if (c == null)
            {
                return true;
            }
            // The canvas's adorners live in the layer of the enclosing
            // DesignerElementAdornerDecorator, not in the canvas's own children.
            var canvasparent = c.FindParent<DesignerElementAdornerDecorator>();
            if (canvasparent == null)
            {
                return true;
            }
            AdornerLayer d = canvasparent.AdornerLayer;
            if (d == null)
            {
                return true;
            }
            // Count enumerates every visual descendant of type T in the layer, not only direct
            // children.
            return d.GetVisualDescendants<T>().Count() >= limit;
        }

        /// <summary>
        /// Needs a parameterless constructor and hands the new element to Add(UIElement).
        /// </summary>
        public void Add<T>() where T:UIElement, new()
        {
            Add(new T());
        }

        /// <summary>
        /// Wraps the element in a DesignerElement and places it on the shared instance's current
        /// board. A null element is ignored, and nothing is added if the instance, current board or
        /// canvas is null.
        /// </summary>
        public void Add(UIElement element)
        {
            if (element != null)
            {
                _instance?.currentBoard?.DesingerCanvas?.Children.Add(new DesignerElement(element));
            }
        }
    }
}
