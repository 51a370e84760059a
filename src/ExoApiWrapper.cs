using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Exo_ApiWrapper_NET
{
    public class ExoApiWrapper
    {
        #region Constants

        #region General

        /// <summary>
        /// Options are bit flags passed to the open call. NONE leaves every bit clear.
        /// </summary>
        public const uint D_EXO_API_PIO_OPT_NONE = (0x00u);						/// <summary> default, try to do all required actions to successfully open connection </summary>
        public const uint D_EXO_API_PIO_OPT_NO_SYNCHRONIZE = (0x01u);			/// <summary> only open the device and leave current status unchanged </summary>

        /// <summary>
        /// Wrapper errors have bit 30 set, which keeps them apart from small native result codes.
        /// </summary>
        public const uint D_EXO_API_PIO_ERR_OUTOFMEMORY = (0x40000001u);		/// <summary> Pio, low-level communication interface error, no more memory available in windows system </summary>
        public const uint D_EXO_API_PIO_ERR_STOPSPOOLERFAILED = (0x40000002u);	/// <summary> Pio/Pe, low-level communication interface error, windows printer spooler service cannot stopped or restarted </summary>
        public const uint D_EXO_API_PIO_ERR_INVALIDPARAMETER = (0x40000003u);	/// <summary> Pio/Pe, invalid parameter provided, check range and correctness of all parameters </summary>
        public const uint D_EXO_API_PIO_ERR_ENDOFENUM = (0x40000004u);			/// <summary> Pe, last printer found finish printer enumeration by calling Exo_Api_Pe_PrinterEnumEnd() </summary>
        public const uint D_EXO_API_PIO_ERR_OPENPRINTERFAILED = (0x40000005u);	/// <summary> Pio, low-level communication interface error, battery care-u3 printer cannot communicated, check handle name, printer status and connection </summary>
        public const uint D_EXO_API_PIO_ERR_READPRINTERFAILED = (0x40000006u);	/// <summary> Pio, low-level communication interface error, reading from printer failed, check printer status and connection </summary>
        public const uint D_EXO_API_PIO_ERR_WRITEPRINTERFAILED = (0x40000007u);	/// <summary> Pio, low-level communication interface error, writing to printer failed, check printer status and connection </summary>
        public const uint D_EXO_API_PIO_ERR_UNKNOWNPRINTER = (0x40000008u);		/// <summary> Pio, battery care-u3 printer is no battery care-u3 printer, check printer connection and device search </summary>

        /// <summary>
        /// Maximum printer name.
        /// </summary>
        public const int D_EXO_API_PIO_S_PRINTER_NAME = (200);					/// <summary> maximum printer name </summary>
        /// <summary>
        /// Maximum command.
        /// </summary>
        public const int D_EXO_API_PIO_S_COMMAND = (2000);						/// <summary> maximum command </summary>

        #endregion

        #region Data packet use. In BC MaxW version its not implemented yet

        /// <summary>
        /// The structures below are laid out for revision 0. A packet with another revision may not
        /// fit these layouts.
        /// </summary>
        public const int D_EXO_API_PCKT_REVISION = (0);		/// <summary> current revision of all data packet structures </summary>

        /// <summary>
        /// Request ids are single bits, so several can be ORed into one request. The packet ids
        /// below are plain sequential numbers and cannot be combined.
        /// </summary>
        public const byte D_EXO_API_DATA_REQUEST_ID_PRINTER_STATUS = (0x01);		/// <summary> request id for printer status </summary>
        public const byte D_EXO_API_DATA_REQUEST_ID_PRINTER_INFO = (0x02);			/// <summary> request id for printer info </summary>
        public const byte D_EXO_API_DATA_REQUEST_ID_PRINTER_SENSORS = (0x04);		/// <summary> request id for printer sensor </summary>
        public const byte D_EXO_API_DATA_REQUEST_ID_PRINTER_FLASH = (0x08);			/// <summary> request id for printer flash </summary>
        public const byte D_EXO_API_DATA_REQUEST_ID_PRESENTER_STATUS = (0x10);		/// <summary> request id for presenter status </summary>
        public const byte D_EXO_API_DATA_REQUEST_ID_PRINTER_LIFE_CYCLE = (0x20);	/// <summary> request id for printer life cycle </summary>

        public const byte D_EXO_API_DATA_PACKET_ID_PRINTER_STATUS = (0x02);			/// <summary> returned packet for printer status </summary>
        public const byte D_EXO_API_DATA_PACKET_ID_PRINTER_INFO = (0x03);			/// <summary> returned packet for printer info </summary>
        public const byte D_EXO_API_DATA_PACKET_ID_PRINTER_SENSORS = (0x04);		/// <summary> returned packet for printer sensor </summary>
        public const byte D_EXO_API_DATA_PACKET_ID_PRINTER_FLASH = (0x05);			/// <summary> returned packet for printer flash </summary>
        public const byte D_EXO_API_DATA_PACKET_ID_PRESENTER_STATUS = (0x06);		/// <summary> returned packet for presenter status </summary>
        public const byte D_EXO_API_DATA_PACKET_ID_PRINTER_LIFE_CYCLE = (0x07);		/// <summary> returned packet for printer life cycle </summary>

        #endregion

        #region Data packet printer status use. In BC MaxW version its not implemented yet

        /// <summary>
        /// D_EXO_API_PRINTER_STATUS_PSDW statuses
        /// </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_PRINTER_ERROR = (0x00000001);				/// <summary> bit 0	Printer error (see error description) </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_PRINT_HEAD_TEMP_ALERT = (0x00000002);		/// <summary> bit 1	Temperature alert flag: Print head temperature is too high </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_FLASH_CHECKSUM_ERROR = (0x00000004);		/// <summary> bit 2	Flash checksum error (wrong flash content) </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_PRINTER_STALLED = (0x00000008);				/// <summary> bit 3	Printer stalled status (note: This is NOT a certain error of printer, only estimation!) </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_PAPER_OUT_DETECTED = (0x00000010);			/// <summary> bit 4	Paper out sensor state </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_PAPER_LOW_DETECTED = (0x00000020);			/// <summary> bit 5	Paper low sensor state </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_PAPER_MARK_DETECTED = (0x00000040);			/// <summary> bit 6	Paper black mark processing state </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_PAPER_IN_CHUTE_DETECTED = (0x00000080);		/// <summary> bit 7	Paper in chute sensor state </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_PRINT_HEAD_UP_DETECTED = (0x00000100);		/// <summary> bit 8  Print head up sensor (open cover) state </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_LAST_PRINTOUT_LOST = (0x00000200);			/// <summary> bit 9	Last printout was sent and could NOT be taken within delay time </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_AUXILIARY_SENSOR_ACTIVE = (0x00000400);		/// <summary> bit 10	External auxiliary sensor is in active state </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_SYSTEM_FAILURE = (0x00000800);				/// <summary> bit 11	Printing system, CPU, firmware or other critical failure </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_POWER_FAILURE = (0x00001000);				/// <summary> bit 12	System power failure (low power, wrong power voltages) </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_CUSTOMER_FLAG_1 = (0x00002000);				/// <summary> bit 13	User configurable status flag 1 (see printer commands) </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_CUSTOMER_FLAG_2 = (0x00004000);				/// <summary> bit 14	user configurable status flag 2 (see printer commands) </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_PRINTER_NOT_READY = (0x00008000);			/// <summary> bit 15	Printer is in NOT ready status (see printer commands RS, ST, SU, SP) </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_PRINTER_BUSY = (0x00010000);				/// <summary> bit 16	Printer is in BUSY state and cannot accept another print job </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_EEPROM_MISSING = (0x00020000);				/// <summary> bit 17	EEPROM to store all settings is missing on board (device related error) </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_PRESENTER_AVAILABLE = (0x00040000);			/// <summary> bit 18	A presenter is connected to and can be accessed by the printer </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_PRESENTER_ACTIVE = (0x00080000);			/// <summary> bit 19	The presenter is currently active doing any function </summary>
        /// <summary>
        /// This value covers both bits 20 and 21, so a test of (status &amp; value) != 0 is also
        /// true when only one of the two bits is set. Compare the masked result with the whole
        /// value to require both.
        /// </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_PARCUT_HOLDING_PRINTOUT = (0x00300000);		/// <summary> bit 20 + 21	ParCut similar mode is enabled and holds the latest printout </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_PARCUT_PRINTOUT_TAKEN = (0x00100000);		/// <summary> bit 20	The latest printout was taken from the printer </summary>
        public const uint D_EXO_API_PRINTER_STATUS_PSDW_PARCUT_PRINTOUT_REMOVED = (0x00200000);		/// <summary> bit 21	The latest printout was removed (cut off)from the printer automatically</summary>

        /// <summary>
        /// D_EXO_API_PRINTER_STATUS_PEW most significant bit (upper byte) of error and what statuses
        /// </summary>
        public const byte D_EXO_API_PRINTER_STATUS_PEW_MSB_WHAT_PAPER_JAMMED = (0x01);				/// <summary> paper transport jammed while in current printer state </summary>
        public const byte D_EXO_API_PRINTER_STATUS_PEW_MSB_WHAT_CUTTER_JAMMED = (0x02);				/// <summary> cutter jammed while in current printer state </summary>
        public const byte D_EXO_API_PRINTER_STATUS_PEW_MSB_WHAT_PRESENTER_JAMMED = (0x03);			/// <summary> presenter jammed while in current printer state </summary>
        
        /// <summary>
        /// D_EXO_API_PRINTER_STATUS_PEW least significant bit (lower byte) of error and when statuses
        /// </summary>
        public const byte D_EXO_API_PRINTER_STATUS_PEW_LSB_WHEN_DURING_PRINT = (0x01);				/// <summary> in printer state printining </summary>
        public const byte D_EXO_API_PRINTER_STATUS_PEW_LSB_WHEN_DURING_PAPER_LOAD = (0x02);			/// <summary> in printer state loading paper </summary>
        public const byte D_EXO_API_PRINTER_STATUS_PEW_LSB_WHEN_DURING_PAPER_END = (0x03);			/// <summary> in printer state end of paper </summary>
        public const byte D_EXO_API_PRINTER_STATUS_PEW_LSB_WHEN_DURING_INTIALIZATION = (0x04);		/// <summary> in printer state intialization (not idle now) </summary>
        public const byte D_EXO_API_PRINTER_STATUS_PEW_LSB_WHEN_DURING_END_OF_PRINT = (0x05);		/// <summary> in printer state print completly printed </summary>
        public const byte D_EXO_API_PRINTER_STATUS_PEW_LSB_WHEN_WHILE_IDLE = (0x06);				/// <summary> in printer state idle, not busy </summary>
        public const byte D_EXO_API_PRINTER_STATUS_PEW_LSB_WHEN_WHILE_LOADING = (0x07);			/// <summary> in presenter state loading printouts </summary>
        public const byte D_EXO_API_PRINTER_STATUS_PEW_LSB_WHEN_WHILE_PRESENTING = (0x08);			/// <summary> in presenter state presenting printouts </summary>
        public const byte D_EXO_API_PRINTER_STATUS_PEW_LSB_WHEN_WHILE_REJECTING = (0x09);			/// <summary> in presenter state rejecting printouts </summary>

        /// <summary>
        /// Defines to access packet_printer_status error and what bit data
        /// </summary>
        public static byte D_EXO_API_PRINTER_STATUS_PEW_MSB_WHAT_ERROR(ushort ERR, ushort WHAT)	/// <summary> define to check status within error and what data '(STATUS->WHAT) */
        {
            // The upper byte of ERR is compared with WHAT moved up 8 bits, so WHAT is the raw
            // code. Example: ERR 0x0201 with WHAT 0x02 gives 1.
            if ((ERR & (0xFF00)) == ((WHAT & 0xFF) << (8)))
                return (0x01);
            else
                return (0x00);
        }
        public static byte D_EXO_API_PRINTER_STATUS_PEW_LSB_WHEN_ERROR(ushort ERR, ushort WHEN)	/// <summary> define to check status within error and when data '(STATUS->WHEN) */
        {
            // Only the lower byte of ERR is compared with WHEN. Example: ERR 0x0201 with WHEN 0x01
            // gives 1, and with WHEN 0x06 gives 0.
            if ((ERR & (0x00FF)) == ((WHEN & 0xFF)))
                return (0x01);
            else
                return (0x00);
        }

        #region Packet data structures

        /// <summary>
        /// Data structure of printer status packet
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public class TS_EXO_API_PCKT_PRINTER_STATUS : TS_EXO_API_PCKT_STRUCTURE
        {
            // status
            public uint dwStatus;
            /// <summary>
            /// Pack = 1 leaves no padding, so each field follows right after the one before it,
            /// byte for byte as the printer sends it.
            /// </summary>
            public byte ubPrintJobId;

            // electrical
            public short siPrintHeadTempC;
            public ushort wBoardVoltageTv;

            // state and error
            public byte ubState;
            public ushort wError;

            // reserve
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] ubReserved;
        }

        /// <summary>
        /// Data structure of printer sensors packet
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public class TS_EXO_API_PCKT_PRINTER_SENSOR : TS_EXO_API_PCKT_STRUCTURE
        {
            // adc
            public byte ubProtocolRevision;
            /// <summary>
            /// The byte arrays have fixed lengths that must match SizeConst. Marshalling into these
            /// classes needs the field sizes to stay exactly as declared.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] ubAdcMeasurement = new byte[16];

            // digital input
            public ushort wDigitalInput;

            // electrical
            public short siPrintHeadTempC;
            public ushort wBoardVoltageTv;

            // sensors
            public byte ubPaperPreEndSensorState;
            public byte ubPaperEntrySensor1State;
            public byte ubPaperEntrySensor2State;
            public byte ubHeadUpSensorState;
            public byte ubCutterSensor1State;
            public byte ubCutterSensor2State;
            public byte ubPaperExitSensorState;
            public byte ubAuxiliarySensorState;

            // reserve
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] ubReserved = new byte[4];
        }

        /// <summary>
        /// Data structure of printer info packet
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public class TS_EXO_API_PCKT_PRINTER_INFO : TS_EXO_API_PCKT_STRUCTURE
        {
            // info
            public byte ubProtocolRevision;
            /// <summary>
            /// A char array with CharSet.Ansi is marshalled one byte per char, so each of these
            /// fields takes 17 bytes in the packet.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public char[] szPartNr = new char[17];
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public char[] szSerialNr = new char[17];
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public char[] szDateOfManuf = new char[17];
            public uint dwSysConfig;
            public uint dwSysSensor;
            public uint dwSysFeature;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public char[] szFwPartNr = new char[17];
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public char[] szFwVersion = new char[11];
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public char[] szFwDate = new char[13];
            public uint dwFwPatch;
        }

        /// <summary>
        /// Data structure of printer flash packet
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public class TS_EXO_API_PCKT_PRINTER_FLASH : TS_EXO_API_PCKT_STRUCTURE
        {
            // flash
            public byte ubProtocolRevision;
            /// <summary>
            /// 126 consecutive chars, one 21-char row for each of the six flash indices 0 to 5;
            /// row i starts at i * 21.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6 * 21)]
            public char[] szInfo = new char[6 * 21];
            /// <summary>
            /// Six rows of two ushorts each, which is 24 bytes in the packet; row i starts at i * 2.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6 * 2)]
            public ushort[] wCrc16 = new ushort[6 * 2];
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] ubState = new byte[6];
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] ubReserved = new byte[6];
        }

        /// <summary>
        /// Data structure of presenter status packet
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public class TS_EXO_API_PCKT_PRESENTER_STATUS : TS_EXO_API_PCKT_STRUCTURE
        {
            // presenter status
            public byte ubProtocolRevision;
            public byte ubType;
            public ushort wStatus;
            public byte ubState;
            public byte ubNrOfLoadedPrintouts;
            public uint dwNrOfProcessedPrintouts;
            public uint dwNrOfTakenPrintouts;
            public uint dwNrOfRejectedPrintouts;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] ubReserved = new byte[8];
        }

        /// <summary>
        /// Data structure of printer life cycle packet
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public class TS_EXO_API_PCKT_PRINTER_LIFE_CYCLE : TS_EXO_API_PCKT_STRUCTURE
        {
            // life cycle counter
            public byte ubProtocolRevision;
            public uint dwTimePoweredS;
            public uint dwDistanceSteppedMm;
            public uint dwDistanceBurnedMm;
            public uint dwPaperTransportedMm;
            public uint dwNrOfSystemStarts;
            public uint dwNrOfHardResets;
            public uint dwNrOfPaperCuts;
            public ushort wNrOfPaperLoads;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] ubReserved = new byte[8];
        }

        #endregion

        /// <summary>
        /// Identifier packet specific index of each sensor within aubAdcSensorValue
        /// </summary>
        public const byte D_EXO_API_PRINTER_SENSOR_PSS_MSN_NONE = (0x00);		/// <summary> Coded as most significant byte	0b00000000 = not used </summary>
        public const byte D_EXO_API_PRINTER_SENSOR_PSS_MSN_REFLEX = (0x10);		/// <summary>	0b00010000 = reflex like sensor </summary>
        public const byte D_EXO_API_PRINTER_SENSOR_PSS_MSN_TLIGHT = (0x20);		/// <summary>	0b00100000 = transmission light like sensor </summary>
        public const byte D_EXO_API_PRINTER_SENSOR_PSS_MSN_SWITCH = (0x30);		/// <summary>	0b00110000 = switch sensor </summary>

        /// <summary>
        /// Identifier packet specific which data belongs to each sensor within aubAdcSensorValue 
        /// </summary>
        public const byte D_EXO_API_PRINTER_SENSOR_PSS_LSN_NONE = (0x00);			/// <summary>	Coded as least significant byte	0b00000000 = not used </summary>
        public const byte D_EXO_API_PRINTER_SENSOR_PSS_LSN_NO_PAPER = (0x01);		/// <summary>	0b00000001 = reflex background, does not detect paper </summary>
        public const byte D_EXO_API_PRINTER_SENSOR_PSS_LSN_PAPER = (0x02);			/// <summary>	0b00000010 = reflex background, does detect paper </summary>
        public const byte D_EXO_API_PRINTER_SENSOR_PSS_LSN_PARKED = (0x03);			/// <summary>	0b00000011 = light barrier, is blocked </summary>
        public const byte D_EXO_API_PRINTER_SENSOR_PSS_LSN_CUTTING = (0x04);		/// <summary>	0b00000100 = light barrier, is free </summary>
        public const byte D_EXO_API_PRINTER_SENSOR_PSS_LSN_HEAD_DOWN = (0x05);		/// <summary>	0b00000101 = mechanical sw, is pressed </summary>
        public const byte D_EXO_API_PRINTER_SENSOR_PSS_LSN_HEAD_UP = (0x06);		/// <summary>	0b00000110 = mechanical sw, is not pressed </summary>
        public const byte D_EXO_API_PRINTER_SENSOR_PSS_LSN_ACTIVE = (0x07);		/// <summary>	0b00000111 = electric sw, is closed </summary>
        public const byte D_EXO_API_PRINTER_SENSOR_PSS_LSN_INACTIVE = (0x08);		/// <summary>	0b00001000 = electric sw, is open </summary>
        
        /// <summary>
        /// Identifier packet specific flash indices to each stored information
        /// </summary>
        public const byte D_EXO_API_PRINTER_FLASH_FA_INDEX_FIRMWARE = (0);		/// <summary> firmware binary image information part </summary>
        public const byte D_EXO_API_PRINTER_FLASH_FA_INDEX_FONT_1 = (1);			/// <summary> 5x7 font binary image information part </summary>
        public const byte D_EXO_API_PRINTER_FLASH_FA_INDEX_LOGO = (2);			/// <summary> habitat biege picture (may vanish in the future) NP3 format </summary>
        public const byte D_EXO_API_PRINTER_FLASH_FA_INDEX_FONT_2 = (3);			/// <summary> 7x9 font binary image information part </summary>
        public const byte D_EXO_API_PRINTER_FLASH_FA_INDEX_WIDE_FONT = (4);		/// <summary> wide font (may vanish in the future) NP1 format </summary>
        public const byte D_EXO_API_PRINTER_FLASH_FA_INDEX_IMAGES = (5);			/// <summary> general purpose flash </summary>

        /// <summary>
        /// Identifier packet specific check state codes
        /// </summary>
        public const byte D_EXO_API_PRINTER_FLASH_FA_STATE_UNDEFINED = (0);
        public const byte D_EXO_API_PRINTER_FLASH_FA_STATE_OK = (1);
        public const byte D_EXO_API_PRINTER_FLASH_FA_STATE_ERROR_CRC = (2);
        public const byte D_EXO_API_PRINTER_FLASH_FA_STATE_ERROR_TYPE = (3);
        public const byte D_EXO_API_PRINTER_FLASH_FA_STATE_ERROR_SIZE = (4);		/// <summary> image size to big</summary>

        /// <summary>
        /// Identifier packet specific of presenter status PSW statuses
        /// </summary>
        public const ushort D_EXO_API_PRESENTER_STATUS_PSW_PRESENTER_READY = (0x0001);				/// <summary> bit 0	Presenter is in ready status (no error) </summary>
        public const ushort D_EXO_API_PRESENTER_STATUS_PSW_PRESENTER_BUSY = (0x0002);				/// <summary> bit 1	Presenter is in busy state and cannot accept any commands by printer, retry later </summary>
        public const ushort D_EXO_API_PRESENTER_STATUS_PSW_PRESENTER_OCCUPIED = (0x0004);			/// <summary> bit 2	Presenter is in occpuied state and must be cleared by operator before start cutting again </summary>
        public const ushort D_EXO_API_PRESENTER_STATUS_PSW_PRESENTER_JAMMED = (0x0008);				/// <summary> bit 3	 Presenter is jammed by paper and must be cleared by operator before start cutting again</summary>
        public const ushort D_EXO_API_PRESENTER_STATUS_PSW_LOADING_PRINTOUTS = (0x0010);			/// <summary> bit 4	Presenter is currently in LOADING state </summary>
        public const ushort D_EXO_API_PRESENTER_STATUS_PSW_PRESENTING_PRINTOUTS = (0x0020);			/// <summary> bit 5	Presenter is currently in PRESENTING state </summary>
        public const ushort D_EXO_API_PRESENTER_STATUS_PSW_EJECTING_PRINTOUTS = (0x0040);			/// <summary> bit 6	Presenter is currently in EJECTING state</summary>
        public const ushort D_EXO_API_PRESENTER_STATUS_PSW_REJECTING_PRINTOUTS = (0x0080);			/// <summary> bit 7	Presenter is currently in REJECTING state </summary>
        public const ushort D_EXO_API_PRESENTER_STATUS_PSW_LAST_PRINTOUTS_TAKEN = (0x0100);			/// <summary> bit 8	One or more printouts were taken from the presenter (see printer status bit 21 - 22 for detailed state) </summary>
        public const ushort D_EXO_API_PRESENTER_STATUS_PSW_LAST_PRINTOUTS_REJECTED = (0x0200);		/// <summary> bit 9	One or more printouts were rejected from the presenter </summary>

        #endregion

        #endregion


        #region Imports

        #region API definitions

        /// <summary>
        /// All the native functions are called with the StdCall convention. A mismatch would
        /// corrupt the stack on return.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate IntPtr Exo_Api_Pio_PrinterOpenDel([MarshalAs(UnmanagedType.LPStr)] string strPrinterName, uint dwOptions, uint dwTimeOutMs);
        private Exo_Api_Pio_PrinterOpenDel printerOpen;

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate uint Exo_Api_Pio_PrinterCloseDel(IntPtr hPrinterIo);
        private Exo_Api_Pio_PrinterCloseDel printerClose;

        /// <summary>
        /// SizeConst is ignored for a by-value array parameter. The length actually sent is the
        /// managed array's, so nData must not be larger than pubData.Length.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate uint Exo_Api_Pio_PrinterReadDel(IntPtr hPrinterIo, [MarshalAs(UnmanagedType.LPArray, SizeConst = 200)] byte[] pubData, uint nData, uint dwTimeoutMs);
        private Exo_Api_Pio_PrinterReadDel printerRead;

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate uint Exo_Api_Pio_PrinterReadClearDel(IntPtr hPrinterIo);
        private Exo_Api_Pio_PrinterReadClearDel printerReadClear;

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate uint Exo_Api_Pio_PrinterWriteDel(IntPtr hPrinterIo, [MarshalAs(UnmanagedType.LPArray, SizeConst = 200)] byte[] pubData, uint nData, uint dwTimeOutMs);
        private Exo_Api_Pio_PrinterWriteDel printerWrite;

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate uint Exo_Api_Pio_PrinterPrintImageDel(IntPtr hPrinterIo, [MarshalAs(UnmanagedType.LPStr)] string strFileName, uint dwTimeOutMs);
        private Exo_Api_Pio_PrinterPrintImageDel printerPrintImage;


        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate IntPtr Exo_Api_Pe_PrinterEnumStartDel();
        private Exo_Api_Pe_PrinterEnumStartDel printerEnumStart;

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate uint Exo_Api_Pe_PrinterEnumEndDel(IntPtr hPrinterEnum);
        private Exo_Api_Pe_PrinterEnumEndDel printerEnumEnd;

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate uint Exo_Api_Pe_PrinterEnumNameDel(IntPtr hPrinterEnum, [MarshalAs(UnmanagedType.LPArray, SizeConst = 512)] byte[] pubData, uint nData, uint fReset);
        private Exo_Api_Pe_PrinterEnumNameDel printerEnumName;

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate uint Exo_Api_Pe_ValidatePrinterNameDel([MarshalAs(UnmanagedType.LPStr)] string strPrinter);
        private Exo_Api_Pe_ValidatePrinterNameDel printerValidateName;

        #endregion

        /// <summary>
        /// Contains the pointer to the dll
        /// </summary>
        IntPtr m_pDll;
        string m_stPathToDll = "Exo_Api.dll";

        #endregion

        #region Methods

        public ExoApiWrapper()
        {
            loadTheLibrary();
        }

        ~ExoApiWrapper()
        {
            // The library is freed only when the finalizer runs. Any delegate taken from this
            // instance must not be called after that, since its function pointer would point into
            // unloaded code.
            KernelMethods.FreeLibrary(m_pDll);
        }

        private Boolean loadTheLibrary()
        {
            // LoadLibrary uses the normal DLL search order for the bare file name, so the DLL and
            // the one it depends on must be found there.
            m_pDll = KernelMethods.LoadLibrary(m_stPathToDll);
            if ( m_pDll == IntPtr.Zero )
            {
                // Any missing library or export throws from the constructor, so an instance that
                // exists always has every delegate bound.
                throw new ExoApiException("Error loading library \"Exo_Api.dll\". Make sure files \"Exo_Api.dll\" and \"Exo_Tb.dll\" are located on your system (Note: For x64 systems you have to copy them to the binary directory of your application)");
            }

            // Pio
            IntPtr symPrinterOpen = KernelMethods.GetProcAddress(m_pDll, "Exo_Api_Pio_PrinterOpen");
            if (symPrinterOpen == IntPtr.Zero)
            {
                throw new ExoApiException("Error linking function Exo_Api_Pio_PrinterOpen");
            }
            // Each export is bound by its exact name. A renamed native function fails here at
            // construction, not at its first call.
            printerOpen = (Exo_Api_Pio_PrinterOpenDel)Marshal.GetDelegateForFunctionPointer(symPrinterOpen, typeof(Exo_Api_Pio_PrinterOpenDel));

            IntPtr symPrinterClose = KernelMethods.GetProcAddress(m_pDll, "Exo_Api_Pio_PrinterClose");
            if (symPrinterClose == IntPtr.Zero)
            {
                throw new ExoApiException("Error linking function Exo_Api_Pio_PrinterClose");
            }
            printerClose = (Exo_Api_Pio_PrinterCloseDel)Marshal.GetDelegateForFunctionPointer(symPrinterClose, typeof(Exo_Api_Pio_PrinterCloseDel));

            IntPtr symPrinterRead = KernelMethods.GetProcAddress(m_pDll, "Exo_Api_Pio_PrinterRead");
            if (symPrinterRead == IntPtr.Zero)
            {
                throw new ExoApiException("Error linking function Exo_Api_Pio_PrinterRead");
            }
            printerRead = (Exo_Api_Pio_PrinterReadDel)Marshal.GetDelegateForFunctionPointer(symPrinterRead, typeof(Exo_Api_Pio_PrinterReadDel));

            IntPtr symPrinterReadClear = KernelMethods.GetProcAddress(m_pDll, "Exo_Api_Pio_PrinterReadClear");
            if (symPrinterReadClear == IntPtr.Zero)
            {
                throw new ExoApiException("Error linking function Exo_Api_Pio_PrinterReadClear");
            }
            printerReadClear = (Exo_Api_Pio_PrinterReadClearDel)Marshal.GetDelegateForFunctionPointer(symPrinterReadClear, typeof(Exo_Api_Pio_PrinterReadClearDel));

            IntPtr symPrinterWrite = KernelMethods.GetProcAddress(m_pDll, "Exo_Api_Pio_PrinterWrite");
            if (symPrinterWrite == IntPtr.Zero)
            {
                throw new ExoApiException("Error linking function Exo_Api_Pio_PrinterWrite");
            }
            printerWrite = (Exo_Api_Pio_PrinterWriteDel)Marshal.GetDelegateForFunctionPointer(symPrinterWrite, typeof(Exo_Api_Pio_PrinterWriteDel));

            IntPtr symPrinterPrintImage = KernelMethods.GetProcAddress(m_pDll, "Exo_Api_Pio_PrinterPrintImage");
            if (symPrinterPrintImage == IntPtr.Zero)
            {
                throw new ExoApiException("Error linking function Exo_Api_Pio_PrinterPrintImage");
            }
            printerPrintImage = (Exo_Api_Pio_PrinterPrintImageDel)Marshal.GetDelegateForFunctionPointer(symPrinterPrintImage, typeof(Exo_Api_Pio_PrinterPrintImageDel));

            // Pe
            IntPtr symPrinterEnumStart = KernelMethods.GetProcAddress(m_pDll, "Exo_Api_Pe_PrinterEnumStart");
            if (symPrinterEnumStart == IntPtr.Zero)
            {
                throw new ExoApiException("Error linking function Exo_Api_Pe_PrinterEnumStart");
            }
            printerEnumStart = (Exo_Api_Pe_PrinterEnumStartDel)Marshal.GetDelegateForFunctionPointer(symPrinterEnumStart, typeof(Exo_Api_Pe_PrinterEnumStartDel));

            IntPtr symPrinterEnumEnd = KernelMethods.GetProcAddress(m_pDll, "Exo_Api_Pe_PrinterEnumEnd");
            if (symPrinterEnumEnd == IntPtr.Zero)
            {
                throw new ExoApiException("Error linking function Exo_Api_Pe_PrinterEnumEnd");
            }
            printerEnumEnd = (Exo_Api_Pe_PrinterEnumEndDel)Marshal.GetDelegateForFunctionPointer(symPrinterEnumEnd, typeof(Exo_Api_Pe_PrinterEnumEndDel));

            IntPtr symPrinterEnumName = KernelMethods.GetProcAddress(m_pDll, "Exo_Api_Pe_PrinterEnumName");
            if (symPrinterEnumName == IntPtr.Zero)
            {
                throw new ExoApiException("Error linking function Exo_Api_Pe_PrinterEnumName");
            }
            printerEnumName = (Exo_Api_Pe_PrinterEnumNameDel)Marshal.GetDelegateForFunctionPointer(symPrinterEnumName, typeof(Exo_Api_Pe_PrinterEnumNameDel));

            IntPtr symPrinterValidateName = KernelMethods.GetProcAddress(m_pDll, "Exo_Api_Pe_ValidatePrinterName");
            if (symPrinterValidateName == IntPtr.Zero)
            {
                throw new ExoApiException("Error linking function Exo_Api_Pe_ValidatePrinterName");
            }
            printerValidateName = (Exo_Api_Pe_ValidatePrinterNameDel)Marshal.GetDelegateForFunctionPointer(symPrinterValidateName, typeof(Exo_Api_Pe_ValidatePrinterNameDel));


            return true;
        }


        /// <summary>
        /// Returns the raw native handle, which must later be passed to the close call. It is not
        /// wrapped in a SafeHandle, so it is not released on its own.
        /// </summary>
        public IntPtr Exo_Api_Pio_PrinterOpen([MarshalAs(UnmanagedType.LPStr)] string strPrinterName, uint dwOptions, uint dwTimeOutMs)
        {
            return printerOpen(strPrinterName, dwOptions, dwTimeOutMs);
        }

        public Boolean Exo_Api_Pio_PrinterClose(IntPtr hPrinterIo)
        {
            // The native close, read-clear, enum-end and validate calls report success with any
            // non-zero value, and these wrappers turn that into true.
            if (printerClose(hPrinterIo) != 0)
                return true;
            return false;
        }

        public uint Exo_Api_Pio_PrinterRead(IntPtr hPrinterIo, [MarshalAs(UnmanagedType.LPArray, SizeConst = 200)] byte[] pubData, uint nData, uint dwTimeoutMs)
        {
            return printerRead(hPrinterIo, pubData, nData, dwTimeoutMs);
        }

        public uint Exo_Api_Pio_PrinterRead(IntPtr hPrinterIo, TS_EXO_API_PCKT_HEADER header, TS_EXO_API_PCKT_STRUCTURE dataStruct, uint dwTimeoutMs)
        {
            int structSize = Marshal.SizeOf(dataStruct);
            byte[] byteArray;
            uint returnValue;

            // The buffer is the struct size plus 4 header bytes, so one read can fill both the
            // header and the packet. Example: a 30-byte struct asks the printer for 34 bytes.
            byteArray = new byte[structSize + 4];

            // The native result is kept and returned as is. The buffer is parsed whatever that
            // result is, so on a short or failed read the structures get whatever bytes the zeroed
            // buffer holds.
            returnValue = Exo_Api_Pio_PrinterRead(hPrinterIo, byteArray, (uint)byteArray.Length, dwTimeoutMs);

            try
            {
                IntPtr buff;
                // A null header skips only the header parse. The first 4 bytes are still treated
                // as header and left out of the body.
                if (header != null)
                {
                    buff = Marshal.AllocHGlobal(4);
                    Marshal.Copy(byteArray, 0, buff, 4);
                    Marshal.PtrToStructure(buff, header);
                    Marshal.FreeHGlobal(buff);
                }

                // The packet body starts at byte 4, right after the header, and is copied into
                // unmanaged memory because PtrToStructure needs a pointer, not a managed array.
                buff = Marshal.AllocHGlobal(byteArray.Length - 4);
                Marshal.Copy(byteArray, 4, buff, byteArray.Length - 4);
                // PtrToStructure fills the caller's existing object in place, so dataStruct must
                // be an instance of a class with sequential layout, not a boxed struct.
                Marshal.PtrToStructure(buff, dataStruct);
                Marshal.FreeHGlobal(buff);
            }
            catch (AccessViolationException)
            {
                // A zero return tells the caller the read counts as failed when the copy into the
                // structures faulted, even if the native read itself reported a value.
                returnValue = 0;
            }

            return returnValue;
        }

        public Boolean Exo_Api_Pio_PrinterReadClear(IntPtr hPrinterIo)
        {
            if (printerReadClear(hPrinterIo) != 0)
                return true;
            return false;
        }

        public uint Exo_Api_Pio_PrinterWrite(IntPtr hPrinterIo, [MarshalAs(UnmanagedType.LPArray, SizeConst = 200)] byte[] pubData, uint nData, uint dwTimeOutMs)
        {
            return printerWrite(hPrinterIo, pubData,nData,dwTimeOutMs);
        }


        /// <summary>
        /// Writes nData of data string pubData to hPrinterIo
        /// </summary>
        /// <param name="hPrinterIo">Printer handle</param>
        /// <param name="pubData">Data string to print</param>
        /// <param name="nData">Size of string to write</param>
        /// <param name="dwTimeOutMs">timeout in millisec</param>
        /// <returns>D_EXO_API_ERR_NONE or various errors</returns>
        public uint Exo_Api_Pio_PrinterWrite(IntPtr hPrinterIo, char[] pubData, uint nData, uint dwTimeOutMs)
        {
            uint numWrite = nData;

            // Writes at most as many chars as the array holds, so an nData larger than the array
            // cannot read past its end. An nData of zero sends an empty buffer.
            if (pubData.Length < numWrite)
            {
                numWrite = (uint)pubData.Length;
            }

            byte[] tempData = new byte[numWrite];

            for (uint i = 0; i < numWrite; i++)
            {
                // Each char is cut to its low 8 bits, so only characters up to 0xFF arrive
                // unchanged, and higher characters lose their upper byte.
                tempData[i] = (byte)pubData[i];
            }

            return printerWrite(hPrinterIo, tempData, numWrite, dwTimeOutMs);
        }

        public uint Exo_Api_Pio_PrinterPrintImage(IntPtr hPrinterIo, [MarshalAs(UnmanagedType.LPStr)] string strFile, uint dwTimeOutMs)
        {
            return printerPrintImage(hPrinterIo, strFile, dwTimeOutMs);
        }



        public IntPtr Exo_Api_Pe_PrinterEnumStart()
        {
            return printerEnumStart();
        }

        public Boolean Exo_Api_Pe_PrinterEnumEnd(IntPtr hPrinterEnum)
        {
            if (printerEnumEnd(hPrinterEnum) != 0)
                return true;
            return false;
        }

        public String Exo_Api_Pe_PrinterEnum(IntPtr hPrinterEnum, Boolean fReset)
        {
            // The 512-byte buffer matches the SizeConst of the native enum-name call. The name
            // ends at the first zero byte, where the native string ends.
            byte[] ret = new byte[512];
            uint boolReset;

            // The native call expects the reset flag as a 32-bit integer, 1 or 0, not as a managed
            // Boolean.
            if (fReset)
                boolReset = 1;
            else
                boolReset = 0;

            // Only a native result of exactly 1 counts as a name. Any other value, including the
            // end-of-enumeration error, gives null.
            if (printerEnumName(hPrinterEnum, ret, Convert.ToUInt32(ret.Length), boolReset) == 1)
            {
                return Encoding.UTF8.GetString(ret, 0, ret.Length).Split('\0')[0];
            }
            else return null;
        }


        public Boolean Exo_Api_Pe_ValidatePrinterName([MarshalAs(UnmanagedType.LPStr)] string strPrinter)
        {
            if (printerValidateName(strPrinter) != 0)
                return true;
            return false;
        }


        /// <summary>
        /// Returns the error saved by the marshaller. The delegates here do not set SetLastError,
        /// so the value is not known to come from these native calls.
        /// </summary>
        public static Int32 GetLastError()
        {
            return Marshal.GetLastWin32Error();
        }


        #region Packet Header

        /// <summary>
        /// Base class used only to type the packet argument of the structured read. Marshal.SizeOf
        /// on a derived class counts just that class's own sequential fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet=CharSet.Ansi)]
        public abstract class TS_EXO_API_PCKT_STRUCTURE
        {
        }


        /// <summary>
        /// Exactly 4 bytes with Pack = 1, which matches the 4 bytes the structured read reserves
        /// ahead of the packet body.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public class TS_EXO_API_PCKT_HEADER
        {
            public byte ubSync1;			/// <summary> first sync string must be 0x02 </summary>
            public byte ubSync2;			/// <summary> second sync string must be 0x10 </summary>
            public byte ubId;				/// <summary> identifies which flavor of packet this is see D_EXO_API_DATA_PACKET_ID_PRINTER_... </summary>
            /// <summary>
            /// With ubLength a single byte, a packet body can be at most 255 bytes.
            /// </summary>
            public byte ubLength;			/// <summary> number of bytes in the following structure </summary>
        };

        #endregion

        #endregion
    }
}
