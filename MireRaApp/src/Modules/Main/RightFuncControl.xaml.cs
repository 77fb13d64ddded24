using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MireRa.Modules.Main
{
    /// <summary>
    /// The board's function panel (class answers, class work, tools, the "more" menu) and the screen
    /// broadcast bar that slides in over it (ScreenBoardCastViewModel animates rightFuncTrans,
    /// boardCastTrans and MainZone).
    /// </summary>
    public partial class RightFuncControl : UserControl
    {
        public static readonly DependencyProperty OnRightProperty = BoardMainView.OnRightProperty.AddOwner(typeof(RightFuncControl),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

        public bool OnRight
        {
            get { return (bool)GetValue(OnRightProperty); }
            set { SetValue(OnRightProperty, value); }
        }

        /// <summary>
        /// Slides the broadcast bar (a control with a name scope of its own, so the transform is set here).
        /// </summary>
        public readonly TranslateTransform boardCastTrans = new TranslateTransform();

        public RightFuncControl()
        {
            InitializeComponent();
            ctlBoardCast.RenderTransform = boardCastTrans;
            DataContext = new RightFuncControlVM();
        }
    }
}
