using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Exo_ApiWrapper_NET
{
    /// <summary>
    /// Runs each job through ExoApiWrapper and the stand-ins in stubs/. Each test works in a fresh
    /// folder whose "printers" holds the printers P1 and P2.
    /// </summary>
    public class PrinterJobTests : IDisposable
    {
        /// <summary>
        /// Captured before the constructor changes the current directory, so Dispose can go back to
        /// it.
        /// </summary>
        readonly string m_stStartFolder = Directory.GetCurrentDirectory();
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own random folder.
        /// </summary>
        readonly string m_stFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly ExoApiWrapper m_api = new ExoApiWrapper();

        public PrinterJobTests()
        {
            Directory.CreateDirectory(Path.Combine(m_stFolder, "printers", "P1"));
            Directory.CreateDirectory(Path.Combine(m_stFolder, "printers", "P2"));
            // Relative paths such as PrinterFile and "logo.bmp" resolve against this folder.
            Directory.SetCurrentDirectory(m_stFolder);
        }

        public void Dispose()
        {
            // The process has to leave the folder before deleting it, because Windows cannot
            // remove the current directory.
            Directory.SetCurrentDirectory(m_stStartFolder);
            Directory.Delete(m_stFolder, true);
        }

        /// <summary>
        /// "received" collects the bytes written to P1, and "reply" supplies what reads return.
        /// </summary>
        static string PrinterFile(string name)
        {
            return Path.Combine("printers", "P1", name);
        }

        /// <summary>
        /// Builds the sync bytes 0x02 0x10, the id, a one-byte body length, then the fields in
        /// little-endian order. For example, the status body 4+1+2+2+1+2+2 gives length 14. A body
        /// over 255 bytes would wrap the length.
        /// </summary>
        static byte[] Packet(byte id, params object[] fields)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            foreach (object field in fields)
            {
                switch (field)
                {
                    case byte value: writer.Write(value); break;
                    case short value: writer.Write(value); break;
                    case ushort value: writer.Write(value); break;
                    case uint value: writer.Write(value); break;
                    // Arrays are written raw, with no length prefix.
                    case byte[] value: writer.Write(value); break;
                    case ushort[] value: Array.ForEach(value, writer.Write); break;
                    // Literals need a cast or suffix (u, (byte)) because a plain int lands here.
                    default: throw new ArgumentException("no packet field type: " + field.GetType());
                }
            }
            return new byte[] { 0x02, 0x10, id, (byte)body.Length }.Concat(body.ToArray()).ToArray();
        }

        /// <summary>
        /// Zero-pads to a fixed width. Text longer than size makes CopyTo throw.
        /// </summary>
        static byte[] Text(string text, int size)
        {
            byte[] bytes = new byte[size];
            Encoding.ASCII.GetBytes(text).CopyTo(bytes, 0);
            return bytes;
        }

        [Fact]
        public void EnumerationListsThePrintersByNameAndResetStartsAgain()
        {
            IntPtr hEnum = m_api.Exo_Api_Pe_PrinterEnumStart();

            // The first call starts at P1 even without a reset.
            Assert.Equal("P1", m_api.Exo_Api_Pe_PrinterEnum(hEnum, false));
            Assert.Equal("P2", m_api.Exo_Api_Pe_PrinterEnum(hEnum, false));
            Assert.Null(m_api.Exo_Api_Pe_PrinterEnum(hEnum, false));
            Assert.Equal("P1", m_api.Exo_Api_Pe_PrinterEnum(hEnum, true));
            Assert.True(m_api.Exo_Api_Pe_PrinterEnumEnd(hEnum));
        }

        [Fact]
        public void ValidationKnowsOnlyExistingPrinters()
        {
            Assert.True(m_api.Exo_Api_Pe_ValidatePrinterName("P2"));
            Assert.False(m_api.Exo_Api_Pe_ValidatePrinterName("P3"));
        }

        [Fact]
        public void OpenGivesAHandleToCloseAndForAnUnknownPrinterTheReason()
        {
            IntPtr hPrinter = m_api.Exo_Api_Pio_PrinterOpen("P1", ExoApiWrapper.D_EXO_API_PIO_OPT_NONE, 1000);
            Assert.NotEqual(IntPtr.Zero, hPrinter);
            Assert.True(m_api.Exo_Api_Pio_PrinterClose(hPrinter));

            Assert.Equal(IntPtr.Zero, m_api.Exo_Api_Pio_PrinterOpen("P3", ExoApiWrapper.D_EXO_API_PIO_OPT_NONE, 1000));
            Assert.Equal((int)ExoApiWrapper.D_EXO_API_PIO_ERR_OPENPRINTERFAILED, ExoApiWrapper.GetLastError());
        }

        [Fact]
        public void WriteSendsBytesAndTheLowByteOfEachCharInTheArray()
        {
            IntPtr hPrinter = m_api.Exo_Api_Pio_PrinterOpen("P1", ExoApiWrapper.D_EXO_API_PIO_OPT_NONE, 1000);

            Assert.Equal(0u, m_api.Exo_Api_Pio_PrinterWrite(hPrinter, new byte[] { 0x1B, 0x40, 0xFF }, 3, 1000));
            Assert.Equal(0u, m_api.Exo_Api_Pio_PrinterWrite(hPrinter, new char[] { 'A', '\u0142', 'C' }, 10, 1000));

            // The two writes append to one file.
            Assert.Equal(new byte[] { 0x1B, 0x40, 0xFF, 0x41, 0x42, 0x43 }, File.ReadAllBytes(PrinterFile("received")));
            m_api.Exo_Api_Pio_PrinterClose(hPrinter);
        }

        [Fact]
        public void PrintImageSendsTheImageFile()
        {
            byte[] image = { 0x42, 0x4D, 0x00, 0x01, 0x02 };
            File.WriteAllBytes("logo.bmp", image);
            IntPtr hPrinter = m_api.Exo_Api_Pio_PrinterOpen("P1", ExoApiWrapper.D_EXO_API_PIO_OPT_NONE, 1000);

            Assert.Equal(0u, m_api.Exo_Api_Pio_PrinterPrintImage(hPrinter, "logo.bmp", 1000));

            Assert.Equal(image, File.ReadAllBytes(PrinterFile("received")));
            m_api.Exo_Api_Pio_PrinterClose(hPrinter);
        }

        [Fact]
        public void RawReadReturnsTheReplyInOrder()
        {
            File.WriteAllBytes(PrinterFile("reply"), new byte[] { 1, 2, 3, 4, 5 });
            IntPtr hPrinter = m_api.Exo_Api_Pio_PrinterOpen("P1", ExoApiWrapper.D_EXO_API_PIO_OPT_NONE, 1000);
            byte[] buffer = new byte[200];

            // Reading 2 of 5 bytes leaves 3, which the next read returns.
            Assert.Equal(2u, m_api.Exo_Api_Pio_PrinterRead(hPrinter, buffer, 2, 1000));
            Assert.Equal(new byte[] { 1, 2 }, buffer.Take(2));
            Assert.Equal(3u, m_api.Exo_Api_Pio_PrinterRead(hPrinter, buffer, 200, 1000));
            Assert.Equal(new byte[] { 3, 4, 5 }, buffer.Take(3));
            m_api.Exo_Api_Pio_PrinterClose(hPrinter);
        }

        [Fact]
        public void StructuredReadFillsTheHeaderAndThePacket()
        {
            byte[] status = Packet(ExoApiWrapper.D_EXO_API_DATA_PACKET_ID_PRINTER_STATUS,
                0x00300001u, (byte)7, (short)-5, (ushort)240, (byte)3, (ushort)0x0201, new byte[2]);
            byte[] info = Packet(ExoApiWrapper.D_EXO_API_DATA_PACKET_ID_PRINTER_INFO,
                (byte)0, Text("PN-4711", 17), Text("SN-0815", 17), Text("2026-12-01", 17), 0x11u, 0x22u, 0x33u,
                Text("FW-1", 17), Text("V1.02", 11), Text("Dec 01 2026", 13), 9u);
            // Six areas, each with a 21-char info slot. The index picks the slot offset.
            byte[] flashInfo = new byte[6 * 21];
            Text("FONT 5x7 V1.3", 21).CopyTo(flashInfo, ExoApiWrapper.D_EXO_API_PRINTER_FLASH_FA_INDEX_FONT_1 * 21);
            // Two CRC words per area, for example 0x1001 for i=1 up to 0xC00C for i=12.
            ushort[] crc16 = Enumerable.Range(1, 6 * 2).Select(i => (ushort)(0x1000 * i + i)).ToArray();
            byte[] states = { 1, 1, 0, 2, 3, 4 };
            byte[] flash = Packet(ExoApiWrapper.D_EXO_API_DATA_PACKET_ID_PRINTER_FLASH, (byte)0, flashInfo, crc16, states, new byte[6]);
            // Three packets in one reply. Each structured read takes exactly one packet and
            // returns its length including the 4-byte header.
            File.WriteAllBytes(PrinterFile("reply"), status.Concat(info).Concat(flash).ToArray());
            IntPtr hPrinter = m_api.Exo_Api_Pio_PrinterOpen("P1", ExoApiWrapper.D_EXO_API_PIO_OPT_NONE, 1000);

            ExoApiWrapper.TS_EXO_API_PCKT_HEADER header = new ExoApiWrapper.TS_EXO_API_PCKT_HEADER();
            ExoApiWrapper.TS_EXO_API_PCKT_PRINTER_STATUS printerStatus = new ExoApiWrapper.TS_EXO_API_PCKT_PRINTER_STATUS();
            Assert.Equal((uint)status.Length, m_api.Exo_Api_Pio_PrinterRead(hPrinter, header, printerStatus, 1000));
            Assert.Equal(new byte[] { 0x02, 0x10, ExoApiWrapper.D_EXO_API_DATA_PACKET_ID_PRINTER_STATUS, 14 },
                new byte[] { header.ubSync1, header.ubSync2, header.ubId, header.ubLength });
            Assert.Equal(0x00300001u, printerStatus.dwStatus);
            Assert.Equal(7, printerStatus.ubPrintJobId);
            Assert.Equal(-5, printerStatus.siPrintHeadTempC);
            Assert.Equal(240, printerStatus.wBoardVoltageTv);
            Assert.Equal(3, printerStatus.ubState);
            Assert.Equal(0x0201, printerStatus.wError);

            // A null header still leaves the first 4 bytes out of the packet.
            ExoApiWrapper.TS_EXO_API_PCKT_PRINTER_INFO printerInfo = new ExoApiWrapper.TS_EXO_API_PCKT_PRINTER_INFO();
            Assert.Equal((uint)info.Length, m_api.Exo_Api_Pio_PrinterRead(hPrinter, null, printerInfo, 1000));
            Assert.Equal("PN-4711", new string(printerInfo.szPartNr).TrimEnd('\0'));
            Assert.Equal("2026-12-01", new string(printerInfo.szDateOfManuf).TrimEnd('\0'));
            Assert.Equal(new uint[] { 0x11, 0x22, 0x33 }, new uint[] { printerInfo.dwSysConfig, printerInfo.dwSysSensor, printerInfo.dwSysFeature });
            Assert.Equal("Dec 01 2026", new string(printerInfo.szFwDate).TrimEnd('\0'));
            Assert.Equal(9u, printerInfo.dwFwPatch);

            ExoApiWrapper.TS_EXO_API_PCKT_PRINTER_FLASH printerFlash = new ExoApiWrapper.TS_EXO_API_PCKT_PRINTER_FLASH();
            // The same header object is reused and overwritten with the flash packet's header.
            Assert.Equal((uint)flash.Length, m_api.Exo_Api_Pio_PrinterRead(hPrinter, header, printerFlash, 1000));
            Assert.Equal(ExoApiWrapper.D_EXO_API_DATA_PACKET_ID_PRINTER_FLASH, header.ubId);
            Assert.Equal("FONT 5x7 V1.3", new string(printerFlash.szInfo, ExoApiWrapper.D_EXO_API_PRINTER_FLASH_FA_INDEX_FONT_1 * 21, 21).TrimEnd('\0'));
            Assert.Equal(crc16, printerFlash.wCrc16);
            Assert.Equal(states, printerFlash.ubState);
            m_api.Exo_Api_Pio_PrinterClose(hPrinter);
        }

        [Fact]
        public void ReadClearDropsThePendingReply()
        {
            File.WriteAllBytes(PrinterFile("reply"), new byte[] { 1, 2, 3 });
            IntPtr hPrinter = m_api.Exo_Api_Pio_PrinterOpen("P1", ExoApiWrapper.D_EXO_API_PIO_OPT_NONE, 1000);

            Assert.True(m_api.Exo_Api_Pio_PrinterReadClear(hPrinter));

            // After the clear nothing is pending, so the read returns 0.
            Assert.Equal(0u, m_api.Exo_Api_Pio_PrinterRead(hPrinter, new byte[200], 200, 1000));
            m_api.Exo_Api_Pio_PrinterClose(hPrinter);
        }
    }
}
