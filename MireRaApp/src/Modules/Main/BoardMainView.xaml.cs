using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using ELBEBEX.Device.Pen;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Core.PageManager;
using MireRa.Ink;
using MireRa.Model.Tools;
using MireRa.RemoteControl;

namespace MireRa.Modules.Main
{
    /// <summary>
    /// The board: the current page of the course (Course.Instance.CurrentBoard, its canvas of items)
    /// under the ink canvas, with the right function panel, the bottom bar (tools, page turning,
    /// minimize) and the item tool bar. EditControl is what is captured as the page's picture.
    /// </summary>
    public partial class BoardMainView : UserControl
    {
        /// <summary>
        /// Whether the function panel is docked at the right edge (true) or the left; inherited by
        /// the panels that share it (AddOwner).
        /// </summary>
        public static readonly DependencyProperty OnRightProperty = DependencyProperty.Register("OnRight", typeof(bool), typeof(BoardMainView),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

        public bool OnRight
        {
            get { return (bool)GetValue(OnRightProperty); }
            set { SetValue(OnRightProperty, value); }
        }

        public BoardMainViewModel ViewModel { get; private set; }

        public BoardMainView()
        {
            InitializeComponent();
            ViewModel = new BoardMainViewModel(this);
            DataContext = ViewModel;
            designitemToolControl.DataContext = new DesignitemToolControlViewModel();
            bottomFuncControl.BoardEditingModeChanged += ApplyEditingMode;
            Course.Instance.CurrentBoardChanged += Course_CurrentBoardChanged;
            // A new board's course (its save, its inserted .edux) lives under the program's Intelligent folder.
            if (string.IsNullOrEmpty(Course.Instance.RootPath)) Course.Instance.RootPath = MireRa.Core.GlobalConstant.RootPath;
            if (Course.Instance.BoardCount == 0)
            {
                bottomFuncControl.turnPageControl.AddPage();
            }
            else
            {
                Course_CurrentBoardChanged(null, Course.Instance.CurrentBoard);
            }
            ApplyEditingMode(bottomFuncControl.BoardEditingMode);
            // The phone taking or losing the remote control is noticed on the board.
            MobilePlatformController.Instance.RemoteControlMessgaeUpdate += (type, message) =>
                Dispatcher.BeginInvoke((Action)(() => classMessage.ShowMessageUpdate(type, message)));
            StartPenInk();
        }

        private void Course_CurrentBoardChanged(CourseBoard lastBoard, CourseBoard currentBoard)
        {
            if (currentBoard == null) return;
            canvasHost.Content = currentBoard.DesingerCanvas;
            inkCanvas.ChangeBoard(lastBoard == null ? null : lastBoard.PageGuid.ToString(), currentBoard.PageGuid.ToString());
        }

        /// <summary>
        /// Select leaves the items of the page to the pointer; Pen and the erasers go to the ink.
        /// </summary>
        private void ApplyEditingMode(BoardEditingMode mode)
        {
            inkCanvas.IsHitTestVisible = mode != BoardEditingMode.Select;
            switch (mode)
            {
                case BoardEditingMode.Select:
                    Course.Instance.EditingModeType = (int)EditingModeType.Select;
                    break;
                case BoardEditingMode.Pen:
                    Course.Instance.EditingModeType = (int)EditingModeType.Ink;
                    inkCanvas.EditingModeType = (int)EditingMode.DrawAndErase;
                    break;
                default:
                    Course.Instance.EditingModeType = (int)EditingModeType.Erase;
                    inkCanvas.EditingModeType = (int)EditingMode.Erase;
                    break;
            }
        }

        /// <summary>
        /// True when the current page has no item, no ink and no background of its own.
        /// </summary>
        public bool IsCanvasEmpty()
        {
            var board = Course.Instance.CurrentBoard;
            if (board == null) return true;
            return !board.DesingerCanvas.Children.OfType<DesignerItem>().Any()
                && inkCanvas.CurrentStrokes.Count == 0
                && !board.IsChangedBackground;
        }

        /// <summary>
        /// True when the current page was edited or holds anything.
        /// </summary>
        public bool IsCanvasChanged()
        {
            var board = Course.Instance.CurrentBoard;
            return board != null && (board.DesingerCanvas.IsChanged || !IsCanvasEmpty());
        }

        /// <summary>
        /// A click on the bare page: drops the item selection and closes the page thumbnails.
        /// </summary>
        public void DesingerCanvas_OnCanvasClick()
        {
            var board = Course.Instance.CurrentBoard;
            if (board != null) board.DesingerCanvas.SetNoneSelect();
            bottomFuncControl.turnPageControl.PopupThumbnail.IsOpen = false;
        }

        /// <summary>
        /// The stroke the dot pen is writing on the page shown; null between strokes.
        /// </summary>
        private Stroke penStroke;

        /// <summary>
        /// The board page standing for each page of the dot pen's paper.
        /// </summary>
        private readonly Dictionary<ulong, CourseBoard> penPages = new Dictionary<ulong, CourseBoard>();

        /// <summary>
        /// The dot pen's writing (PenManager, started by App) is drawn on the board page standing
        /// for its paper page and each finished stroke saved for that page. Once the board turns
        /// to another page, the pen's stroke ends there and its next point turns the board back
        /// (ResetPage).
        /// </summary>
        private void StartPenInk()
        {
            PenManager.Instance.NewPenPoints += points => Dispatcher.Invoke((Action)(() => DrawPenPoints(points)));
            PenManager.Instance.PageSwitched += (penId, pageId) => Dispatcher.Invoke((Action)(() => TurnToPenPage(penId, pageId)));
            Course.Instance.CurrentBoardChanged += (last, current) =>
            {
                penStroke = null;
                PenManager.Instance.ResetPage();
            };
        }

        /// <summary>
        /// Draws the pen's points, scaled from its paper (the book size of the pen's current
        /// configuration) to the board; the pen-up that ends a batch ends the stroke and saves it.
        /// </summary>
        private void DrawPenPoints(List<PenPointModel> points)
        {
            var config = PenManager.Instance.CurrentPen.CurrentConfig;
            // A note none of the configurations lists (or a first touch without coordinates) has no
            // configuration; its pen-up batch draws nothing.
            if (config == null) return;
            double scale = Math.Min(EditControl.ActualWidth / config.BookWidth, EditControl.ActualHeight / config.BookHeight);
            var stylusPoints = new StylusPointCollection(points.Where(p => !p.IsEnd).Select(p => new Point(p.X * scale, p.Y * scale)));
            if (stylusPoints.Count > 0 && penStroke == null)
            {
                penStroke = new CustomStroke(stylusPoints, inkCanvas.InkCanvas.DefaultDrawingAttributes.Clone());
                inkCanvas.AddInnerStroke(penStroke);
            }
            else
            {
                inkCanvas.AddInnerPoint(stylusPoints);
            }
            if (points.Last().IsEnd && penStroke != null)
            {
                inkCanvas.EndInnerStroke();
                PenManager.Instance.SaveStroke(penStroke.Clone());
                penStroke = null;
            }
        }

        /// <summary>
        /// The pen went to another page of its paper: the board turns to the page standing for it
        /// or, the first time, takes a new page (the page shown while it is empty) and shows the
        /// strokes saved for that paper page.
        /// </summary>
        private void TurnToPenPage(string penId, ulong pageId)
        {
            CourseBoard board;
            if (penPages.TryGetValue(pageId, out board) && Course.Instance.BoardList.Contains(board))
            {
                bottomFuncControl.turnPageControl.RemotoStepToPage(true, Course.Instance.BoardList.IndexOf(board) + 1);
                return;
            }
            if (!IsCanvasEmpty()) bottomFuncControl.turnPageControl.AddPage();
            penPages[pageId] = Course.Instance.CurrentBoard;
            var strokes = PenManager.Instance.GetStrokes(penId, pageId);
            if (strokes != null) inkCanvas.AddStrokes(new StrokeCollection(strokes.Select(s => new CustomStroke(s.StylusPoints, s.DrawingAttributes))));
        }

        #region 白板功能
        /// <summary>
        /// The pen's colours and widths on the pen's popup; the pen's and phone's presets 1-3
        /// (SetDrawingPenColor1-3, SetDrwaingPenWidth1-3) pick them in this order.
        /// </summary>
        public static readonly Color[] PenColors = { Colors.Black, Color.FromRgb(0xff, 0x11, 0x00), Color.FromRgb(0x00, 0x7a, 0xff) };

        public static readonly double[] PenWidths = { 2, 4, 8 };

        /// <summary>
        /// One step of the board's zoom in (its inverse zooms out).
        /// </summary>
        public const double ZoomStep = 1.25;

        public void SetPen(PenStyle pen)
        {
            bottomFuncControl.BoardEditingMode = BoardEditingMode.Pen;
            inkCanvas.PenType = (int)pen;
        }

        /// <summary>
        /// The pen's width as seen on screen, also while the board is zoomed.
        /// </summary>
        public void SetPenWidth(double width)
        {
            inkCanvas.DrawingThickness = width / inkCanvas.Scale;
        }

        public void SetEraser(EraserStyle eraser)
        {
            bottomFuncControl.BoardEditingMode = BoardEditingMode.Eraser;
            inkCanvas.EraserType = (int)eraser;
        }

        /// <summary>
        /// Clears the current page: its ink and its items.
        /// </summary>
        public void ClearAll()
        {
            inkCanvas.Clear();
            Course.Instance.ClearcurrentBoard(true);
        }

        /// <summary>
        /// Undoes the last step of the items of the page while Select is the tool, else the last step of the ink.
        /// </summary>
        public void Undo()
        {
            if (bottomFuncControl.BoardEditingMode == BoardEditingMode.Select)
                Course.Instance.CurrentBoard.DesingerCanvas.UndoRedo.Undo(1);
            else
                inkCanvas.Undo();
        }

        public void Redo()
        {
            if (bottomFuncControl.BoardEditingMode == BoardEditingMode.Select)
                Course.Instance.CurrentBoard.DesingerCanvas.UndoRedo.Redo(1);
            else
                inkCanvas.Do();
        }

        /// <summary>
        /// Saves the board as courseware in the course's folder, while the course allows it.
        /// </summary>
        public void SaveBoard()
        {
            if (Course.Instance.CanSave)
            {
                // The save writes each page's CourseBoard.Strokes: the page shown takes the canvas's ink, the others
                // what ChangeBoard stored for them in StrokeManager; the shown page's undo lists are made current again.
                foreach (var page in Course.Instance.BoardList)
                    page.Strokes = new StrokeCollection(page == Course.Instance.CurrentBoard ? inkCanvas.CurrentStrokes : StrokeManager.Instance.GetPage(page.PageGuid.ToString()).CurrentStrokes);
                StrokeManager.Instance.GetPage(Course.Instance.CurrentBoard.PageGuid.ToString());
                Core.BoardSave.GetInstance(Course.Instance).SavePages();
            }
        }

        /// <summary>
        /// A file from disk on the current page, inserted as a courseware file is (InsertEduxEvent).
        /// </summary>
        public void AddResource()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Title = "添加资源", Filter = "所有文件|*.*" };
            if (dialog.ShowDialog() == true)
            {
                Core.Edu.Instance.OpenEdu(dialog.FileName);
            }
        }

        /// <summary>
        /// Cuts the desktop onto the current page: the board steps aside while the cut window covers the screen.
        /// </summary>
        public void ScreenShot()
        {
            var window = Window.GetWindow(this);
            var shot = new Tools.ScreenShotWindow { Left = 0, Top = 0, Width = SystemParameters.PrimaryScreenWidth, Height = SystemParameters.PrimaryScreenHeight };
            shot.toolPanel.Visibility = Visibility.Visible;
            shot.Shoted += ViewModel.InsertCapCut;
            window.Hide();
            shot.ShowDialog();
            window.Show();
        }

        /// <summary>
        /// Opens the side board over the board window.
        /// </summary>
        public void SideBoard()
        {
            Core.WithInnerBoardHelper.Show(Window.GetWindow(this));
        }

        /// <summary>
        /// Zooms the page and its ink by factor (Course.Scale, which the page follows); the ink keeps the pen's size on
        /// screen.
        /// </summary>
        public void Zoom(double factor)
        {
            Course.Instance.Scale *= factor;
            inkCanvas.Zoom(factor);
        }

        public void ResetZoom()
        {
            Course.Instance.Scale = 1;
            inkCanvas.ResetScale(1);
        }
        #endregion
    }
}
