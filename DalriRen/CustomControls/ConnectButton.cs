using DalriRen.Common.Enums;
using System.Windows;
using System.Windows.Controls;

namespace DalriRen.CustomControls
{
    public class ConnectButton : Button
    {

        public VpnStateUI VpnStateUI
        {
            get { return (VpnStateUI)GetValue(VpnStateUIProperty); }
            set { SetValue(VpnStateUIProperty, value); }
        }
        public bool IsConnecting
        {
            get { return (bool)GetValue(IsConnectingProperty); }
            set { SetValue(IsConnectingProperty, value); }
        }


        /// <summary>
        /// IsConnecting is true only for Connecting and is cleared by every other state; the
        /// callback runs however the value is set, bindings and styles included. Defaults of
        /// Disconnected and false agree with it.
        /// </summary>
        public static readonly DependencyProperty VpnStateUIProperty =
            DependencyProperty.Register(nameof(VpnStateUI), typeof(VpnStateUI), typeof(ConnectButton),
            new PropertyMetadata(VpnStateUI.Disconnected, (d, e) => ((ConnectButton)d).IsConnecting = (VpnStateUI)e.NewValue == VpnStateUI.Connecting));

        public static readonly DependencyProperty IsConnectingProperty =
         DependencyProperty.Register(nameof(IsConnecting), typeof(bool), typeof(ConnectButton),
         new PropertyMetadata(false));
    }
}
