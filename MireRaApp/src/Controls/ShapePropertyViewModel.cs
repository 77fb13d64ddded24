/*
 * State for the shape panel: stroke color, fill color, stroke thickness, and whether stroke or
 * fill is being edited. StrokeColorCommand, FillColorCommand and the CurrentStrokeThickness setter
 * each follow the same three steps. They store the value locally, copy it to
 * ShapesViewModel.Instance as the default for new shapes, and write it into CommonShapeVM only
 * while the current board's canvas has a non-empty CurrentItemList. The color properties
 * themselves only raise notifications. Setters ignore unchanged values.
 */
using System.Windows;
using MireRa.CommonUtils;
using MireRa.DrawingBoard.Core.PageManager;
using MireRa.DrawingBoard.Model.Shape;
using MireRa.Modules.Tools;
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Security;
namespace MireRa.Controls
{
	public class ShapePropertyViewModel : ObservableObject
	{
		public ShapePropertyViewModel()
		{
			// Both commands are created once here, and their setters are private.
			this.StrokeColorCommand = new DelegateCommand<SolidColorBrush>(new Action<SolidColorBrush>(this.StrokeColorExecuted));
			this.FillColorCommand = new DelegateCommand<SolidColorBrush>(new Action<SolidColorBrush>(this.FillColorExecuted));
		}
		private void FillColorExecuted(SolidColorBrush color)
		{
			this.CurrentFillColor = color;
			ShapesViewModel.Instance.CurrentFillColor = color;
			// The local value and the shared default are set before this check, so they change
			// even with nothing selected. Only the shape's fill depends on a selection.
			if (Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList != null && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList.Count > 0)
			{
				this.commonShapeVM.ShapeFill = color;
			}
		}
		private void StrokeColorExecuted(SolidColorBrush color)
		{
			this.CurrentStrokeColor = color;
			ShapesViewModel.Instance.CurrentStrokeColor = color;
			// Same order as for the fill: the panel and the shared default change first, and the
			// selected shape's stroke changes only with a selection.
			if (Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList != null && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList.Count > 0)
			{
				this.commonShapeVM.ShapeStroke = color;
			}
		}
		public CommonShapeDataModel CommonShapeVM
		{
			get
			{
				return this.commonShapeVM;
			}
			set
			{
				// Equal and null values are ignored, so the model starts as a fresh
				// CommonShapeDataModel and never becomes null here. Unlike LineVM, this setter
				// raises only OnPropertyChanged and not Notify.
				if (object.Equals(this.commonShapeVM, value))
				{
					return;
				}
				if (value == null)
				{
					return;
				}
				this.commonShapeVM = value;
				this.OnPropertyChanged("CommonShapeVM");
			}
		}
		/// <summary>
		/// False by default. ShapePropertyCtl sets it to the opposite of the stroke button's
		/// checked state.
		/// </summary>
		public bool IsFillBtnChecked
		{
			get
			{
				return this._isFillBtnChecked;
			}
			set
			{
				if (this._isFillBtnChecked == value)
				{
					return;
				}
				this._isFillBtnChecked = value;
				this.OnPropertyChanged("IsFillBtnChecked");
				base.Notify("IsFillBtnChecked");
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
		public DelegateCommand<SolidColorBrush> FillColorCommand
		{
			get
			{
				return this.fillColorCommand;
			}
			private set
			{
				if (object.Equals(this.fillColorCommand, value))
				{
					return;
				}
				this.fillColorCommand = value;
				this.OnPropertyChanged("FillColorCommand");
			}
		}
		public SolidColorBrush CurrentFillColor
		{
			get
			{
				return this._currentFillColor;
			}
			set
			{
				if (object.Equals(this._currentFillColor, value))
				{
					return;
				}
				this._currentFillColor = value;
				this.OnPropertyChanged("CurrentFillColor");
				base.Notify("CurrentFillColor");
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
				// Uses an exact double comparison, so setting 6.0 again does nothing.
				if (this._currentStrokeThickness == value)
				{
					return;
				}
				this._currentStrokeThickness = value;
				this.OnPropertyChanged("CurrentStrokeThickness");
				// The selected shape is updated only when the canvas has items. The value always
				// becomes ShapesViewModel's CurrentShapeThickness, which is separate from the line
				// panel's CurrentLineThickness.
				if (Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList != null && Course.Instance.CurrentBoard.DesingerCanvas.CurrentItemList.Count > 0)
				{
					this.commonShapeVM.ShapeStrokeThickness = value;
				}
				ShapesViewModel.Instance.CurrentShapeThickness = value;
				base.Notify("CurrentStrokeThickness");
			}
		}
		/// <summary>
		/// Defaults are a black stroke, a transparent fill and a thickness of 6.0.
		/// </summary>
		private SolidColorBrush _currentStrokeColor = new SolidColorBrush(Colors.Black);
		private SolidColorBrush _currentFillColor = new SolidColorBrush(Colors.Transparent);
		private double _currentStrokeThickness = 6.0;
		private CommonShapeDataModel commonShapeVM = new CommonShapeDataModel();
		private bool _isFillBtnChecked;
		private DelegateCommand<SolidColorBrush> strokeColorCommand;
		private DelegateCommand<SolidColorBrush> fillColorCommand;
	}
}
