using System;

namespace Exo_ApiWrapper_NET
{
    /// <summary>
    /// Usage: Example PRINTER TEXT IMAGEFILE. Lists the printers, then writes the text and prints the
    /// image on PRINTER and shows its status packet.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Takes the printer name, the text and the image file path from args[0] to args[2].
        /// </summary>
        static int Main(string[] args)
        {
            ExoApiWrapper api = new ExoApiWrapper();

            IntPtr hEnum = api.Exo_Api_Pe_PrinterEnumStart();
            // Passing true restarts the enumeration from the first printer, and later calls pass
            // false to advance. A null name ends the list.
            for (string name = api.Exo_Api_Pe_PrinterEnum(hEnum, true); name != null; name = api.Exo_Api_Pe_PrinterEnum(hEnum, false))
            {
                Console.WriteLine("printer: " + name);
            }
            api.Exo_Api_Pe_PrinterEnumEnd(hEnum);

            Console.WriteLine("{0} is valid: {1}", args[0], api.Exo_Api_Pe_ValidatePrinterName(args[0]));
            IntPtr hPrinter = api.Exo_Api_Pio_PrinterOpen(args[0], ExoApiWrapper.D_EXO_API_PIO_OPT_NONE, 5000);
            // A zero handle means the open failed, and GetLastError gives the reason. Nothing is
            // open yet, so this return needs no close.
            if (hPrinter == IntPtr.Zero)
            {
                Console.WriteLine("cannot open {0}: error 0x{1:X8}", args[0], ExoApiWrapper.GetLastError());
                return 1;
            }

            // Only the low byte of each char reaches the printer, so a char above 0xFF prints as a
            // different byte.
            char[] text = (args[1] + "\n").ToCharArray();
            api.Exo_Api_Pio_PrinterWrite(hPrinter, text, (uint)text.Length, 5000);
            api.Exo_Api_Pio_PrinterPrintImage(hPrinter, args[2], 5000);

            ExoApiWrapper.TS_EXO_API_PCKT_HEADER header = new ExoApiWrapper.TS_EXO_API_PCKT_HEADER();
            ExoApiWrapper.TS_EXO_API_PCKT_PRINTER_STATUS status = new ExoApiWrapper.TS_EXO_API_PCKT_PRINTER_STATUS();
            api.Exo_Api_Pio_PrinterRead(hPrinter, header, status, 5000);
            Console.WriteLine("packet id: {0}, status: 0x{1:X8}, head temperature: {2} C", header.ubId, status.dwStatus, status.siPrintHeadTempC);
            // The counter is a ushort because a byte would wrap from 0xFF to 0 and never end the
            // loop.
            for (ushort code = 0; code <= 0xFF; code++)
            {
                if (ExoApiWrapper.D_EXO_API_PRINTER_STATUS_PEW_MSB_WHAT_ERROR(status.wError, code) == 1)
                    Console.WriteLine("error what: 0x{0:X2}", code);
                if (ExoApiWrapper.D_EXO_API_PRINTER_STATUS_PEW_LSB_WHEN_ERROR(status.wError, code) == 1)
                    Console.WriteLine("error when: 0x{0:X2}", code);
            }

            api.Exo_Api_Pio_PrinterClose(hPrinter);
            return 0;
        }
    }
}
