// Stand-in for Lidgren.Network's NetBuffer: bits packed least-significant first at any bit position.
using System;
using System.Reflection;
using System.Text;

namespace Lidgren.Network
{
	public class NetBuffer
	{
		byte[] data;
		int bitLength;

		public long Position { get; set; }

		public byte[] Data
		{
			get { return data; }
			set { data = value; }
		}

		public int LengthBits
		{
			get { return bitLength; }
			set { EnsureBits(value); bitLength = value; }
		}

		public int LengthBytes
		{
			get { return (bitLength + 7) >> 3; }
			set { LengthBits = value * 8; }
		}

		void EnsureBits(int bits)
		{
			int bytes = (bits + 7) >> 3;
			if (data == null)
				data = new byte[Math.Max(bytes, 16)];
			else if (data.Length < bytes)
				Array.Resize(ref data, Math.Max(bytes, data.Length * 2));
		}

		// ---- raw bits ----

		void WriteBits(ulong value, int numberOfBits)
		{
			EnsureBits(bitLength + numberOfBits);
			int pos = bitLength;
			while (numberOfBits > 0)
			{
				int off = pos & 7, take = Math.Min(8 - off, numberOfBits);
				int mask = ((1 << take) - 1) << off;
				data[pos >> 3] = (byte)((data[pos >> 3] & ~mask) | (((int)value << off) & mask));
				value >>= take;
				pos += take;
				numberOfBits -= take;
			}
			bitLength = pos;
		}

		ulong PeekBits(long pos, int numberOfBits)
		{
			ulong result = 0;
			int shift = 0;
			while (numberOfBits > 0)
			{
				int off = (int)(pos & 7), take = Math.Min(8 - off, numberOfBits);
				result |= (ulong)((data[pos >> 3] >> off) & ((1 << take) - 1)) << shift;
				shift += take;
				pos += take;
				numberOfBits -= take;
			}
			return result;
		}

		ulong ReadBits(int numberOfBits)
		{
			ulong v = PeekBits(Position, numberOfBits);
			Position += numberOfBits;
			return v;
		}

		public void Write(byte[] source, int offset, int numberOfBytes)
		{
			if ((bitLength & 7) == 0)
			{
				EnsureBits(bitLength + numberOfBytes * 8);
				Buffer.BlockCopy(source, offset, data, bitLength >> 3, numberOfBytes);
				bitLength += numberOfBytes * 8;
			}
			else
			{
				for (int i = 0; i < numberOfBytes; i++)
					WriteBits(source[offset + i], 8);
			}
		}

		public void Write(byte[] source) { Write(source, 0, source.Length); }

		public byte[] PeekBytes(int numberOfBytes)
		{
			byte[] result = new byte[numberOfBytes];
			if ((Position & 7) == 0)
				Buffer.BlockCopy(data, (int)(Position >> 3), result, 0, numberOfBytes);
			else
				for (int i = 0; i < numberOfBytes; i++)
					result[i] = (byte)PeekBits(Position + i * 8, 8);
			return result;
		}

		public byte[] ReadBytes(int numberOfBytes)
		{
			byte[] result = PeekBytes(numberOfBytes);
			Position += numberOfBytes * 8;
			return result;
		}

		// ---- writes ----

		public void Write(bool value) { WriteBits(value ? 1UL : 0UL, 1); }
		public void Write(byte source) { WriteBits(source, 8); }
		public void Write(int source) { WriteBits((uint)source, 32); }
		public void Write(uint source) { WriteBits(source, 32); }
		public void Write(long source) { WriteBits((ulong)source, 64); }
		public void Write(ulong source) { WriteBits(source, 64); }
		public void Write(float source) { WriteBits(BitConverter.SingleToUInt32Bits(source), 32); }
		public void Write(double source) { WriteBits(BitConverter.DoubleToUInt64Bits(source), 64); }
		public void Write(uint source, int numberOfBits) { WriteBits(source, numberOfBits); }

		/// <summary>Sign-magnitude: the top bit is the sign, a negative v stores -v-1.</summary>
		public void Write(int source, int numberOfBits)
		{
			// Lidgren writes a full 32-bit value as plain two's complement; this stub uses the
			// sign-magnitude form at 32 bits too, so negative 32-bit values come out differently
			// from Lidgren's encoding.
			uint signBit = 1u << (numberOfBits - 1);
			uint v = source < 0 ? (uint)(-source - 1) | signBit : (uint)source & ~signBit;
			WriteBits(v, numberOfBits);
		}

		public void WriteUnitSingle(float value, int numberOfBits)
		{
			WriteBits((uint)(((1UL << numberOfBits) - 1) * value), numberOfBits);
		}

		public void WriteSignedSingle(float value, int numberOfBits)
		{
			WriteUnitSingle((value + 1f) * 0.5f, numberOfBits);
		}

		public void WriteVariableUInt32(uint value)
		{
			do
			{
				byte b = (byte)(value & 0x7F);
				value >>= 7;
				WriteBits(value != 0 ? b | 0x80u : b, 8);
			} while (value != 0);
		}

		public void Write(string source)
		{
			byte[] bytes = string.IsNullOrEmpty(source) ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(source);
			WriteVariableUInt32((uint)bytes.Length);
			Write(bytes);
		}

