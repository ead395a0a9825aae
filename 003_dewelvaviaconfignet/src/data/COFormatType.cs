/*
 * Format codes numbered 0 to 17 with explicit values, so reordering members changes no number.
 */
namespace de.welvavia.config_net.data
{
    public enum COFormatType : int
    {
        co1Bit = 0,
        co8Bit = 1,
        co8BitRTR = 2,
        co16Bit = 3,
        co8Bit_255 = 4,
        co8Bit_127 = 5,
        co16Bit_65k = 6,
        co16Bit_32k = 7,
        co32Bit_4M = 8,
        co32Bit_2M = 9,
        co14Byte = 10,
        coTime = 11,
        coDate = 12,
        co4Bit = 13,
        co4Byte = 14,
        co2Bit = 15,
        coDali = 16,
        coSammel = 17,
    }
}
