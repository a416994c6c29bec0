/*
 * Names the byte codes used on the wire for commands, slave alarms, board kinds and hardware
 * versions, plus two connection kinds.
 */
namespace MASTER
{
    enum CommandList
    {
        AddrCtrl = 0x01,
        AddrProg = 0x02,
        SerNoCtrl = 0x03,
        StatusCtrl = 0x04,
        ConfigSerial = 0x05,
        /// <summary>
        /// Codes from 0x80 up act on outputs and sensors; each output has a set code followed by a
        /// toggle code one higher.
        /// </summary>
        SetLED = 0x80,
        ToggleLED = 0x81,
        SetRelay1 = 0x82,
        ToggleRelay1 = 0x83,
        SetRelay2 = 0x84,
        ToggleRelay2 = 0x85,
        SetRelay3 = 0x86,
        ToggleRelay3 = 0x87,
        SetRelay4 = 0x88,
        ToggleRelay4 = 0x89,
        ReadTemp = 0x90,
        SetTemp = 0x91,
        ReadHum = 0x92,
        SetHum = 0x93,
        SendAgain = 0xFF
    }

    enum AlarmList
    { ACK = 0x01 }

    enum Board
    {
        EK_0001 = 0x01,
        EK_0002 = 0x02,
        EK_0003 = 0x03,
        EK_0004 = 0x04,
        EK_0005 = 0x05,
        EK_0006 = 0x06,
        EK_0007 = 0x07,
        EK_0008 = 0x08
    }

    enum DeviceVersion
    {
        AA = 0x01,
        AB = 0x02
    }

    enum ConnectionType
    {
        Serial,
        Telnet
    }
}
