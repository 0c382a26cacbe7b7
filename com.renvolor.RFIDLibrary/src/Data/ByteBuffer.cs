/*
 * Holds a fixed-size byte array with a cursor and a chosen byte order, for building and parsing
 * binary data. Each put writes at the cursor and each get reads from it, and both move the cursor
 * forward by the bytes moved; rewind or position(int) moves it back. Multi-byte values pass
 * through BitConverter in host order, and the toBE/toLE helpers swap bytes only when the host
 * order differs from the requested one. Calls return the buffer, so they chain, e.g.
 * allocate(6).putShort(1).putInt(2).
 */
using System;
using System.Text;

namespace com.renvolor.RFIDLibrary.Data
{
	internal class ByteBuffer
	{
		public enum ByteOrder 
		{
			BIG_ENDIAN,
			LITTLE_ENDIAN
		}

		/// <summary>
		/// Defaults to BIG_ENDIAN, the enum's zero value, until order(bo) is called.
		/// </summary>
		private ByteOrder m_byte_order;
		/// <summary>
		/// Null only after the parameterless constructor, in which case hasArray is false and array
		/// throws.
		/// </summary>
		private byte[] m_buffer;
		private int m_position;

		internal ByteBuffer(int capacity) {
			m_buffer = new byte[capacity];
		}

		internal ByteBuffer(byte[] array) {
			// Clone makes a separate copy, so later writes do not reach the caller's array; the
			// position starts at 0.
			m_buffer = (byte[])array.Clone();
		}

		private short swap(short value) {
			// The masks discard sign extension from the int promotion, e.g. 0x1234 becomes 0x3412.
			return (short)((value << 8 & 0xff00) | (value >> 8 & 0x00ff));
		}
		private int swap(int value) {
			short a = (short)(value & 0xffff);
			short d = (short)((value & 0xffff0000) >> 16);
			short b = swap(a);
			short c = swap(d);
			// Byte-swaps each 16-bit half and exchanges the halves, e.g. 0x11223344 gives b=0x4433
			// and c=0x2211, so the result is 0x44332211. The ushort cast keeps a negative c from
			// filling the top bits.
			return (int)((b << 16) | unchecked ((ushort)c));
		}
		private long swap(long value) {
			int a = (int)(value & 0xffffffff);
			// Shifting as ulong avoids sign extension when the top bit is set, and the uint cast
			// below does the same for the low half.
			int d = (int)(((ulong)value & 0xffffffff00000000UL) >> 32);
			int b = swap(a);
			int c = swap(d);
			return ((long)b << 32) | ((uint)c);
		}

		private short toBE(short value) {
			// BitConverter works in host order, so only a little-endian host needs a swap to
			// produce big-endian bytes.
			if (BitConverter.IsLittleEndian) {
				return swap(value);
			}
			return value;
		}
		private int toBE(int value) {
			if (BitConverter.IsLittleEndian) {
				return swap(value);
			}
			return value;
		}
		private long toBE(long value) {
			if (BitConverter.IsLittleEndian) {
				return swap(value);
			}
			return value;
		}

		private short toLE(short value) {
			if (BitConverter.IsLittleEndian) {
				return value;
			}
			return swap(value);
		}
		private int toLE(int value) {
			if (BitConverter.IsLittleEndian) {
				return value;
			}
			return swap(value);
		}
		private long toLE(long value) {
			if (BitConverter.IsLittleEndian) {
				return value;
			}
			return swap(value);
		}

		public ByteBuffer()
		{

		}

		public ByteBuffer putShort(short value)
		{
			short _value = 0;
			// Swapping before GetBytes makes the host-order bytes come out in the chosen order,
			// e.g. a big-endian 0x0102 is written as 01 02.
			switch (m_byte_order)
			{
				case ByteOrder.BIG_ENDIAN:
					_value = toBE(value);
					break;
				case ByteOrder.LITTLE_ENDIAN:
					_value = toLE(value);
					break;
			}
			byte[] converted = BitConverter.GetBytes(_value);
			// There is no capacity check: writing past the end makes Array.Copy throw before the
			// position changes.
			Array.Copy(converted, 0, m_buffer, m_position, converted.Length);
			m_position += converted.Length;
			return this;
		}

