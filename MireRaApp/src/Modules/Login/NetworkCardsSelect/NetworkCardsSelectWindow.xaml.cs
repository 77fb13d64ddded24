using System;
using System.Windows.Input;
using MireRa.Controls;

namespace MireRa.Modules.Login.NetworkCardsSelect
{
    /// <summary>
    /// Picker of the network card the classroom works over: a double-click on a card hands it to
    /// NetSelectionChanged and closes the picker. The list follows the cards found (RefreshBy).
    /// </summary>
    public partial class NetworkCardsSelectWindow : TWindow
    {
        public Action<NetDescription> NetSelectionChanged;

        public NetworkCardsSelectWindow()
        {
            InitializeComponent();
        }

        public void RefreshBy(NetDescriptionList netDescriptionList)
        {
            lbNets.ItemsSource = netDescriptionList;
        }

        private void lbNets_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selected = lbNets.SelectedItem as NetDescription;
            if (selected == null) return;
            NetSelectionChanged?.Invoke(selected);
            Close();
        }
    }
}
