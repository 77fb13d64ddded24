/*
 * Shape picker that works through the shared ShapesViewModel. InitEvent attaches Item_ShapeChecked
 * to every radio button in the grd rows. Picking a shape stores its Tag as ShapeName and puts the
 * board in Select mode. It then swaps the matching property panel into the parent and asks the
 * view model to select that shape and reset its default values.
 */
using MireRa.DrawingBoard.Core.Model;
using MireRa.Modules.Main;
using MireRa.Modules.Tools;
using System;
using System.Windows;
using System.Windows.Controls;
namespace MireRa.Controls
{
	public partial class ShapeSelectedCtl : UserControl
	{
		public ShapeSelectedCtl()
		{
			this.InitializeComponent();
			this._viewModel = ShapesViewModel.Instance;
			this.InitEvent();
		}
		private void InitEvent()
		{
			foreach (UIElement uIElement in this.grd.Children)
			{
				foreach (UIElement uIElement2 in (uIElement as StackPanel).Children)
				{
					(uIElement2 as RadioButton).Checked += new RoutedEventHandler(this.Item_ShapeChecked);
				}
			}
		}
		private void InitValue()
		{
			// These four tags count as lines and get a new LinePropertyCtl, while any other tag
			// gets a new ShapePropertyCtl. The parent must be a StackPanel whose second child is a
			// Grid, which is cleared so that only one panel shows.
			if (this._viewModel.ShapeName.Equals("虚线") || this._viewModel.ShapeName.Equals("直线") || this._viewModel.ShapeName.Equals("单箭头") || this._viewModel.ShapeName.Equals("弧线"))
			{
				this._viewModel.CurrentType = DesignerItemType.Line;
				StackPanel stackPanel = this.Parent as StackPanel;
				Grid grid = (stackPanel.Children[1] as Grid);
				grid.Children.Clear();
				grid.Children.Add(new LinePropertyCtl());
				return;
			}
			this._viewModel.CurrentType = DesignerItemType.Shape;
			StackPanel stackPanel2 = this.Parent as StackPanel;
			Grid grid2 = (stackPanel2.Children[1] as Grid);
			grid2.Children.Clear();
			grid2.Children.Add(new ShapePropertyCtl());
		}
		private void Item_ShapeChecked(object sender, RoutedEventArgs e)
		{
			// ShapeName has to be set first because InitValue and ShapeSelectedExecuted both read
			// it.
			this._viewModel.ShapeName = (sender as RadioButton).Tag.ToString();
			App.BoardWindow.BoardView.bottomFuncControl.BoardEditingMode = BoardEditingMode.Select;
			this.InitValue();
			this._viewModel.ShapeSelectedExecuted(this._viewModel.ShapeName);
			this._viewModel.SetDefaultValue();
		}
		private ShapesViewModel _viewModel;
	}
}
