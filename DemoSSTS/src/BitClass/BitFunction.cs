namespace BitClass
{
    public class BitFunction
    {
        /// <summary>
        /// Only the low 8 bits of number are examined; bitNumber should be 0..7.
        /// </summary>
        public int GetBitFlag(int number, int bitNumber)
        {
            int temp = number & 0xFF;
            int bitFlag = (temp >> bitNumber) & 0x01;
            return bitFlag;
        }
        public byte SetBitFlag(byte number, int bitNumber, int valueBit)
        {
            int temp = number & 0xFF;
            // Clears the bit and then ORs in the low bit of valueBit, so any odd value sets it.
            // Example: SetBitFlag(0x0F, 2, 0) gives 0x0B.
            byte setBitFlag = (byte)((temp & ~(1 << bitNumber)) | ((valueBit & 1) << bitNumber));
            return setBitFlag;
        }

    }


}
