/*
 * Runs each test against a Python script started with port 0 and a temporary tty path; the
 * script's first output line names the host:port to use. The form is shown and opened over Telnet
 * before every test. Helpers set controls by name, click buttons and read back the status label
 * and grid cell values. Wrap swaps the form's private connection for a wrapper that counts writes
 * and corrupts chosen replies.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MASTER;
using Xunit;

// Drives Form1's controls against the stand-in bus of stubs/boards.py, opened over Telnet.
public class FormTests : IDisposable
{
    private readonly string tty = Path.GetTempFileName();
    private readonly Process bus;
    private readonly Form1 form = new Form1();

    public FormTests()
    {
        string script = AppDomain.CurrentDomain.BaseDirectory + "/../../../../stubs/boards.py";
        bus = Process.Start(new ProcessStartInfo("python3", script + " --port 0 --tty " + tty)
        { UseShellExecute = false, RedirectStandardOutput = true });
        string address = bus.StandardOutput.ReadLine().Substring("bus on ".Length);
        // The second line is read and dropped, so tests begin only after the script has printed
        // it.
        bus.StandardOutput.ReadLine();
        form.Show();
        Open(ConnectionType.Telnet, address);
    }

    public void Dispose()
    {
        form.Dispose();
        bus.Kill();
        File.Delete(tty);
    }

    private T Find<T>(string name) where T : Control => (T)form.Controls.Find(name, true)[0];

    private string Status => Find<Label>("lblStatus").Text;

    private DataGridView Grid => Find<DataGridView>("dgvDevices");

    private object[] Row(int row) => Grid.Rows[row].Cells.Cast<DataGridViewCell>().Select(cell => cell.Value).ToArray();

    private void Open(ConnectionType type, string address)
    {
        Find<ComboBox>("cbConnection").SelectedItem = type;
        Find<TextBox>("tbAddress").Text = address;
        Click("btnOpen");
    }

    private void Click(string button) => Find<Button>(button).PerformClick();

    private void Scan() => Click("btnScan");

    private string Send(int row, CommandList command, string data = "")
    {
        // The grid selects full rows, so setting the current cell selects row `row`, which is what
        // btnSend_Click reads.
        Grid.CurrentCell = Grid.Rows[row].Cells[0];
        Find<ComboBox>("cbCommand").SelectedItem = command;
        Find<TextBox>("tbData").Text = data;
        Click("btnSend");
        return Status;
    }

    // Wraps the open connection in one that spoils the CRC of the first replies it reads.
    private Spoiling Wrap(int spoil)
    {
        FieldInfo field = typeof(Form1).GetField("connection", BindingFlags.NonPublic | BindingFlags.Instance);
        Spoiling wrapper = new Spoiling { Inner = (IConnection)field.GetValue(form), Spoil = spoil };
        // A second Wrap wraps the previous wrapper, which passes replies through once its count is
        // used up; Writes counts only on the newest wrapper.
        field.SetValue(form, wrapper);
        return wrapper;
    }

    private class Spoiling : IConnection
    {
        public IConnection Inner;
        public int Spoil, Writes;
        public string RemoteAddress { get; set; }

        public void PacketWrite(byte[] mPacketBuf, int length)
        {
            Writes++;
            Inner.PacketWrite(mPacketBuf, length);
        }

        public int PacketRead(byte[] sPacketBuf)
        {
            int count = Inner.PacketRead(sPacketBuf);
            // Spoil is tested before it drops, so Spoil = 1 alters only the first reply and later
            // reads pass unchanged.
            sPacketBuf[count - 1] ^= (byte)(Spoil-- > 0 ? 0xFF : 0);
            return count;
        }

        public void Open() { }
        public void Close() { }
    }

    [Fact]
    public void ScanOverTelnetFindsTheBoards()
    {
        Scan();
        Assert.Equal("3 boards found", Status);
        // Row 0 is address 1; the LED and relay columns read Off before any status has been asked
        // for.
        Assert.Equal(new object[] { (byte)1, "EK_0004_AB_17", 0f, 0f, "Off", "Off", "Off", "Off", "Off" }, Row(0));
    }

    [Fact]
    public void ScanOverSerialFindsTheBoards()
    {
        // Open toggles, so this first click closes the Telnet connection made by the constructor.
        Click("btnOpen");
        Open(ConnectionType.Serial, tty);
        Scan();
        Assert.Equal("3 boards found", Status);
    }

    [Fact]
    public void OpeningWhereNothingListensLeavesTheConnectionClosed()
    {
        Click("btnOpen");
        Open(ConnectionType.Telnet, "localhost:1");
        Assert.StartsWith("Cannot open", Status);
        // The failed open left no connection, so Scan only reports that.
        Scan();
        Assert.Equal("No open connection", Status);
    }

    [Fact]
    public void StatusShowsTheLedAndOnlyEK_0004sRelays()
    {
        Scan();
        Send(0, CommandList.SetRelay3, "1");
        Send(1, CommandList.SetLED, "1");
        // A new scan rebuilds the rows, so the values checked next come from StatusCtrl alone.
        Scan();
        Assert.Equal("Board 1, StatusCtrl: acknowledged", Send(0, CommandList.StatusCtrl));
        Assert.Equal(new object[] { "Off", "Off", "Off", "On", "Off" }, Row(0).Skip(4));
        Send(1, CommandList.StatusCtrl);
        // The second board is not an EK_0004, so its relay cells stay null.
        Assert.Equal(new object[] { "On", null, null, null, null }, Row(1).Skip(4));
    }

    [Fact]
    public void LedIsSetAndToggled()
    {
        Scan();
        Send(2, CommandList.SetLED, "1");
        Assert.Equal("On", Row(2)[4]);
        Send(2, CommandList.ToggleLED);
        Assert.Equal("Off", Row(2)[4]);
    }

    [Fact]
    public void RelaysAreSetAndToggledOnlyOnEK_0004()
    {
        Scan();
        Send(0, CommandList.SetRelay1, "1");
        Send(0, CommandList.ToggleRelay4);
        Assert.Equal(new object[] { "On", "Off", "Off", "On" }, Row(0).Skip(5));
        // The second board refuses relay commands, and a refused reply leaves its row unchanged.
        Assert.Equal("Board 2, SetRelay1: not acknowledged", Send(1, CommandList.SetRelay1, "1"));
        Assert.Null(Row(1)[5]);
    }

    [Fact]
    public void TemperatureAndHumidityAreReadAndSet()
    {
        Scan();
        Send(0, CommandList.ReadTemp);
        Send(0, CommandList.ReadHum);
        Assert.Equal(new object[] { 21.5f, 40f }, Row(0).Skip(2).Take(2));
        // Sent as tenths in two bytes; the row then shows the value the board returns.
        Send(0, CommandList.SetTemp, "-3.5");
        Send(0, CommandList.SetHum, "55.5");
        Assert.Equal(new object[] { -3.5f, 55.5f }, Row(0).Skip(2).Take(2));
    }

    [Fact]
    public void AProgrammedBoardAnswersAtItsNewAddress()
    {
        Scan();
        Send(1, CommandList.AddrProg, "9");
        // The row keeps its place but now targets address 9.
        Assert.Equal("Board 9, ReadTemp: acknowledged", Send(1, CommandList.ReadTemp));
    }

    [Fact]
    public void SerialSettingIsAcknowledged()
    {
        Scan();
        Assert.Equal("Board 1, ConfigSerial: acknowledged", Send(0, CommandList.ConfigSerial, "3"));
    }

    [Fact]
    public void ABadCrcIsAskedForAgainThreeTriesInAll()
    {
        Scan();
        Spoiling wrapper = Wrap(1);
        Assert.Equal("Board 1, SetTemp: acknowledged", Send(0, CommandList.SetTemp, "30"));
        // One spoiled reply costs one SendAgain: two writes in all, and the SetTemp value still
        // lands.
        Assert.Equal(new object[] { 30f, 2 }, new object[] { Row(0)[2], wrapper.Writes });
        wrapper = Wrap(3);
        // Three spoiled replies use up the tries, and the form reports no answer.
        Assert.Equal("Board 1, ToggleLED: no answer", Send(0, CommandList.ToggleLED));
        Assert.Equal(3, wrapper.Writes);
    }

    [Fact]
    public void InvalidDataOrNoSelectedBoardSendsNothing()
    {
        Scan();
        // A wrapper that spoils nothing just counts writes, showing that nothing reached the bus.
        Spoiling wrapper = Wrap(0);
        Assert.Equal("Invalid data for SetTemp: warm", Send(0, CommandList.SetTemp, "warm"));
        // 256 does not fit in a byte.
        Assert.StartsWith("Invalid data", Send(0, CommandList.SetLED, "256"));
        Grid.ClearSelection();
        Click("btnSend");
        Assert.Equal("No board selected", Status);
        Assert.Equal(0, wrapper.Writes);
    }
}
