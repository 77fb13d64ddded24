/*
 * Sealed tools panel whose only code-behind is an IsMinimized dependency property, defaulting to
 * false, that XAML can bind. Everything else is loaded from its XAML by InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
namespace MireRa.Controls
{
	public sealed partial class ToolsControl : UserControl
	{
		public bool IsMinimized
		{
			get
			{
				return (bool)base.GetValue(ToolsControl.IsMinimizedProperty);
			}
			set
			{
				base.SetValue(ToolsControl.IsMinimizedProperty, value);
			}
		}
		public ToolsControl()
		{
			this.InitializeComponent();
		}
		public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register("IsMinimized", typeof(bool), typeof(ToolsControl), new PropertyMetadata(false));
	}
}
