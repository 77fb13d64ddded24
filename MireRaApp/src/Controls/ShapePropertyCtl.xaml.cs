/*
 * Property panel for filled shapes, bound to its own ShapePropertyViewModel. MatchStatus loads a
 * CommonShapeDataModel's thickness, fill and stroke into the slider and the two previews. It
 * enables both buttons, checks the stroke button, and marks the matching swatches in the stroke
 * and fill palettes. Checking or unchecking the stroke button sets the view model's
 * IsFillBtnChecked to the opposite value, so the two buttons act as a pair.
 */
using MireRa.CommonUtils;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Model.Shape;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace MireRa.Controls
{
	public partial class ShapePropertyCtl : UserControl
	{
		/// <summary>
		/// Lazily created shared instance, and the setter can replace it. ShapeSelectedCtl builds
		/// separate instances with new.
		/// </summary>
		public static ShapePropertyCtl Instance
		{
			get
			{
				if (ShapePropertyCtl._instance == null)
				{
					ShapePropertyCtl._instance = new ShapePropertyCtl();
				}
				return ShapePropertyCtl._instance;
			}
			set
			{
				ShapePropertyCtl._instance = value;
			}
		}
		public ShapePropertyCtl()
		{
			this.InitializeComponent();
			this.ViewModel = new ShapePropertyViewModel();
			base.DataContext = this.ViewModel;
			this.btnStroke.Checked += new RoutedEventHandler(this.BtnStroke_Checked);
			this.btnStroke.Unchecked += new RoutedEventHandler(this.BtnStroke_Unchecked);
			this.slider.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.Slider_MouseLeftButtonDown);
		}
		private void Slider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Point position = e.GetPosition(this.slider);
			// Same bottom-up mapping as the line panel. For example, height 100, a click at Y 25
			// and Maximum 10 give (100 - 25) / 100 * 10 = 7.5.
			this.slider.Value = (this.slider.ActualHeight - position.Y) / this.slider.ActualHeight * this.slider.Maximum;
		}
		private void BtnStroke_Unchecked(object sender, RoutedEventArgs e)
		{
			this.ViewModel.IsFillBtnChecked = true;
		}
		private void BtnStroke_Checked(object sender, RoutedEventArgs e)
		{
			this.ViewModel.IsFillBtnChecked = false;
		}
		public void MatchStatus(CommonShapeDataModel ShapeVM)
		{
			this.slider.Value = ShapeVM.ShapeStrokeThickness;
			this.selectFill.Fill = ShapeVM.ShapeFill;
			this.selectStroke.Fill = ShapeVM.ShapeStroke;
			// If the button was unchecked, this raises BtnStroke_Checked, which sets
			// IsFillBtnChecked to false, so after matching the panel edits the stroke.
			this.btnStroke.IsChecked = new bool?(true);
			this.btnStroke.IsEnabled = true;
			this.btnFill.IsEnabled = true;
			foreach (UIElement uIElement in this.stkStrokeAll.Children)
			{
				bool? isChecked;
				// Rows must be StackPanels of RadioButtons with solid foregrounds, and the stroke
				// must be a SolidColorBrush. Each row unchecks swatches up to its first match,
				// checks that match, and leaves the rest untouched.
				foreach (RadioButton radioButton in (uIElement as StackPanel).Children)
				{
					if (((radioButton.Foreground as SolidColorBrush).Color == (ShapeVM.ShapeStroke as SolidColorBrush).Color))
					{
						isChecked = new bool?(true);
						radioButton.IsChecked = isChecked;
						break;
					}
					isChecked = new bool?(false);
					radioButton.IsChecked = isChecked;
				}
			}
			foreach (UIElement uIElement2 in this.stkFillAll.Children)
			{
				bool? isChecked2;
				foreach (RadioButton radioButton2 in (uIElement2 as StackPanel).Children)
				{
					// The fill brush must also be a SolidColorBrush. The same first-match rule
					// applies to each fill row.
					if (((radioButton2.Foreground as SolidColorBrush).Color == (ShapeVM.ShapeFill as SolidColorBrush).Color))
					{
						isChecked2 = new bool?(true);
						radioButton2.IsChecked = isChecked2;
						break;
					}
					isChecked2 = new bool?(false);
					radioButton2.IsChecked = isChecked2;
				}
			}
		}
		private static ShapePropertyCtl _instance;
		private ShapePropertyViewModel ViewModel;
	}
}
