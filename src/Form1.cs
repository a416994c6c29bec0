/*
 * Drives a master on a bus of addressed boards from a form. Open builds a serial or TCP connection
 * and stores it in the connection field. Scan probes addresses 1 to 32 and adds a grid row for
 * each board that acknowledges, and Send issues the chosen command to the selected row. Every
 * request goes through Exchange, which frames and checksums a packet and checks the reply's CRC.
 * Send then copies the reply's fields into the board's row according to the command, and until a
 * connection is open, Scan and Send only set the status label.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace MASTER
{
    public partial class Form1 : Form
    {
        // Short, so that a scan of absent addresses stays quick.
        private const int ReadTimeout = 100;

        /// <summary>
        /// Null while closed and set only after Open succeeds; every button handler checks it
        /// before touching the bus.
        /// </summary>
        private IConnection connection;
        private Crc16 crc = new Crc16();

        public Form1()
        {
            InitializeComponent();
            cbConnection.DataSource = Enum.GetValues(typeof(ConnectionType));
            cbCommand.DataSource = Enum.GetValues(typeof(CommandList));
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            // The button toggles: with a connection already open, a click closes it and restores
            // the Open caption.
            if (connection != null)
            {
                connection.Close();
                connection = null;
                btnOpen.Text = "Open";
                lblStatus.Text = "Closed";
                return;
            }
            IConnection opened = ((ConnectionType)cbConnection.SelectedItem == ConnectionType.Serial)
                ? (IConnection)new RS485(new SerialPort { ReadTimeout = ReadTimeout })
                : new Telnet(ReadTimeout);
            // If Open throws, the field stays null, so the half-made connection is never used.
            try
            {
                opened.RemoteAddress = tbAddress.Text;
                opened.Open();
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Cannot open: " + ex.Message;
                return;
            }
            connection = opened;
            btnOpen.Text = "Close";
            lblStatus.Text = "Opened " + tbAddress.Text;
        }

        private void btnScan_Click(object sender, EventArgs e)
        {
            if (connection == null)
            {
                lblStatus.Text = "No open connection";
                return;
            }
            // Rows are rebuilt from scratch, so values shown earlier are dropped.
            dgvDevices.Rows.Clear();
            // Each address gets one AddrCtrl probe; over Telnet a silent address costs one 100 ms
            // timeout, about 3.2 s for 32.
            for (byte address = 1; address <= 32; address++)
            {
                SlavePacket sPacket = Exchange(address, CommandList.AddrCtrl, new byte[0]);
                if (sPacket == null || sPacket.Alarm != (byte)AlarmList.ACK)
                {
                    continue;
                }
                Device device = new Device();
                device.CreateCells(dgvDevices);
                device.FillProperties(address);
                // Its outcome is not checked, so a board that fails SerNoCtrl still gets a row.
                Send(device, CommandList.SerNoCtrl, new byte[0]);
                dgvDevices.Rows.Add(device);
            }
            lblStatus.Text = dgvDevices.Rows.Count + " boards found";
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            if (connection == null || dgvDevices.SelectedRows.Count == 0)
            {
                lblStatus.Text = (connection == null) ? "No open connection" : "No board selected";
                return;
            }
            Device device = (Device)dgvDevices.SelectedRows[0];
            CommandList command = (CommandList)cbCommand.SelectedItem;
            byte[] data = ParseData(command, tbData.Text.Trim());
            if (data == null)
            {
                lblStatus.Text = "Invalid data for " + command + ": " + tbData.Text;
                return;
            }
            lblStatus.Text = "Board " + device.Address + ", " + command + ": " + Send(device, command, data);
        }

        // Signed tenths in two bytes for SetTemp and SetHum, else one byte; null for a wrong number.
        private static byte[] ParseData(CommandList command, string text)
        {
            if (text.Length == 0)
            {
                return new byte[0];
            }
            if (command == CommandList.SetTemp || command == CommandList.SetHum)
            {
                decimal value;
                // The range check uses the unrounded tenths: 3276.7 passes, while 3276.8 (32768
                // tenths) is rejected.
                if (!decimal.TryParse(text, out value) || Math.Abs(value * 10) > short.MaxValue)
                {
                    return null;
                }
                // Example: "-3.5" gives -35, which is 0xFFDD and is sent high byte first as 0xFF,
                // 0xDD. Decimal Math.Round takes halves to even, so 21.45 becomes 214.
                short tenths = (short)Math.Round(value * 10);
                return new byte[] { (byte)(tenths >> 8), (byte)tenths };
            }
            byte number;
            // Other commands take one byte from 0 to 255, so "256" or "-1" gives null.
            return byte.TryParse(text, out number) ? new byte[] { number } : null;
        }

        // Shows an acknowledged reply in the board's row; returns the outcome.
        private string Send(Device device, CommandList command, byte[] data)
        {
            SlavePacket sPacket = Exchange(device.Address, command, data);
            if (sPacket == null || sPacket.Alarm != (byte)AlarmList.ACK)
            {
                return (sPacket == null) ? "no answer" : "not acknowledged";
            }
            byte[] reply = sPacket.Data;
            switch (command)
            {
                case CommandList.AddrProg:
                    // The new address is adopted only after the board acknowledges, and later
                    // sends then target it.
                    device.Address = data[0];
                    break;
                case CommandList.SerNoCtrl:
                    // Reply layout: board type, hardware version, a big-endian serial number in
                    // bytes 2 and 3, then the software version.
                    device.Type = (Board)reply[0];
                    device.HW_Version = (DeviceVersion)reply[1];
                    device.SerialNo = (ushort)(reply[2] << 8 | reply[3]);
                    device.SW_version = reply[4];
                    device.Code();
                    break;
                case CommandList.StatusCtrl:
                    // One status byte: bit 0 is the LED and bits 1 to 4 are relays 1 to 4, read
                    // only for EK_0004; other boards keep their relay fields as they were.
                    // Example: 0x09 turns on the LED and relay 3.
                    device.Led = (reply[0] & 0x01) != 0;
                    if (device.Type == Board.EK_0004)
                    {
                        device.Relay1 = (reply[0] & 0x02) != 0;
                        device.Relay2 = (reply[0] & 0x04) != 0;
                        device.Relay3 = (reply[0] & 0x08) != 0;
                        device.Relay4 = (reply[0] & 0x10) != 0;
                    }
                    break;
                case CommandList.SetLED:
                case CommandList.ToggleLED:
                    device.Led = reply[0] != 0;
                    break;
                case CommandList.SetRelay1:
                case CommandList.ToggleRelay1:
                    device.Relay1 = reply[0] != 0;
                    break;
                case CommandList.SetRelay2:
                case CommandList.ToggleRelay2:
                    device.Relay2 = reply[0] != 0;
                    break;
                case CommandList.SetRelay3:
                case CommandList.ToggleRelay3:
                    device.Relay3 = reply[0] != 0;
                    break;
                case CommandList.SetRelay4:
                case CommandList.ToggleRelay4:
                    device.Relay4 = reply[0] != 0;
                    break;
                case CommandList.ReadTemp:
                case CommandList.SetTemp:
                    // Two signed big-endian bytes in tenths: 0x00, 0xD7 is 215, shown as 21.5.
                    device.Temperature = (short)(reply[0] << 8 | reply[1]) / 10f;
                    break;
                case CommandList.ReadHum:
                case CommandList.SetHum:
                    device.Humidity = (short)(reply[0] << 8 | reply[1]) / 10f;
                    break;
            }
            return "acknowledged";
        }

        // A reply with a bad CRC is asked for again with SendAgain, three tries in all; null for no answer.
        private SlavePacket Exchange(byte address, CommandList command, byte[] data)
        {
            MasterPacket mPacket = new MasterPacket();
            mPacket.Address = address;
            mPacket.Command = command;
            mPacket.Data = data;
            for (int tries = 0; tries < 3; tries++)
            {
                // Recomputed on each try because the command and data change after a failure; it
                // covers Length + 4 bytes, and the write sends two bytes more.
                mPacket.CRC = crc.ComputeChecksum(mPacket.Buffer, mPacket.Length + 4);
                connection.PacketWrite(mPacket.Buffer, mPacket.Length + 6);
                SlavePacket sPacket = new SlavePacket();
                // No reply ends the exchange at once without a retry, so a silent address costs
                // only one timeout.
                if (connection.PacketRead(sPacket.Buffer) == 0)
                {
                    return null;
                }
                sPacket.SetProperties();
                // The reply CRC covers Length + 3 bytes; after three mismatches the loop ends and
                // null is reported as no answer.
                if (sPacket.CRC == crc.ComputeChecksum(sPacket.Buffer, sPacket.Length + 3))
                {
                    return sPacket;
                }
                // Later tries carry SendAgain with no data instead of the original command, so a
                // set or toggle is not sent a second time.
                mPacket.Command = CommandList.SendAgain;
                mPacket.Data = new byte[0];
            }
            return null;
        }
    }
}