		public ByteBuffer putInt(int value)
		{
			int _value = 0;
			switch (m_byte_order)
			{
				case ByteOrder.BIG_ENDIAN:
					_value = toBE(value);
					break;
				case ByteOrder.LITTLE_ENDIAN:
					_value = toLE(value);
					break;
			}
			byte[] converted = BitConverter.GetBytes(_value);
			Array.Copy(converted, 0, m_buffer, m_position, converted.Length);
			m_position += converted.Length;
			return this;
		}

		public ByteOrder order()
		{
			return m_byte_order;
		}

		public ByteBuffer order(ByteOrder bo)
		{
			m_byte_order = bo;
			return this;
		}

		public int position()
		{
			return m_position;
		}

		public ByteBuffer position(int newPosition)
		{
			// Accepts 0 through the capacity inclusive, so the position just past the last byte is
			// allowed.
			if ((newPosition < 0) || (newPosition > m_buffer.Length))
			{
				throw new System.Exception("ByteBuffer: position must be >= 0 and < buffer capacity");
			}
			m_position = newPosition;
			return this;
		}

		public static ByteBuffer allocate(int capacity)
		{
			return new ByteBuffer(capacity);
		}

		public bool hasArray()
		{
			return (m_buffer != null);
		}

		public byte[] array()
		{
			if (!hasArray())
			{
				throw new System.Exception("ByteBuffer: no valid backs available");
			}
			// Returns the live backing array, not a copy, so changes made through it are seen by
			// later gets.
			return m_buffer;
		}

		public static ByteBuffer wrap(byte[] array)
		{
			return new ByteBuffer(array);
		}

		public int capacity()
		{
			return m_buffer.Length;
		}

		public ByteBuffer rewind()
		{
			// Only the cursor is reset; the contents and byte order stay.
			m_position = 0;
			return this;
		}

		public short getShort()
		{
			// Reads in host order and then applies the same swap, which undoes itself; if fewer
			// than 2 bytes are left, ToInt16 throws before the cursor moves.
			short _value = BitConverter.ToInt16(m_buffer, m_position);
			m_position += 2;
			switch (m_byte_order)
			{
				case ByteOrder.BIG_ENDIAN:
					_value = toBE(_value);
					break;
				case ByteOrder.LITTLE_ENDIAN:
					_value = toLE(_value);
					break;
			}
			return _value;
		}
		public int getInt()
		{
			int _value = BitConverter.ToInt32(m_buffer, m_position);
			m_position += 4;
			switch (m_byte_order)
			{
				case ByteOrder.BIG_ENDIAN:
					_value = toBE(_value);
					break;
				case ByteOrder.LITTLE_ENDIAN:
					_value = toLE(_value);
					break;
			}
			return _value;
		}
		public long getLong()
		{
			long _value = BitConverter.ToInt64(m_buffer, m_position);
			m_position += 8;
			switch (m_byte_order)
			{
				case ByteOrder.BIG_ENDIAN:
					_value = toBE(_value);
					break;
				case ByteOrder.LITTLE_ENDIAN:
					_value = toLE(_value);
					break;
			}
			return _value;
		}

		public ByteBuffer put(byte b)
		{
			m_buffer[m_position++] = b;
			return this;
		}

		public ByteBuffer put(byte[] src)
		{
			Array.Copy(src, 0, m_buffer, m_position, src.Length);
			m_position += src.Length;
			return this;
		}

		/// <summary>
		/// Copies length bytes from the cursor into dst starting at offset; if too few bytes are
		/// left, Array.Copy throws and the cursor stays.
		/// </summary>
		public ByteBuffer get(byte[] dst, int offset, int length)
		{
			Array.Copy(m_buffer, m_position, dst, offset, length);
			m_position += length;
			return this;
		}
	}
}
