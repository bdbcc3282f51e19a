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
            set { SetValue(VpnStateUIProperty, value);
                // IsConnecting is true only for Connecting and is cleared by every other state; it
                // is updated only when this setter runs.
                IsConnecting = value == VpnStateUI.Connecting;
            }
        }
        public bool IsConnecting
        {
            get { return (bool)GetValue(IsConnectingProperty); }
            set { SetValue(IsConnectingProperty, value); }
        }


        /// <summary>
        /// Defaults of Disconnected and false agree with the rule above.
        /// </summary>
        public static readonly DependencyProperty VpnStateUIProperty =
            DependencyProperty.Register(nameof(VpnStateUI), typeof(VpnStateUI), typeof(ConnectButton),
            new PropertyMetadata(VpnStateUI.Disconnected));

        public static readonly DependencyProperty IsConnectingProperty =
         DependencyProperty.Register(nameof(IsConnecting), typeof(bool), typeof(ConnectButton),
         new PropertyMetadata(false));
    }
}
