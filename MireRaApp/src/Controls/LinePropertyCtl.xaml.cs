/*
 * Property panel for lines that binds to its own LinePropertyViewModel and copies a given
 * LineDataModel into its widgets. MatchStatus loads the line's thickness and stroke brush into the
 * slider and preview, and checks and enables the stroke button while disabling the fill button,
 * since lines have no fill. It then marks the palette swatch whose color matches. A preview mouse
 * handler makes a left click on the slider jump straight to the clicked value.
 */
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Model.Line;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace MireRa.Controls
{
	public partial class LinePropertyCtl : UserControl
	{
		/// <summary>
		/// Lazily created shared instance, and the setter can replace it. Controls built with new,
		/// as ShapeSelectedCtl does, are separate from this one.
		/// </summary>
		public static LinePropertyCtl Instance
		{
			get
			{
				if (LinePropertyCtl._instance == null)
				{
					LinePropertyCtl._instance = new LinePropertyCtl();
				}
				return LinePropertyCtl._instance;
			}
			set
			{
				LinePropertyCtl._instance = value;
			}
		}
		public LinePropertyCtl()
		{
			this.InitializeComponent();
			this.ViewModel = new LinePropertyViewModel();
			base.DataContext = this.ViewModel;
			this.slider.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.Slider_MouseLeftButtonDown);
		}
		private void Slider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Point position = e.GetPosition(this.slider);
			// Treats the slider as running from 0 at the bottom to Maximum at the top. For
			// example, with ActualHeight 200, a click at Y 50 and Maximum 20, the value is (200 -
			// 50) / 200 * 20 = 15.
			this.slider.Value = (this.slider.ActualHeight - position.Y) / this.slider.ActualHeight * this.slider.Maximum;
		}
		internal void MatchStatus(LineDataModel lineModel)
		{
			this.slider.Value = lineModel.LineStrokeThickness;
			this.SelectedFill.Fill = lineModel.LineStroke;
			this.btnStroke.IsEnabled = true;
			this.btnStroke.IsChecked = new bool?(true);
			this.btnFill.IsEnabled = false;
			foreach (UIElement uIElement in this.stkStrokeAll.Children)
			{
				bool? isChecked;
				// Every row must be a StackPanel of RadioButtons with solid foreground brushes,
				// and the line stroke must be a SolidColorBrush. In each row, swatches before the
				// first match are unchecked, the match is checked, and the loop breaks so later
				// swatches keep their state.
				foreach (RadioButton radioButton in (uIElement as StackPanel).Children)
				{
					if (((radioButton.Foreground as SolidColorBrush).Color == (lineModel.LineStroke as SolidColorBrush).Color))
					{
						isChecked = new bool?(true);
						radioButton.IsChecked = isChecked;
						break;
					}
					isChecked = new bool?(false);
					radioButton.IsChecked = isChecked;
				}
			}
		}
		private static LinePropertyCtl _instance;
		private LinePropertyViewModel ViewModel;
	}
}
