/*
 * Holds two groups of inverters and keeps the serial port taken from a Modbus comms object when it
 * is built. Closing communication closes that port and clears the setup flag that IsCommsSetup
 * reports.
 */
using System.Collections.Generic;
using System.IO.Ports;
using Pelleren.Support;
using System.Windows;
using System.Windows.Threading;
using System;

namespace Pelleren.Support
{
    public class InverterList
    {
        public event InverterListChangedHandler InverterListChanged;

        public SerialPort serialPort;
        private int currentSelectedGroup = 1;
        /// <summary>
        /// Exactly two lists, at indexes 0 and 1, are created in the constructor, so any other
        /// group index is out of range.
        /// </summary>
        private List<Inverter>[] inverterList;

        private bool isCommsSetup;
        public bool IsCommsSetup { get { return isCommsSetup; } }

        public int CurrentSelectedGroup { get => currentSelectedGroup; set => currentSelectedGroup = value; }

        public InverterList(ModbusComms modbusComms)
        {
            inverterList = new List<Inverter>[2];
            inverterList[0] = new List<Inverter>();
            inverterList[1] = new List<Inverter>();
            // The port is read once here, so later changes to the comms object's property are not
            // seen.
            serialPort = modbusComms.SerialPort;
        }

        ~InverterList()
        {
        }

        public void CloseCommunication()
        {
            // This throws if the port read in the constructor was null.
            serialPort.Close();
            isCommsSetup = false;
        }

        private Inverter CreateDriveInstance(int code, int address)
        {
            return null;
        }

        public Inverter ReadParamFromInverter(int address, IProgressBar feedback)
        {
            return null;
        }
    }
}
