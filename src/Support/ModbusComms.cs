/*
 * Drives a serial link to an inverter using fixed-length request and reply frames. SetModbusComms
 * builds and opens the shared serialPort from list indexes. The frame-exchanging read and write
 * methods fill an 8-byte request that starts with 0xAC and ends with a checksum from CalcCRC, and
 * WriteMessageToInverter sends it up to a retry count. ReceiveMessageFromInverter collects a reply
 * of the caller's expected length and accepts it only when its trailing checksum matches, after
 * which callers check echoed header bytes and decode fields at fixed offsets. SetModbusComms must
 * run before any exchange, or requests report no reply.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Pelleren.Support
{


    

    public class ModbusComms
    {
        /// <summary>
        /// Retry counts are passed to WriteMessageToInverter as the maximum number of send
        /// attempts; each attempt waits up to 200 ms for a reply, so RetryTimesNormal bounds a
        /// failed exchange at roughly one second of waiting.
        /// </summary>
        internal const int RetryTimesNormal = 5;
        internal const int RetryTimesLess = 3;
        internal const int RetryTimesMore = 10;

        /// <summary>
        /// Shared by every exchange and replaced on each SetModbusComms call; it is also the object
        /// locked to serialize sends and receives.
        /// </summary>
        protected SerialPort serialPort;

        /// <summary>
        /// Writes a frame to the debug output with a UTC timestamp and a direction tag; the bytes
        /// are rendered as UTF-8 text, not as hex.
        /// </summary>
        public static void PrintMsg(byte[] msg, bool isSend)
        {
            Debug.WriteLine(DateTime.UtcNow.ToString("MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " +
                (isSend ? "Send=> " : "receive=> ") + Encoding.UTF8.GetString(msg));
        }
        #region 变量定义
        /// <summary>
        /// Indexed by the baud-rate selection index in SetModbusComms, so its order must match the
        /// setup dialog's baud list; for example, index 2 gives 38400.
        /// </summary>
        public int[] CommsBaudrate = { 9600, 19200, 38400, 57600, 115200 };

        /// <summary>
        /// Lookup table for CalcCRC, indexed by the low byte of the running checksum XORed with the
        /// next message byte, so any index from 0 to 255 can be read.
        /// </summary>
        internal ushort[] crc16Table = {
            0,49600,33217,16385,451,49155,32770,16834,454,49158,32775,
            16839,5,49605,33220,16388,460,49164,32781,16845,15,49615,33230,
            16398,10,49610,33227,16395,457,49161,32776,16840,472,49176,32793,
            16857,27,49627,33242,16410,30,49630,33247,16415,477,49181,32796,
            16860,20,49620,33237,16405,471,49175,32790,16854,466,49170,32787,
            16851,17,49617,33232,16400,496,49200,32817,16881,51,49651,33266,
            16434,54,49654,33271,16439,501,49205,32820,16884,60,49660,33277,
            16445,511,49215,32830,16894,506,49210,32827,16891,57,49657,33272,
            16440,40,49640,33257,16425,491,49195,32810,16874,494,49198,32815,
            16879,45,49645,33260,16428,484,49188,32805,16869,39,49639,33254,
            16422,34,49634,33251,16419,481,49185,32800,16864,416,49248,32865,
            16801,99,49571,33186,16482,102,49574,33191,16487,421,49253,32868,
            16804,108,49580,33197,16493,431,49263,32878,16814,426,49258,32875,
            16811,105,49577,33192,16488,120,49592,33209,16505,443,49275,32890,
            16826,446,49278,32895,16831,125,49597,33212,16508,436,49268,32885,
            16821,119,49591,33206,16502,114,49586,33203,16499,433,49265,32880,
            16816,80,49552,33169,16465,403,49235,32850,16786,406,49238,32855,
            16791,85,49557,33172,16468,412,49244,32861,16797,95,49567,33182,
            16478,90,49562,33179,16475,409,49241,32856,16792,392,49224,32841,
            16777,75,49547,33162,16458,78,49550,33167,16463,397,49229,32844,
            16780,68,49540,33157,16453,391,49223,32838,16774,386,49218,32835,
            16771,65,49537,33152,16448
        };
        #endregion

        public ModbusComms()
        {
        }
        /// <summary>
        /// NO_ERR is an alias of OK, both 0; the exchange methods report OK, an error reply
        /// (ERR_MSG), an unexpected reply (FAULT_RLY), no reply (NO_RLY) or a port that cannot be
        /// opened (LOSS_COMMS).
        /// </summary>
        public enum CommStatus : int { OK = 0, NO_ERR = OK, ERR_MSG, FAULT_RLY, NO_RLY, LOSS_COMMS }
        /// <summary>
        /// WriteParameter casts the device's error byte straight to this enum, so the ordinals 0 to
        /// 7 must match the device's codes; for example, a byte of 3 reads as CRC_ERR.
        /// </summary>
        public enum CommErrMsg : int
        {
            NO_ERR = 0,
            PASSWORD_ERR,
            CMD_ERR,
            CRC_ERR,
            ADDR_ERR,
            PARAM_ERR,
            PARAM_LOCK,
            SYS_LOCK
        }
        /// <summary>
        /// Both selections are indexes: portBaudrate picks from CommsBaudrate, and portParity picks
        /// both the parity and the stop bits. A failed Open is reported in a message box, and
        /// serialPort still holds the new unopened port, which WriteMessageToInverter tries to open
        /// again.
        /// </summary>
        public void SetModbusComms(string port, int portBaudrate, int portParity)
        {
            serialPort = new SerialPort(port);

            serialPort.BaudRate = CommsBaudrate[portBaudrate];

            serialPort.Parity = GetSelectedParity(portParity);

            // Stop bits follow the parity index rather than a separate setting: index 0 gives two
            // stop bits, and any other index gives one.
            serialPort.StopBits = GetSelectedStopBits(portParity);

            serialPort.DataBits = 8;

            try
            {
                if (!serialPort.IsOpen)
                {
                    serialPort.Open();
                }
            }catch
            {
                MessageBox.Show(Application.Current.MainWindow, (string)Application.Current.FindResource("portOpenFailed"));
            }
        }

        public SerialPort SerialPort
        {
            get
            {
                return serialPort;
            }
        }


        private int inverterAddr;

        public int InverterAddr
        {
            get
            {
                return inverterAddr;
            }
            set
            {
                inverterAddr = value;
            }
        }

        /// <summary>
        /// Null until UpdateSerialPortList first runs; each run replaces the list rather than
        /// editing it.
        /// </summary>
        private List<String> portNames;

        public List<String> PortNames
        {
            get
            {
                return portNames;
            }
        }

        /// <summary>
        /// Exceptions from Close are swallowed so that disconnecting does not throw to the UI.
        /// </summary>
        public void ClosePort()
        {
            try
            {
                if(serialPort != null)
                    serialPort.Close();
            }catch
            {
            }
        }

        public bool IsPortOpen()
        {
            try
            {
                if(serialPort != null)
                    return serialPort.IsOpen;
            }catch
            {
            }
            return false;
        }


        /// <summary>
        /// Keeps only names whose fourth character is a digit, such as COM3, and strips every
        /// non-digit after the third character, so COM1x2 becomes COM12 and COM7a becomes COM7. The
        /// setup dialog depends on this when it parses the part after the first three characters as
        /// a number.
        /// </summary>
        public void UpdateSerialPortList()
        {
            string[] ports = SerialPort.GetPortNames();
            List<String> name_list = new List<String>();

           
            for (int i = 0; i < ports.Length; ++i)
            {
                String pname = ports[i];
                //if port name like COM a b c
                if (char.IsDigit(pname[3]))
                {
                    //find the lease digital bit
                    for (int j = pname.Length - 1; j >= 3; --j)
                    {
                        //if this bit not digital
                        if(!char.IsDigit(pname[j]))
                        {
                            //and this bit is the last one
                            //split the last one
                            if (j == pname.Length - 1)
                            {
                                pname = pname.Substring(0, j);
                            }
                            else
                            {//this char is not the last. strig together
                                // A non-digit in the middle is cut out and the two sides are
                                // rejoined; the loop then continues below j, where the characters
                                // are unchanged.
                                pname = pname.Substring(0, j) + 
                                    pname.Substring(j + 1, pname.Length -1 - j);
                            }
                        }
                    }
                    name_list.Add(pname);
                }
            }
            
          
            portNames = name_list;
        }


        #region 私有方法定义



        /// <summary>
        /// Index 1 gives Even, 2 Odd, 4 Space and 5 Mark; index 0, index 3 and any other value fall
        /// to None.
        /// </summary>
        private Parity GetSelectedParity(int index)
        {
            switch (index)
            {
                case 1:
                    return Parity.Even;
                case 2:
                    return Parity.Odd;
                case 4:
                    return Parity.Space;
                case 5:
                    return Parity.Mark;
                case 0:
                default:
                    return Parity.None;
            }
        }

        private StopBits GetSelectedStopBits(int stopBits)
        {
            if (stopBits == 0)
            {
                return StopBits.Two;
            }
            else
                return StopBits.One;
        }
        #endregion

        #region 公共方法定义
        /// <summary>
        /// Builds the write frame: byte 0 is 0xAC, byte 1 is the command 0x42, and bytes 2 and 3
        /// are the index and group, each truncated to one byte. Bytes 4 and 5 hold the value low
        /// byte first, and bytes 6 and 7 hold the checksum low byte first; for value 0x1234, byte 4
        /// is 0x34 and byte 5 is 0x12.
        /// </summary>
        public CommStatus WriteParameter(int address, uint group, uint index
            , ushort value, out CommErrMsg errCode)
        {
            errCode = CommErrMsg.NO_ERR;
            byte[] msg = new byte[8];
            byte[] reply = new byte[8];

            msg[0] = 0xAC;
            msg[1] = 0x42;
            msg[2] = (byte)index;
            msg[3] = (byte)group;
            msg[4] = (byte)(value & 0xFF);
            msg[5] = (byte)(value >> 8);
             ushort crc = CalcCRC(msg, 6);
            msg[6] = (byte)(crc & 0xFF);
            msg[7] = (byte)(crc >> 8);

            // The status returned by WriteMessageToInverter is not used; only whether reply is
            // null decides the outcome, and any reply returned has already passed the checksum
            // test.
            WriteMessageToInverter(msg,8, RetryTimesNormal, out reply);
            
            if(reply != null)
            {
                // A reply that echoes the command, index and group counts as success. Otherwise,
                // 0xC2 in byte 1 with 0x80 in byte 3 marks an error reply whose byte 4 holds the
                // CommErrMsg code, and anything else is FAULT_RLY.
                if(msg[1] == reply[1] && msg[2] == reply[2] && msg[3] == reply[3])
                {
                    return CommStatus.OK;
                }
                else if(0xC2 == reply[1] && 0x80 == reply[3])
                {
                    errCode = (CommErrMsg) reply[4];
                    return CommStatus.ERR_MSG;
                }
                return CommStatus.FAULT_RLY;
            }

            return CommStatus.NO_RLY;
        }
        public CommStatus WriteMultipleParameters(int address, ushort[] data)
        {
            return CommStatus.OK;
        }

        /// <summary>
        /// Sends command 0x58 with the index, the group and zero data bytes, then expects a 16-byte
        /// reply. After the echoed header come five 16-bit fields at offsets 4, 6, 8, 10 and 12,
        /// read high byte first, with the checksum in bytes 14 and 15.
        /// </summary>
        public CommStatus ReadNormalParameter(uint group, uint index, out ParamProperty.ParamInfo value)
        {
            value = new ParamProperty.ParamInfo();
            byte[] msg = new byte[8];
            byte[] reply = new byte[16];

            msg[0] = 0xAC;
            msg[1] = 0x58;
            msg[2] = (byte)index;
            msg[3] = (byte)group;
            msg[4] = 0x00;
            msg[5] = 0x00;
            ushort crc = CalcCRC(msg, 6);
            msg[6] = (byte)(crc & 0xFF);
            msg[7] = (byte)(crc >> 8);


            WriteMessageToInverter(msg,16, RetryTimesNormal, out reply);

            if (reply != null)
            {
                if (msg[1] == reply[1] && msg[2] == reply[2] && msg[3] == reply[3])
                {
                    // DecodeMessageHL returns an unsigned value, so the stored ints range from 0
                    // to 65535 with no sign extension: bytes 0xFF 0xFE give 65534, not -2. A
                    // signed view comes only from the (short) cast in ParamProperty's text
                    // properties.
                    value.i16_paramMin = DecodeMessageHL(reply, 4);
                    value.i16_paramMax = DecodeMessageHL(reply, 6);
                    value.i16_paramDef = DecodeMessageHL(reply, 8);
                    value.u16_paramProperty = DecodeMessageHL(reply, 10);
                    value.i16_paramCurrent = DecodeMessageHL(reply, 12);
                    return CommStatus.OK;
                }

                return CommStatus.FAULT_RLY;
            }
            return CommStatus.NO_RLY;
        }

        /// <summary>
        /// Command 0x57 carries only the index, with a zero group byte, so the reply check compares
        /// just the command and index. The 10-byte reply holds the property at offset 4 and the
        /// current value at offset 6, both high byte first, with the checksum at 8 and 9.
        /// </summary>
        public CommStatus ReadUGroupParameter(uint index, out ParamProperty.ParamInfo value)
        {
            value = new ParamProperty.ParamInfo();
            byte[] msg = new byte[8];
            byte[] reply = new byte[10];

            msg[0] = 0xAC;
            msg[1] = 0x57;
            msg[2] = (byte)index;
            msg[3] = 0x00;
            msg[4] = 0x00;
            msg[5] = 0x00;
            ushort crc = CalcCRC(msg, 6);
            msg[6] = (byte)(crc & 0xFF);
            msg[7] = (byte)(crc >> 8);

            WriteMessageToInverter(msg,10,RetryTimesNormal, out reply);

            if (reply != null)
            {
                if (msg[1] == reply[1] && msg[2] == reply[2])
                {
                    value.u16_paramProperty = DecodeMessageHL(reply, 4);
                    value.i16_paramCurrent = DecodeMessageHL(reply, 6);
                    return CommStatus.OK;
                }

                return CommStatus.FAULT_RLY;
            }
            return CommStatus.NO_RLY;
        }

        public CommStatus ReadMultipleParameters(int address, int totalNumberToRead, out ushort[] readParameterValue)
        {
            readParameterValue = null;
            return CommStatus.OK;
        }
        public CommStatus ReadDriveStatus(int address, out int status, out int errorCode)
        {
            status = 0;
            errorCode = 0;
            return CommStatus.OK;
        }
        /// <summary>
        /// Byte 2 of the request is set to 37, matching the expected reply length, and the reply
        /// must echo it. Unlike the parameter reads, these fields are decoded low byte first, and
        /// the U0 group index is a single byte at offset 21.
        /// </summary>
        public CommStatus ReadDriveInfo(int address, out Inverter.InvertInfo infoMessage)
        {
            infoMessage = new Inverter.InvertInfo();
            byte[] msg = new byte[8];
            byte[] reply = new byte[37];

            msg[0] = 0xAC;
            msg[1] = 0x51;
            msg[2] = 37;
            msg[3] = 0x00;
            msg[4] = 0x00;
            msg[5] = 0x00;
            ushort crc = CalcCRC(msg, 6);
            msg[6] = (byte)(crc & 0xFF);
            msg[7] = (byte)(crc >> 8);

            WriteMessageToInverter(msg, 37, RetryTimesNormal, out reply);

            if(reply != null)
            {
                if(msg[1] ==reply[1] && msg[2] == reply[2])
                {
                    infoMessage.u16_ivtFamily = DecodeMessageLH(reply, 3);
                    infoMessage.u16_ivtVersion = DecodeMessageLH(reply, 5);
                    infoMessage.u16_ivtID = DecodeMessageLH(reply, 7);
                    infoMessage.u16_ivtParamGroupCount = DecodeMessageLH(reply, 18);
                    infoMessage.u16_ivtU0GroupIndex = reply[21];
                    infoMessage.u16_ivtDIAddr = DecodeMessageLH(reply, 31);
                    infoMessage.u16_ivtDOAddr = DecodeMessageLH(reply, 33);

                    return CommStatus.OK;
                }

                return CommStatus.FAULT_RLY;
            }

            return CommStatus.NO_RLY;
        }

        public CommStatus RunDrive(int address, out int errorCode)
        {
            errorCode = 0;
            return CommStatus.OK;
        }
        public CommStatus StopDrive(int address, out int errorCode)
        {
            errorCode = 0;
            return CommStatus.OK;
        }
        public CommStatus ResetDrive(int address, out int errorCode)
        {
            errorCode = 0;
            return CommStatus.OK;
        }
        public CommStatus DefaultDrive(int address, out int errorCode)
        {
            errorCode = 0;
            return CommStatus.OK;
        }
        public CommStatus SetDriveSpeed(int address, out int errCode)
        {
            errCode = 0;
            return CommStatus.OK;
        }
        #endregion

        #region 通信基本函数
        /// <summary>
        /// Returns NO_RLY with a message box when no port is configured, and LOSS_COMMS when the
        /// port cannot be opened. It returns OK with a copied reply on the first attempt whose
        /// frame passes the checksum, and NO_RLY when every attempt times out or an exception
        /// occurs. Reply is null in every case except OK.
        /// </summary>
        private CommStatus WriteMessageToInverter(byte[] CurCmd, int rlyLength, int retryTimes, out byte[] Reply)
        {
            try
            {
                if (serialPort == null)
                {
                    MessageBox.Show(Application.Current.MainWindow, (string)Application.Current.FindResource("portNotReady"));
                    Reply = null;
                    return CommStatus.NO_RLY;
                }
                else
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open();
                    }
                }
            }catch
            {
                Reply = null;
                return CommStatus.LOSS_COMMS;
            }


            if (!serialPort.IsOpen)
            {
                Reply = null;
                return CommStatus.LOSS_COMMS;
            }

            int retry = retryTimes;

            try
            {
                // The lock on serialPort serializes exchanges from different threads;
                // ReceiveMessageFromInverter locks the same object again, which the same thread
                // can do without blocking.
                lock (serialPort)
                {
                    try
                    {
                        // The thread runs at highest priority while waiting for bytes and is set
                        // back to Normal in the finally block, whatever its priority was before.
                        Thread.CurrentThread.Priority = ThreadPriority.Highest;
                        int count = 0;

                        while ((count++) < retry)
                        {
                            // Stale input, such as a late reply to an earlier attempt, is
                            // discarded before each send so it cannot be taken as the answer to
                            // this one.
                            serialPort.DiscardInBuffer();
                            serialPort.Write(CurCmd, 0, CurCmd.Length);
                            byte[] msg = ReceiveMessageFromInverter(rlyLength);
                            if (msg == null)
                            {
                                Reply = null;
                            }
                            else
                            {
                                Reply = new byte[msg.Length];
                                for (int i = 0; i < msg.Length; i++)
                                {
                                    Reply[i] = msg[i];
                                }

                                return CommStatus.OK; // get the response and output
                            }
                        }
                    }
                    catch
                    {
                        Reply = null;
                        return CommStatus.NO_RLY;
                    }
                    finally
                    {
                        Thread.CurrentThread.Priority = ThreadPriority.Normal;
                    }
                }

            }catch
            {
            }
            Reply = null;
            return CommStatus.NO_RLY;
        }

        /// <summary>
        /// Polls the port one byte at a time for up to 200 ms, measured with Environment.TickCount.
        /// Bytes are ignored until a start byte arrives; from then on exactly length bytes are
        /// collected, and the frame is returned if its last two bytes equal CalcCRC over the first
        /// length-2 bytes, low byte first. On a mismatch the collected bytes are dropped and the
        /// search for a start byte begins again. Returns null on timeout or on any exception.
        /// </summary>
        internal byte[] ReceiveMessageFromInverter(int length)
        {
            byte[] reply = new byte[length];

            bool isFrameBegin = false;
            bool isValidFrame = false;

            int currentTickCount = Environment.TickCount;
            int timeoutTickCount = currentTickCount + 200;
            int index = 0;
            // The character '¬' is U+00AC, so this matches a received byte 0xAC, the value every
            // request puts in byte 0.
            char specialHeadStart = '¬';
           
            try
            {
                lock (serialPort)
                {
                    // The second test ends the wait if TickCount wraps around and falls below the
                    // start value.
                    while (Environment.TickCount < timeoutTickCount && Environment.TickCount >= currentTickCount)
                    {
                        byte[] buffer = new byte[1];

                        if (serialPort.BytesToRead > 0 && (1 <= serialPort.Read(buffer, 0, 1)))
                        {
                            // Inside a frame every byte is stored, including any further 0xAC
                            // bytes, so a start byte is looked for only between frames.
                            if (isFrameBegin)
                            {
                                reply[index] = buffer[0];
                                index++;

                                if (index == length) //got to right message length
                                {
                                    isValidFrame = true;
                                }

                                if (isValidFrame)
                                {
                                    ushort crc = CalcCRC(reply, length - 2);
                                    if ((byte)(crc & 0xFF) == reply[index - 2] && (byte)(crc >> 8 & 0xFF) == reply[index - 1])
                                    {//check the crc code
                                        return reply;
                                    }
                                    else
                                    {
                                        isFrameBegin = false;
                                        isValidFrame = false;
                                        index = 0;
                                    }
                                }

                            }
                            else if (specialHeadStart == (char)buffer[0])
                            {
                                isFrameBegin = true;
                                reply[0] = buffer[0];
                                index = 1;
                            }
                        }
                    }
                     
                }
            }catch
            {
            }
            return null;
        }

        /// <summary>
        /// Low byte first: bytes 0x34 0x12 give 0x1234.
        /// </summary>
        internal ushort DecodeMessageLH(byte[] message, int start)
        {
            return (ushort)(message[start] + (message[start + 1] << 8));
        }
        /// <summary>
        /// High byte first: bytes 0x12 0x34 give 0x1234.
        /// </summary>
        internal ushort DecodeMessageHL(byte[] message, int start)
        {
            return (ushort)(message[start + 1] + (message[start] << 8));
        }
        /// <summary>
        /// Table-driven checksum over the first length bytes, starting from 0xFFFF. Each byte is
        /// XORed into the low byte of the running value to pick a table entry; the entry's low byte
        /// becomes the new high byte, and the new low byte is the entry XOR the old value, shifted
        /// right by 8. A length of 0 returns 0xFFFF, and frames carry the result low byte first.
        /// </summary>
        internal ushort CalcCRC(byte[] message, int length)
        {
            ushort crc = 0xffff;
            ushort crcByte;
            ushort index = 0;

            while (length > 0)
            {
                length--;
                crcByte = crc16Table[(crc ^ message[index]) & 0xff];
                index++;
                crc = (ushort)(((crcByte & 0xff) << 8) + ((crcByte ^ crc) >> 8));
            }
            return crc;
        }
        #endregion
    }
}
