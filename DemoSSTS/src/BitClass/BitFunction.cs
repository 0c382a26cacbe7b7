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
            int bitFlag = (byte)((temp >> bitNumber) & 0x01);
            return bitFlag;
        }
        public byte SetBitFlag(byte FlagNumber, int flagNumber, int Valuebit)
        {
            int temp = FlagNumber & 0xFF;
            // Clears the bit and then ORs in the low bit of Valuebit, so any odd value sets it.
            // Example: SetBitFlag(0x0F, 2, 0) gives 0x0B.
            byte setBitFlag = (byte)((temp & ~(1 << flagNumber)) | ((Valuebit & 1) << flagNumber));
            return setBitFlag;
        }

    }


}
