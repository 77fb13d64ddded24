/*
 * Code-behind for a user control that creates a MyResourceVM, passing itself, as its data context,
 * except in the designer.
 */
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.Resource
{
    /// <summary>
    /// MyResource.xaml 的交互逻辑
    /// </summary>
    public partial class MyResource : UserControl
    {
        public MyResource()
        {
            InitializeComponent();
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                DataContext = new MyResourceVM(this);
            }
            
        }


    }
}
