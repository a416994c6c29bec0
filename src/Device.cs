/*
 * Represents one bus device as a grid row: each display property stores its value and writes it
 * into a fixed cell, so the row shows the new state at once. Cell 0 holds the address, 1 a code
 * string, 2 and 3 temperature and humidity, 4 the LED and 5 to 8 four relays. FillProperties
 * resets the readings, and Code must run after Type, HW_Version and SerialNo are set.
 */
using System;
using System.Windows.Forms;

namespace MASTER
{
    class Device : DataGridViewRow
    {
        private byte address;
        private Board type;
        private DeviceVersion hw_version;
        private ushort serialNo;
        private byte sw_version;
        private float temperature;
        private float humidity;
        private bool led;
        private bool relay1;
        private bool relay2;
        private bool relay3;
        private bool relay4;



        /// <summary>
        /// Setters that write a cell need the row to already hold a cell at that index, or the
        /// Cells indexer throws.
        /// </summary>
        public byte Address
        {
            get { return address; }
            set
            {
                address = value;
                this.Cells[0].Value = value;
            }
        }

        /// <summary>
        /// Type, HW_Version, SerialNo and SW_version only store values; the first three reach the
        /// grid through Code, and SW_version is never shown by this class.
        /// </summary>
        public Board Type
        {
            get { return type; }
            set 
            { type = value; }
        }

        public DeviceVersion HW_Version
        {
            get { return hw_version; }
            set { hw_version = value; }
        }

        public ushort SerialNo
        {
            get { return serialNo; }
            set { serialNo = value; }
        }

        public byte SW_version
        {
            get { return sw_version; }
            set { sw_version = value; }
        }

        public float Temperature
        {
            get { return temperature; }
            set
            {
                temperature = value;
                this.Cells[2].Value = temperature;
            }
        }

        public float Humidity
        {
            get { return humidity; }
            set
            {
                humidity = value;
                this.Cells[3].Value = humidity;
            }
        }

        /// <summary>
        /// Booleans are shown as the text On or Off.
        /// </summary>
        public bool Led
        {
            get { return led; }
            set
            {
                led = value;
                this.Cells[4].Value = (led == true) ? "On" : "Off";
            }
        }

        public bool Relay1
        {
            get { return relay1; }
            set
            {
                relay1 = value;
                this.Cells[5].Value = (relay1 == true) ? "On" : "Off";
            }
        }

        public bool Relay2
        {
            get { return relay2; }
            set
            {
                relay2 = value;
                this.Cells[6].Value = (relay2 == true) ? "On" : "Off";
            }
        }

        public bool Relay3
        {
            get { return relay3; }
            set
            {
                relay3 = value;
                this.Cells[7].Value = (relay3 == true) ? "On" : "Off";
            }
        }

        public bool Relay4
        {
            get { return relay4; }
            set
            {
                relay4 = value;
                this.Cells[8].Value = (relay4 == true) ? "On" : "Off";
            }
        }


        public Device()
        {
            // Rows of this type cannot be resized by the user.
            this.Resizable = DataGridViewTriState.False;
        }

        public void FillProperties(byte address)
        {
            
            this.Address = address;

            this.Temperature = 0;
            this.Humidity = 0;
            this.Led = false;
        }

        public void Code()
        {
            // Builds the label from the enum names and the serial number; for example, EK_0004, AB
            // and 1234 give EK_0004_AB_1234.
            this.Cells[1].Value = Type.ToString() + "_" + HW_Version.ToString() + "_" + SerialNo.ToString();

            // Only EK_0004 gets its relay cells set to Off; for other boards cells 5 to 8 keep
            // whatever they held.
            if (this.Type == Board.EK_0004)
            {
                this.Relay1 = false;
                this.Relay2 = false;
                this.Relay3 = false;
                this.Relay4 = false;
            }
        }
    }
}
