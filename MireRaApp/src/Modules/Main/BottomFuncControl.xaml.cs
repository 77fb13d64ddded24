using System;
using System.Windows;
using System.Windows.Controls;
using MireRa.DrawingBoard.Core.Model;

namespace MireRa.Modules.Main
{
    /// <summary>
    /// The board's bottom bar: the editing tool (select, pen, eraser), page turning and minimize.
    /// </summary>
    public partial class BottomFuncControl : UserControl
    {
        private BoardEditingMode boardEditingMode = BoardEditingMode.Pen;

        public BottomFuncControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised when the tool changes; the board applies it to its page and ink.
        /// </summary>
        public event Action<BoardEditingMode> BoardEditingModeChanged;

        public BoardEditingMode BoardEditingMode
        {
            get { return boardEditingMode; }
            set
            {
                if (boardEditingMode == value) return;
                boardEditingMode = value;
                BoardEditingModeChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// Minimizes the board window (the floating window comes back); also called by the windows
        /// that were opened from the minimized board when they close.
        /// </summary>
        public void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            if (window != null) window.WindowState = WindowState.Minimized;
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            BoardEditingMode = BoardEditingMode.Select;
        }

        private void btnPen_Click(object sender, RoutedEventArgs e)
        {
            BoardEditingMode = BoardEditingMode.Pen;
            popPen.IsOpen = true;
        }

        private void btnEraser_Click(object sender, RoutedEventArgs e)
        {
            BoardEditingMode = BoardEditingMode.Eraser;
            popEraser.IsOpen = true;
        }

        private void btnPhoto_Click(object sender, RoutedEventArgs e)
        {
            MireRa.Core.ToolWinowManage.Instance.OpenPhoto();
        }

        /// <summary>
        /// A board function the integration SDK names too (its IpcFuncType in Tag).
        /// </summary>
        private void Function_Click(object sender, RoutedEventArgs e)
        {
            MireRa.Core.BoardFunctions.Run((MireRa.Ipc.IpcFuncType)((FrameworkElement)sender).Tag);
        }

        private void PenColor_Click(object sender, RoutedEventArgs e)
        {
            App.BoardWindow.BoardView.inkCanvas.FillColor = (System.Windows.Media.Color)((FrameworkElement)sender).DataContext;
        }

        private void PenWidth_Click(object sender, RoutedEventArgs e)
        {
            App.BoardWindow.BoardView.SetPenWidth((double)((FrameworkElement)sender).DataContext);
        }

        private void ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            App.BoardWindow.BoardView.Zoom(BoardMainView.ZoomStep);
        }

        private void ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            App.BoardWindow.BoardView.Zoom(1 / BoardMainView.ZoomStep);
        }

        private void ResetZoom_Click(object sender, RoutedEventArgs e)
        {
            App.BoardWindow.BoardView.ResetZoom();
        }
    }
}
