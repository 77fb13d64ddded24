/*
 * Hosts the shape picker with ShapesViewModel.Instance as its data context. Whenever the view
 * model raises OnClearSelectedCtl, it unchecks every radio button in the picker's rows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MireRa.Modules.Tools;
namespace MireRa.Controls
{
	public partial class ShapeToolsPanel : UserControl
	{
		public ShapesViewModel ViewModel { get; set; }
		public ShapeToolsPanel()
		{
			this.InitializeComponent();
			base.DataContext = ShapesViewModel.Instance;
			this.ViewModel = ShapesViewModel.Instance;
			this.ViewModel.OnClearSelectedCtl += new Action(this.ViewModel_OnClearSelectedCtl);
		}
		private void ViewModel_OnClearSelectedCtl()
		{
			foreach (UIElement uIElement in this.selectedShapeCtl.grd.Children)
			{
				foreach (UIElement uIElement2 in (uIElement as StackPanel).Children)
				{
					// Unchecking raises Unchecked, not Checked, so the picker's Item_ShapeChecked
					// does not run here.
					bool? isChecked = new bool?(false);
					(uIElement2 as RadioButton).IsChecked = isChecked;
				}
			}
		}
	}
}
