using Xunit;

namespace Exo_ApiWrapper_NET
{
    public class StatusDecodingTests
    {
        [Fact]
        public void WhatAndWhenHelpersDecodeTheTwoBytesOfWError()
        {
            // The high byte 0x02 is checked against "what" codes and the low byte 0x01 against
            // "when" codes. Only the matching constant yields 1.
            ushort wError = 0x0201;

            Assert.Equal(1, ExoApiWrapper.D_EXO_API_PRINTER_STATUS_PEW_MSB_WHAT_ERROR(wError, ExoApiWrapper.D_EXO_API_PRINTER_STATUS_PEW_MSB_WHAT_CUTTER_JAMMED));
            Assert.Equal(0, ExoApiWrapper.D_EXO_API_PRINTER_STATUS_PEW_MSB_WHAT_ERROR(wError, ExoApiWrapper.D_EXO_API_PRINTER_STATUS_PEW_MSB_WHAT_PAPER_JAMMED));
            Assert.Equal(1, ExoApiWrapper.D_EXO_API_PRINTER_STATUS_PEW_LSB_WHEN_ERROR(wError, ExoApiWrapper.D_EXO_API_PRINTER_STATUS_PEW_LSB_WHEN_DURING_PRINT));
            Assert.Equal(0, ExoApiWrapper.D_EXO_API_PRINTER_STATUS_PEW_LSB_WHEN_ERROR(wError, ExoApiWrapper.D_EXO_API_PRINTER_STATUS_PEW_LSB_WHEN_WHILE_IDLE));
        }
    }
}
