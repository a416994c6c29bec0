using System.Drawing;
using System.Windows.Forms;

namespace MASTER
{
    partial class Form1
    {
        private void InitializeComponent()
        {
            this.cbConnection = new ComboBox();
            this.tbAddress = new TextBox();
            this.btnOpen = new Button();
            this.btnScan = new Button();
            this.cbCommand = new ComboBox();
            this.tbData = new TextBox();
            this.btnSend = new Button();
            this.dgvDevices = new DataGridView();
            this.lblStatus = new Label();
            this.cbConnection.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbConnection.Location = new Point(12, 12);
            this.cbConnection.Name = "cbConnection";
            this.cbConnection.Size = new Size(90, 21);
            this.tbAddress.Location = new Point(108, 12);
            this.tbAddress.Name = "tbAddress";
            this.tbAddress.Size = new Size(150, 20);
            this.btnOpen.Location = new Point(264, 10);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Text = "Open";
            this.btnOpen.Click += this.btnOpen_Click;
            this.btnScan.Location = new Point(345, 10);
            this.btnScan.Name = "btnScan";
            this.btnScan.Text = "Scan";
            this.btnScan.Click += this.btnScan_Click;
            this.cbCommand.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbCommand.Location = new Point(12, 41);
            this.cbCommand.Name = "cbCommand";
            this.tbData.Location = new Point(138, 41);
            this.tbData.Name = "tbData";
            this.tbData.Size = new Size(80, 20);
            this.btnSend.Location = new Point(224, 39);
            this.btnSend.Name = "btnSend";
            this.btnSend.Text = "Send";
            this.btnSend.Click += this.btnSend_Click;
            this.dgvDevices.AllowUserToAddRows = false;
            this.dgvDevices.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dgvDevices.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgvDevices.Columns.Add("Address", "Address");
            this.dgvDevices.Columns.Add("Code", "Code");
            this.dgvDevices.Columns.Add("Temperature", "Temperature");
            this.dgvDevices.Columns.Add("Humidity", "Humidity");
            this.dgvDevices.Columns.Add("Led", "LED");
            this.dgvDevices.Columns.Add("Relay1", "Relay 1");
            this.dgvDevices.Columns.Add("Relay2", "Relay 2");
            this.dgvDevices.Columns.Add("Relay3", "Relay 3");
            this.dgvDevices.Columns.Add("Relay4", "Relay 4");
            this.dgvDevices.Location = new Point(12, 70);
            this.dgvDevices.MultiSelect = false;
            this.dgvDevices.Name = "dgvDevices";
            this.dgvDevices.ReadOnly = true;
            this.dgvDevices.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvDevices.Size = new Size(600, 250);
            this.lblStatus.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new Point(12, 330);
            this.lblStatus.Name = "lblStatus";
            this.ClientSize = new Size(624, 355);
            this.Controls.AddRange(new Control[] { this.cbConnection, this.tbAddress, this.btnOpen, this.btnScan,
                this.cbCommand, this.tbData, this.btnSend, this.dgvDevices, this.lblStatus });
            this.Text = "MASTER";
        }

        private ComboBox cbConnection;
        private TextBox tbAddress;
        private Button btnOpen;
        private Button btnScan;
        private ComboBox cbCommand;
        private TextBox tbData;
        private Button btnSend;
        private DataGridView dgvDevices;
        private Label lblStatus;
    }
}
