// Stand-in for the smart card (a device), used because no real card is available.
// Usage: mono bin/VirtualCard.exe stubs/cards/<profile>.xml [port]
// It connects to vpcd (pcscd's virtual reader driver) on 127.0.0.1:port (35963 = "Virtual PCD 00 00",
// 35964 = "Virtual PCD 00 01") and answers like the card. Every message is a 2-byte big-endian length,
// then the bytes; a 1-byte message is a control (0 power off, 1 power on, 2 reset, 4 send the ATR),
// a longer one is a command APDU, answered with data + SW1 SW2.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace VirtualCard
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: VirtualCard.exe <profile.xml> [port]");
                return 2;
            }
            Card card = Profile.Load(args[0]);
            int port = args.Length > 1 ? int.Parse(args[1]) : 35963;
            Console.WriteLine("card " + card.Name + ", vpcd port " + port);

            // vpcd may not be listening yet, or pcscd may restart: connect again until killed.
            while (true)
            {
                try
                {
                    using (var tcp = new TcpClient("127.0.0.1", port))
                    {
                        Console.WriteLine("connected");
                        Serve(tcp.GetStream(), card);
                    }
                    Console.WriteLine("disconnected");
                }
                catch (Exception e) when (e is SocketException || e is IOException) { }
                Thread.Sleep(500);
            }
        }

        static void Serve(NetworkStream s, Card card)
        {
            byte[] msg;
            bool atrShown = false;
            while ((msg = Receive(s)) != null)
            {
                if (msg.Length == 1)
                {
                    switch (msg[0])
                    {
                        case 0: card.Reset(); break;   // power off
                        case 1:                        // power on
                        case 2: card.Reset(); break;   // reset
                        case 4:
                            Send(s, card.Atr);
                            if (!atrShown)      // vpcd asks again and again while it polls for the card
                                Console.WriteLine("ATR " + Hex.ToString(card.Atr));
                            atrShown = true;
                            break;
                    }
                    continue;
                }
                byte[] rsp = card.Process(msg);
                Console.WriteLine("> " + Hex.ToString(msg));
                Console.WriteLine("< " + Hex.ToString(rsp));
                Send(s, rsp);
            }
        }

        static byte[] Receive(NetworkStream s)
        {
            byte[] len = ReadFully(s, 2);
            return len == null ? null : ReadFully(s, len[0] << 8 | len[1]);
        }

        static byte[] ReadFully(NetworkStream s, int n)
        {
            var b = new byte[n];
            for (int off = 0, r; off < n; off += r)
                if ((r = s.Read(b, off, n - off)) <= 0)
                    return null;
            return b;
        }

        static void Send(NetworkStream s, byte[] data)
        {
            var b = new byte[data.Length + 2];
            b[0] = (byte)(data.Length >> 8);
            b[1] = (byte)data.Length;
            data.CopyTo(b, 2);
            s.Write(b, 0, b.Length);
        }
    }
}
