#!/usr/bin/env python3
"""Stand-in for an RS485 bus of EK_000x boards (devices), after ../shared/bus-protocol.md. --port N
serves it on 127.0.0.1:N over TCP (0: any free port); --tty PATH also on a raw pty linked at PATH."""
import argparse, os, pty, select, socket, tty


def crc16(data):  # as src/CRC16.cs
    crc = 0
    for byte in data:
        crc ^= byte
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return crc


class Board:
    def __init__(self, kind, hw, serial, sw):
        self.kind, self.hw, self.serial, self.sw = kind, hw, serial, sw
        self.outputs = [0] * 5  # LED, relays 1 to 4
        self.readings = [215, 400]  # tenths of °C and of %
        self.last = None

    def carry_out(self, command, data):
        """The data of an ACK reply, or None for a command it cannot carry out."""
        if command in (0x01, 0x02, 0x05) and len(data) >= (command != 0x01):
            return b''
        if command == 0x03:
            return bytes([self.kind, self.hw, self.serial >> 8, self.serial & 0xFF, self.sw])
        if command == 0x04:
            return bytes([sum(on << bit for bit, on in enumerate(self.outputs))])
        n, odd = divmod(command & 0x0F, 2)
        if command & 0xF0 == 0x80 and n < 5 and (odd or data) and (n == 0 or self.kind == 0x04):
            self.outputs[n] = 1 - self.outputs[n] if odd else int(data[0] != 0)
            return bytes([self.outputs[n]])
        if command & 0xF0 == 0x90 and n < 2 and (not odd or len(data) >= 2):
            if odd:
                self.readings[n] = int.from_bytes(data[:2], 'big', signed=True)
            return self.readings[n].to_bytes(2, 'big', signed=True)
        return None


def answer(bus, frame):
    """The reply to one command frame, or None where no board answers."""
    address, command, data = frame[1], frame[2], frame[4:-2]
    board = bus.get(address)
    if board is None or crc16(frame[:-2]) != int.from_bytes(frame[-2:], 'big'):
        return None
    if command == 0xFF:
        return board.last
    out = board.carry_out(command, data)
    reply = bytes([address, 0x00, 0]) if out is None else bytes([address, 0x01, len(out)]) + out
    board.last = reply = reply + crc16(reply).to_bytes(2, 'big')
    if command == 0x02 and out is not None:
        bus[data[0]] = bus.pop(address)
    return reply


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument('--port', type=int, required=True)
    parser.add_argument('--tty')
    args = parser.parse_args()
    bus = {1: Board(0x04, 0x02, 17, 3), 2: Board(0x01, 0x01, 42, 1), 7: Board(0x02, 0x02, 1234, 2)}
    listener = socket.create_server(('127.0.0.1', args.port))
    print('bus on 127.0.0.1:%d' % listener.getsockname()[1], flush=True)
    links = {}  # file descriptor: (write, bytes not yet framed)
    if args.tty:
        master, slave = pty.openpty()
        tty.setraw(slave)
        if os.path.lexists(args.tty):
            os.remove(args.tty)
        os.symlink(os.ttyname(slave), args.tty)
        links[master] = (lambda data: os.write(master, data), bytearray())
        print('bus on ' + args.tty, flush=True)
    client = None
    while True:
        for fd in select.select(list(links) + ([] if client else [listener]), [], [])[0]:
            if fd is listener:  # one client after another
                client = listener.accept()[0]
                links[client.fileno()] = (client.sendall, bytearray())
                continue
            try:
                received = os.read(fd, 4096)
            except OSError:
                received = b''
            if not received:  # the TCP client left
                del links[fd]
                client = client.close()
                continue
            write, pending = links[fd]
            pending += received
            while True:  # a frame: 0x00, address, command, length, data, CRC
                while pending and pending[0] != 0x00:
                    del pending[0]
                if len(pending) < 4 or len(pending) < pending[3] + 6:
                    break
                reply = answer(bus, bytes(pending[:pending[3] + 6]))
                del pending[:pending[3] + 6]
                if reply:
                    write(reply)


if __name__ == '__main__':
    main()
