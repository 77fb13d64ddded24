/*
 * Implements a topmost drawing-board window and its view model, which share state through the
 * Course singleton. The tool commands and CurrentBoardEditingMode write IsHitTest and
 * EditingModeType on Course. The window's PropertyChanged handler copies EditingModeType into the
 * ink control `dc`. The page commands move the 1-based BoardIndex or insert boards. A screenshot
 * hides the window, runs a modal capture window, writes the cropped image to a temp file and
 * places it on the current board as a designer item. OpenBoard plays the "OpenStory" animation,
 * and when that finishes, InitBoard creates the first page if the course has none.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MireRa.CommonUtils;
using MireRa.DrawingBoard.BasicElements.FileControls;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Core.PageManager;
using MireRa.DrawingBoard.Model.FileControls;
using MireRa.Modules.Tools;
using MireRa.WithInnerBoard.Controls;
using MireRa.Model;
using PropertyChanged;

namespace MireRa.WithInnerBoard
{
    public partial class MainWindow : Window
    {
        public MainWindowVM vm;
        private Popup POP_Eraser;

        public MainWindow()
        {
            InitializeComponent();
            // The view-model constructor already sets Course to Pen mode. That happens before the
            // handler below is attached, so the next line copies the starting mode by hand.
            this.vm = new MainWindowVM(this);
            this.DataContext = vm;
            // The ink layer follows the tool: Course.EditingModeType holds the EditingModeType values as an int.
            this.dc.EditingModeType = (EditingModeType)vm.CourseInstance.EditingModeType;
            // The handler is attached to the shared Course instance and is never removed, so the
            // ink layer follows every later mode change from any source.
            vm.CourseInstance.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "EditingModeType")
                {
                    this.dc.EditingModeType = (EditingModeType)vm.CourseInstance.EditingModeType;
                }
            };
        }

        public void OpenBoard()
        {
            // Nothing happens if the resource is missing or is not a Storyboard. When the
            // animation completes, OpenStoryboard_Completed runs InitBoard.
            Storyboard storyBoardForwardSecondLesson = this.TryFindResource("OpenStory") as Storyboard;
            if (storyBoardForwardSecondLesson != null)
            {
                storyBoardForwardSecondLesson.Begin();
            }
        }

        /// <summary>
        /// POP_Eraser is set only by POP_Eraser_Loaded, so this handler relies on the popup having
        /// loaded first. Setting CurrentBoardEditingMode repeats the Pen assignments through its
        /// setter and raises the notification that bindings need.
        /// </summary>
        private void ZoomEraserControl1_OnNotifyResetStrokes()
        {
            this.POP_Eraser.IsOpen = false;
            this.vm.CourseInstance.IsHitTest = true;
            this.vm.CourseInstance.EditingModeType = (int)EditingModeType.Pen;
            this.vm.CurrentBoardEditingMode = BoardEditingMode.Pen;
        }

        private void ZoomEraserControl1_OnNotifyClearStrokes()
        {
            // Clears the strokes held by the ink control directly, without going through Course.
            this.dc.Strokes.Clear();
        }

        /// <summary>
        /// Runs only for an empty board list. The new board gets ThumbnailsNumber "1" and PageName
        /// "page_1", and BoardIndex 1 selects it, because indexes here start at 1.
        /// </summary>
        public void InitBoard()
        {
            if (Course.Instance.BoardList.Count == 0)
            {
                CourseBoard cb = new CourseBoard();
                cb.ThumbnailsNumber = (Course.Instance.BoardList.Count() + 1).ToString();
                cb.PageName = "page_" + cb.ThumbnailsNumber;
                cb.DesingerCanvas.Background = Brushes.Transparent;

                Course.Instance.BoardList.Add(cb);
                Course.Instance.BoardIndex = 1;
                // These settings go to CurrentBoard as chosen by the BoardIndex assignment above.
                Course.Instance.CurrentBoard.DesingerCanvas.LastRecordIndex = -1;
                Course.Instance.CurrentBoard.DesingerCanvas.IsChanged = true;
                Course.Instance.CurrentBoard.DesingerCanvas.IsHitTestVisible = true;
            }
        }

        private void OpenStoryboard_Completed(object sender, EventArgs e)
        {
            InitBoard();
        }

        private void CloseStoryboard_Completed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// WPF can raise Loaded more than once, for example when a control re-enters the visual
        /// tree. Removing the handlers before adding them keeps each handler attached exactly once.
        /// </summary>
        private void ZoomEraserControl1_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ZoomEraserControl).OnNotifyClearStrokes -= ZoomEraserControl1_OnNotifyClearStrokes;
            (sender as ZoomEraserControl).OnNotifyResetStrokes -= ZoomEraserControl1_OnNotifyResetStrokes;
            (sender as ZoomEraserControl).OnNotifyClearStrokes += ZoomEraserControl1_OnNotifyClearStrokes;
            (sender as ZoomEraserControl).OnNotifyResetStrokes += ZoomEraserControl1_OnNotifyResetStrokes;
        }

        private void POP_Eraser_Loaded(object sender, RoutedEventArgs e)
        {
            POP_Eraser = sender as Popup;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.OpenBoard();
        }

    }

    /// <summary>
    /// Holds the board's tool state for binding. Most of its state lives in the Course singleton,
    /// so changes here are visible to every other user of Course.Instance.
    /// </summary>
    public class MainWindowVM : ObservableObject
    {
        public ObservableCollection<Color> ColorItems { get; private set; }
        MainWindow MainView;
        #region 构造函数
        public MainWindowVM(MainWindow mainView)
        {
            // Sets process-wide defaults on Course: pen mode with hit testing on, a red pen and a
            // thickness of 4.0.
            this.MainView = mainView;
            this.CourseInstance = Course.Instance;
            this.ColorItems = CreateColors();
            this.CourseInstance.IsHitTest = true;
            CourseInstance.EditingModeType = (int)EditingModeType.Pen;
            this.CourseInstance.PModel.PenColor = Colors.Red;
            this.CourseInstance.PModel.PenThickness = 4.0d;
        }
        #endregion

        #region 属性
        #region 课程实例
        private Course _courseInstance;
        public Course CourseInstance
        {
            get
            {
                return this._courseInstance;
            }
            set
            {
                if (this._courseInstance != value)
                {
                    this._courseInstance = value;
                }
            }
        }
        #endregion


        #region 上一课页
        /// <summary>
        /// Each read of the property builds a new command. Its CanExecute check reads BoardIndex at
        /// that moment, so with a 1-based index it is disabled on page 1.
        /// </summary>
        public DelegateCommand PrePageCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    MireRa.DrawingBoard.Core.PageManager.Course.Instance.BoardIndex--;

                }, () =>
                {
                    return MireRa.DrawingBoard.Core.PageManager.Course.Instance.BoardIndex > 1;
                });
            }
        }
        #endregion
        #region 下一课页
        /// <summary>
        /// Enabled while BoardIndex is below BoardCount; for example, index 3 of 3 disables it.
        /// </summary>
        public DelegateCommand NextPageCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    MireRa.DrawingBoard.Core.PageManager.Course.Instance.BoardIndex++;
                }, () =>
                    {
                        return MireRa.DrawingBoard.Core.PageManager.Course.Instance.BoardIndex < MireRa.DrawingBoard.Core.PageManager.Course.Instance.BoardCount;
                    });
            }
        }
        #endregion

        #region 添加新页
        /// <summary>
        /// Chooses where AddPage puts a new board: after the current page or at the end. Any other
        /// value makes AddPage create a board without inserting it.
        /// </summary>
        private AddPageWhere _addPageWhere;

        public AddPageWhere AddPageWhere
        {
            get { return _addPageWhere; }
            set
            {
                if (_addPageWhere != value)
                {
                    _addPageWhere = value;
                }
            }
        }

        public DelegateCommand AddPageCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    AddPage();
                }, () =>
                {
                    return true;
                });
            }
        }

        #endregion

        #region 选择
        public DelegateCommand SelectCommand
        {
            get
            {
                return new DelegateCommand(() =>
                    {
                        CourseInstance.IsHitTest = false;
                        CourseInstance.EditingModeType = (int)EditingModeType.Cursor;
                    }, () =>
                    {
                        return true;
                    });
            }
        }
        #endregion

        #region 画笔
        public DelegateCommand PenCommand
        {
            get
            {
                return new DelegateCommand(() =>
                    {
                        CourseInstance.IsHitTest = true;
                        CourseInstance.EditingModeType = (int)EditingModeType.Pen;
                    }, () =>
                    {
                        return true;
                    });
            }
        }
        #endregion

        #region 橡皮
        public DelegateCommand EraserCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    CourseInstance.IsHitTest = true;
                    CourseInstance.EditingModeType = (int)EditingModeType.Eraser;
                }, () =>
                {
                    return true;
                });
            }
        }
        #endregion

        #region 截图
        /// <summary>
        /// No CanExecute is supplied, so the command is always enabled.
        /// </summary>
        public DelegateCommand ShotCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    ScreenShot();
                });
            }
        }
        #endregion

        #endregion

        #region 私有变量

        /// <summary>
        /// The setter applies the mode on every assignment, even when the value is unchanged, and
        /// then raises the notification itself. A value with no case below is still stored and
        /// announced, but leaves Course untouched.
        /// </summary>
        [DoNotCheckEquality]
        public BoardEditingMode CurrentBoardEditingMode
        {
            get
            {
                return boardEditingMode;
            }
            set
            {
                boardEditingMode = value;
                switch (this.boardEditingMode)
                {
                    case BoardEditingMode.Select:
                        CourseInstance.IsHitTest = false;
                        CourseInstance.EditingModeType = (int)EditingModeType.Cursor;
                        break;
                    case BoardEditingMode.Pen:
                        CourseInstance.IsHitTest = true;
                        CourseInstance.EditingModeType = (int)EditingModeType.Pen;
                        break;
                    // Both eraser variants put the ink layer into the same Eraser mode.
                    case BoardEditingMode.Eraser:
                    case BoardEditingMode.EraserCustom:
                        CourseInstance.IsHitTest = true;
                        CourseInstance.EditingModeType = (int)EditingModeType.Eraser;
                        break;
                }
                base.OnPropertyChanged("CurrentBoardEditingMode");
            }
        }

        private BoardEditingMode boardEditingMode = BoardEditingMode.Pen;

        #endregion
        #region 新建
        /// <summary>
        /// Builds the palette from twelve hex strings, in the order shown. ColorConverter returns
        /// object, so each result is cast to Color; a malformed string would make the conversion
        /// throw.
        /// </summary>
        private ObservableCollection<Color> CreateColors()
        {
            var collections = new ObservableCollection<Color>(new string[] { 
                "#000000", //黑色
                "#c97036", //棕色
                "#ffffff", //白色
                "#8659f7", //紫色
                "#007aff", //青蓝
                "#21c0ff", //浅蓝
                "#4fc25d", //绿色
                "#96da3e", //黄绿
                "#ffcb06", //黄色
                "#f5699a", //粉红
                "#ff8200", //橙色
                "#ff1100"  //红色
            }.Select(color =>
           {
               return (Color)ColorConverter.ConvertFromString(color);
           }));
            return collections;
        }
        #endregion

        #region 添加新页
        /// <summary>
        /// BoardIndex is 1-based, so inserting at list position BoardIndex puts the new board right
        /// after the current page. For example, with three pages on page 2, Insert(2) makes the new
        /// board page 3, and the index moves to 3 to show it.
        /// </summary>
        private void AddPage()
        {
            CourseBoard cb = new CourseBoard();
            if (this.AddPageWhere == AddPageWhere.Current)
            {
                MireRa.DrawingBoard.Core.PageManager.Course.Instance.BoardList.Insert(MireRa.DrawingBoard.Core.PageManager.Course.Instance.BoardIndex, cb);
                MireRa.DrawingBoard.Core.PageManager.Course.Instance.BoardIndex += 1;
            }
            else if (this.AddPageWhere == AddPageWhere.Last)
            {
                // Inserts at BoardCount and then reads BoardCount again after the insert to select
                // the new position.
                MireRa.DrawingBoard.Core.PageManager.Course.Instance.BoardList.Insert(MireRa.DrawingBoard.Core.PageManager.Course.Instance.BoardCount, cb);
                MireRa.DrawingBoard.Core.PageManager.Course.Instance.BoardIndex = MireRa.DrawingBoard.Core.PageManager.Course.Instance.BoardCount;
            }
        }
        #endregion

        #region 截图
        /// <summary>
        /// Hiding the window and waiting 50 ms on a pool thread gives the window time to leave the
        /// screen before capture starts. ContinueWith also runs off the UI thread, so the capture
        /// window is opened through the dispatcher at Background priority.
        /// </summary>
        private void ScreenShot()
        {
            ScreenShotWindow shotwindow = new ScreenShotWindow();
            MainView.Hide();

            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(50);
            }).ContinueWith((t) =>
            {
                MainView.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Shoted is handled only while the modal dialog is open. ShowDialog blocks
                    // this dispatcher call until the capture window closes, and then the board is
                    // shown, raised and focused again.
                    shotwindow.Shoted += OnBaseShoted;
                    shotwindow.ShowDialog();
                    shotwindow.Shoted -= OnBaseShoted;
                    MainView.Show();
                    MainView.Topmost = true;
                    MainView.Activate();
                }), DispatcherPriority.Background);
            });
        }

        /// <summary>
        /// 点击截取按钮触发保存，截取结束后截图内容加入到当前画板中
        /// </summary>
        private void OnBaseShoted(ScreenShotModel model)
        {
            // The file goes into the user's temp folder with the CutScreen prefix and the .jpg
            // extension from Utils.GetTickFilePath. SaveImageByTool writes nothing for a null
            // model or an empty selection, and AddResourseImg is called with the path either way.
            string path = Utils.GetTickFilePath(System.IO.Path.GetTempPath(), "CutScreen", ".jpg");
            SaveImageByTool(model, path);
            AddResourseImg(path);
        }

        private void SaveImageByTool(ScreenShotModel sm, string imagePath)
        {
            // Scale from WPF units to physical pixels, taken from the primary screen's pixel width
            // against its WPF width. For example, 3840 / 1920 = 2, so a 100-unit selection
            // becomes 200 pixels. Other monitors do not affect this ratio.
            double vx = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            double times = vx / SystemParameters.PrimaryScreenWidth;
            // Casting to int truncates each scaled value. For example, a selection 100.7 units
            // wide at a factor of 1.5 becomes 151 pixels.
            if (sm != null && sm.ShotWidth > 0d && sm.ShotHeight > 0d)
            {
                int left = (int)(sm.ShotLeft * times);
                int top = (int)(sm.ShotTop * times);
                int width = (int)(sm.ShotWidth * times);
                int height = (int)(sm.ShotHeight * times);
                if (sm.CurrentBitmap != null)
                {
                    // With a frozen bitmap, the selected rectangle is copied 1:1 into a new 32-bit
                    // ARGB bitmap of the same size, and the source DPI is kept. The result is
                    // written in PNG format whatever the file extension is.
                    using (System.Drawing.Bitmap SourceBitmapPicture = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                    {
                        SourceBitmapPicture.SetResolution(sm.CurrentBitmap.HorizontalResolution, sm.CurrentBitmap.VerticalResolution);
                        using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(SourceBitmapPicture))
                        {
                            g.Clear(System.Drawing.Color.Transparent);
                            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, width, height);
                            System.Drawing.Rectangle from_rect = new System.Drawing.Rectangle(left, top, width, height);
                            g.DrawImage(sm.CurrentBitmap, rect, from_rect, System.Drawing.GraphicsUnit.Pixel);
                            SourceBitmapPicture.Save(imagePath, System.Drawing.Imaging.ImageFormat.Png);
                            SourceBitmapPicture.Dispose();
                        }
                    }
                }
                else
                {
                    // Without a stored bitmap, the same pixel rectangle is captured from the
                    // screen as it is at this moment.
                    using (System.Drawing.Bitmap b = ImgeTool.GetInstanse().ShotScreen(width, height, left, top))
                    {
                        b.Save(imagePath, System.Drawing.Imaging.ImageFormat.Png);
                        b.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Places the image file on the current board. If the factory returns null for the file,
        /// nothing is added and the editing mode stays as it was.
        /// </summary>
        private void AddResourseImg(string path)
        {
            DesignerItemType type = DesignerItemType.Other;
            string sourPath = string.Empty;
            string sourName = string.Empty;
            // The factory fills type, sourPath and sourName through ref. The last argument is the
            // course's Resources folder, built as RootPath\WorkingPath\Resources.
            UIElement temp = FileControlFactory.GetFileControl(path, ref type, ref sourPath, ref sourName,
                Course.Instance.RootPath + "\\" + Course.Instance.WorkingPath + "\\Resources");
            if (temp != null)
            {
                DesignerCanvas canvas = MireRa.DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.DesingerCanvas;
                // The type is stored on the canvas before CreateDesignerItem runs on that same
                // canvas.
                canvas.designerItemType = type;
                var designItem = canvas.CreateDesignerItem(temp, sourPath, SourceCategory.Layer);
                FileModel model = new FileModel();
                model.IntelliScale = false;
                model.ArrangeVM = designItem.ItemArrangementModel;
                model.SourcePath = sourPath;
                // The display name is the name from the factory plus the extension taken from the
                // resource path.
                model.SourceName = sourName + System.IO.Path.GetExtension(sourPath);
                var itemControl = designItem.Content as Control;
                if (itemControl != null)
                {
                    itemControl.DataContext = model;
                }
                // Switches to Select. That turns hit testing off and puts the ink layer into
                // Cursor mode, so the user can handle the new item instead of drawing on it.
                this.CurrentBoardEditingMode = BoardEditingMode.Select;
            }
        }

        #endregion
    }
}
