/*
 * Settings window for the serial link: it lists ports from ModbusComms, fills fixed baud-rate and
 * localized parity choices, and restores the last selections from application settings. Connect
 * passes the selected port and the two list indexes to ModbusComms.SetModbusComms, saves them and
 * closes the window; Disconnect closes the port and the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Pelleren.Support
{
    /// <summary>
    /// Interaction logic for ModbusSetup.xaml
    /// </summary>
    public partial class ModbusSetup : Window
    {
        private ModbusComms modbusComms;

        public ModbusSetup(ModbusComms modbusComms)
        {
            InitializeComponent();


            this.modbusComms = modbusComms;


            this.Title = (String)FindResource("modbusSettingTitle");

            UpdateCommsPorts();

            // The order of these items must match ModbusComms.CommsBaudrate, because the selected
            // index, not the text, becomes the baud rate.
            baudrateComboBox.Items.Add("9600BPS");
            baudrateComboBox.Items.Add("19200BPS");
            baudrateComboBox.Items.Add("38400BPS");
            baudrateComboBox.Items.Add("57600BPS");
            baudrateComboBox.Items.Add("115200BPS");
            baudrateComboBox.SelectedIndex = Support.Properties.Settings.Default.portBaudrateIndex;

            // The selected index goes to ModbusComms, where it picks both parity and stop bits:
            // index 0 is no parity with two stop bits, 1 is even, 2 is odd, and 3 falls to no
            // parity with one stop bit.
            parityComboBox.Items.Add((String)FindResource("modbusParity1"));
            parityComboBox.Items.Add((String)FindResource("modbusParity2"));
            parityComboBox.Items.Add((String)FindResource("modbusParity3"));
            parityComboBox.Items.Add((String)FindResource("modbusParity4"));
            parityComboBox.SelectedIndex = Support.Properties.Settings.Default.portParityIndex;

            connectButton.Content = (String)FindResource("modbusSettingOkButton");
            updateButton.Content = (String)FindResource("modbusSettingUpdateButton");

            // Disconnect is enabled only if the port was already open when the window was built;
            // this state is not refreshed later.
            if (modbusComms.IsPortOpen())
            {
                disconnectButton.IsEnabled = true;
            }
            else
            {
                disconnectButton.IsEnabled = false;
            }


            connectButton.Click += OnConnectButtonClicked;
            updateButton.Click += OnUpdateButtonClicked;
            disconnectButton.Click += OnDisconnectButtonClicked;
        }

        private void OnConnectButtonClicked(Object sender, RoutedEventArgs e)
        {

            String commPort = (String)portComboBox.SelectedValue;

            // Settings are saved after SetModbusComms even if the port failed to open, so the same
            // choices come back next time.
            modbusComms.SetModbusComms(commPort,
                baudrateComboBox.SelectedIndex,
                parityComboBox.SelectedIndex);

            Support.Properties.Settings.Default.portName = (String)portComboBox.SelectedValue;
            Support.Properties.Settings.Default.portBaudrateIndex = baudrateComboBox.SelectedIndex;
            Support.Properties.Settings.Default.portParityIndex = parityComboBox.SelectedIndex;
            Support.Properties.Settings.Default.Save();

            this.Close();
        }

        private void OnUpdateButtonClicked(Object sender, RoutedEventArgs e)
        {
            UpdateCommsPorts();
        }

        private void OnDisconnectButtonClicked(Object sender, RoutedEventArgs e)
        {
            modbusComms.ClosePort();
            this.Close();
        }

        /// <summary>
        /// Orders ports by the number after their first three characters: each number from 1 to 254
        /// adds the first matching name, and names numbered 255 or more follow in their original
        /// order, so COM10, COM3 become COM3, COM10. A suffix that is not a 16-bit number makes
        /// Convert.ToInt16 throw; the catch keeps the names added so far and leaves the Connect
        /// button as it was.
        /// </summary>
        private void UpdateCommsPorts()
        {
            portComboBox.Items.Clear();

            try
            {
                modbusComms.UpdateSerialPortList();

                List<String> portNames = modbusComms.PortNames;

                for (UInt16 i = 1; i < 255; i++)
                {
                    foreach(String pname in portNames)
                    {
                        if(Convert.ToInt16(pname.Substring(3, pname.Length - 3)) == i)
                        {
                            portComboBox.Items.Add(pname);
                            break;
                        }
                    }
                }
                foreach (String pname in portNames)
                {
                    if (Convert.ToInt16(pname.Substring(3, pname.Length - 3)) >= 255)
                    {
                        portComboBox.Items.Add(pname);
                    }
                }

                if (portComboBox.Items.Count > 0)
                {
                    // A saved name that is still listed is reselected, a missing one falls back to
                    // the first port, and a null saved name leaves the selection empty.
                    if (Support.Properties.Settings.Default.portName != null)
                    {
                        if (portComboBox.Items.Contains(Support.Properties.Settings.Default.portName))
                        {
                            portComboBox.SelectedItem = Support.Properties.Settings.Default.portName;
                        }
                        else
                        {
                            portComboBox.SelectedIndex = 0;
                        }
                    }

                    connectButton.IsEnabled = true;
                }
                else
                {
                    connectButton.IsEnabled = false;
                }
            } catch
            {                
            }

        }
    }



}