		/// <summary>Appends exactly buffer.LengthBits bits.</summary>
		public void Write(NetBuffer buffer)
		{
			int bits = buffer.LengthBits;
			if (bits == 0)
				return;
			Write(buffer.Data, 0, bits >> 3);
			if ((bits & 7) != 0)
				WriteBits(buffer.Data[bits >> 3], bits & 7);
		}

		public void WritePadBits()
		{
			LengthBits = (bitLength + 7) & ~7;
		}

		// ---- reads and peeks ----

		public bool ReadBoolean() { return ReadBits(1) != 0; }
		public byte ReadByte() { return (byte)ReadBits(8); }
		public int ReadInt32() { return (int)(uint)ReadBits(32); }
		public uint ReadUInt32() { return (uint)ReadBits(32); }
		public uint ReadUInt32(int numberOfBits) { return (uint)ReadBits(numberOfBits); }
		public long ReadInt64() { return (long)ReadBits(64); }
		public ulong ReadUInt64() { return ReadBits(64); }
		public float ReadSingle() { return BitConverter.UInt32BitsToSingle((uint)ReadBits(32)); }
		public float ReadFloat() { return ReadSingle(); }
		public double ReadDouble() { return BitConverter.UInt64BitsToDouble(ReadBits(64)); }
		public uint PeekUInt32(int numberOfBits) { return (uint)PeekBits(Position, numberOfBits); }

		public int ReadInt32(int numberOfBits)
		{
			uint v = (uint)ReadBits(numberOfBits);
			// Reverses the sign-magnitude form of Write(int, int) at 32 bits too, where Lidgren
			// returns the raw bits unchanged.
			uint signBit = 1u << (numberOfBits - 1);
			return (v & signBit) != 0 ? -(int)(v & ~signBit) - 1 : (int)v;
		}

		public float ReadUnitSingle(int numberOfBits)
		{
			uint enc = (uint)ReadBits(numberOfBits);
			return (float)(enc + 1.0) / (float)((1UL << numberOfBits));
		}

		public float ReadSignedSingle(int numberOfBits)
		{
			return (ReadUnitSingle(numberOfBits) - 0.5f) * 2f;
		}

		public uint ReadVariableUInt32()
		{
			uint result = 0;
			int shift = 0;
			byte b;
			do
			{
				b = ReadByte();
				result |= (uint)(b & 0x7F) << shift;
				shift += 7;
			} while ((b & 0x80) != 0);
			return result;
		}

		public string ReadString()
		{
			int count = (int)ReadVariableUInt32();
			return count == 0 ? string.Empty : Encoding.UTF8.GetString(ReadBytes(count));
		}

		public void ReadPadBits()
		{
			Position = (Position + 7) & ~7L;
		}

		// ---- reflection: declared instance fields (public and non-public) in name order ----

		static FieldInfo[] SortedFields(object ob)
		{
			// Lidgren's one-argument WriteAllFields takes public instance fields, inherited ones
			// included; this stub also takes non-public fields and only takes those declared on
			// the object's own type.
			FieldInfo[] fields = ob.GetType().GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Array.Sort(fields, (a, b) => string.CompareOrdinal(a.Name, b.Name));
			return fields;
		}

		public void WriteAllFields(object ob)
		{
			foreach (FieldInfo f in SortedFields(ob))
			{
				switch (f.GetValue(ob))
				{
					case bool v: Write(v); break;
					case byte v: Write(v); break;
					case sbyte v: Write((byte)v); break;
					case short v: WriteBits((ushort)v, 16); break;
					case ushort v: WriteBits(v, 16); break;
					case int v: Write(v); break;
					case uint v: Write(v); break;
					case long v: Write(v); break;
					case ulong v: Write(v); break;
					case float v: Write(v); break;
					case double v: Write(v); break;
					case string v: Write(v); break;
					case null when f.FieldType == typeof(string): Write((string)null); break;
					default: throw new NotSupportedException("WriteAllFields: field " + f.Name + " of type " + f.FieldType);
				}
			}
		}

		public void ReadAllFields(object ob)
		{
			foreach (FieldInfo f in SortedFields(ob))
			{
				Type t = f.FieldType;
				object v;
				if (t == typeof(bool)) v = ReadBoolean();
				else if (t == typeof(byte)) v = ReadByte();
				else if (t == typeof(sbyte)) v = (sbyte)ReadByte();
				else if (t == typeof(short)) v = (short)ReadBits(16);
				else if (t == typeof(ushort)) v = (ushort)ReadBits(16);
				else if (t == typeof(int)) v = ReadInt32();
				else if (t == typeof(uint)) v = ReadUInt32();
				else if (t == typeof(long)) v = ReadInt64();
				else if (t == typeof(ulong)) v = ReadUInt64();
				else if (t == typeof(float)) v = ReadSingle();
				else if (t == typeof(double)) v = ReadDouble();
				else if (t == typeof(string)) v = ReadString();
				else throw new NotSupportedException("ReadAllFields: field " + f.Name + " of type " + t);
				f.SetValue(ob, v);
			}
		}
	}
}
