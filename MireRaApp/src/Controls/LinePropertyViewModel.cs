/*
 * Holds the line panel's settings and passes changes on to the shared ShapesViewModel and, while
 * the canvas has a selection, to the line model in LineVM. Setting CurrentStrokeThickness or
 * running StrokeColorCommand updates three things: the panel value, the ShapesViewModel default
 * used for new lines, and the bound line. CurrentStrokeColor on its own only raises notifications.
 * The setters ignore unchanged values, and most raise both OnPropertyChanged and Notify.
 */
using System;
using System.Security;
using System.Windows.Media;
using MireRa.CommonUtils;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.PageManager;
using MireRa.DrawingBoard.Model.Line;
using MireRa.Modules.Tools;
namespace MireRa.Controls
{
	public class LinePropertyViewModel : ObservableObject
	{
		public LineDataModel LineVM
		{
			get
			{
				return this.lineVM;
			}
			set
			{
				// Equal and null values are both ignored, so LineVM starts as a fresh
				// LineDataModel and can never become null through this setter.
				if (object.Equals(this.lineVM, value))
				{
					return;
				}
				if (value == null)
				{
					return;
				}
				this.lineVM = value;
				this.OnPropertyChanged("LineVM");
				base.Notify("LineVM");
			}
		}
		public double CurrentStrokeThickness
		{
			get
			{
				return this._currentStrokeThickness;
			}
			set
			{
				if (this._currentStrokeThickness == value)
				{
					return;
				}
				this._currentStrokeThickness = value;
				this.OnPropertyChanged("CurrentStrokeThickness");
				// The line is written only when the current board's canvas has a non-empty
				// CurrentItemList. The thickness still becomes the ShapesViewModel default even
				// when nothing is selected.
				if (Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList != null && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList.Count > 0)
				{
					this.lineVM.LineStrokeThickness = value;
				}
				ShapesViewModel.Instance.CurrentLineThickness = value;
				base.Notify("CurrentStrokeThickness");
			}
		}
		public SolidColorBrush CurrentStrokeColor
		{
			get
			{
				return this._currentStrokeColor;
			}
			set
			{
				if (object.Equals(this._currentStrokeColor, value))
				{
					return;
				}
				this._currentStrokeColor = value;
				this.OnPropertyChanged("CurrentStrokeColor");
				base.Notify("CurrentStrokeColor");
			}
		}
		public DelegateCommand<SolidColorBrush> StrokeColorCommand
		{
			get
			{
				return this.strokeColorCommand;
			}
			private set
			{
				if (object.Equals(this.strokeColorCommand, value))
				{
					return;
				}
				this.strokeColorCommand = value;
				this.OnPropertyChanged("StrokeColorCommand");
			}
		}
		public LinePropertyViewModel()
		{
			// The command is built once here, and its private setter keeps bindings on the same
			// instance.
			this.StrokeColorCommand = new DelegateCommand<SolidColorBrush>(new Action<SolidColorBrush>(this.StrokeColorExecuted));
		}
		private void StrokeColorExecuted(SolidColorBrush color)
		{
			ShapesViewModel.Instance.CurrentStrokeColor = color;
			this.CurrentStrokeColor = color;
			// The color is stored as the shared default and as the panel value before this check.
			// Only the selected line's stroke depends on the selection.
			if (Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList != null && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList.Count > 0)
			{
				this.LineVM.LineStroke = color;
			}
		}
		/// <summary>
		/// Starting values are a new LineDataModel, a black stroke and a thickness of 6.0.
		/// </summary>
		private LineDataModel lineVM = new LineDataModel();
		private SolidColorBrush _currentStrokeColor = new SolidColorBrush(Colors.Black);
		private double _currentStrokeThickness = 6.0;
		private DelegateCommand<SolidColorBrush> strokeColorCommand;
	}
}
