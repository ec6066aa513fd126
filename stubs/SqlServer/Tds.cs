// Part of the SQL Server stand-in (see Program.cs): reading and writing TDS packets and tokens.
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
	/// <summary>Reads a request payload: little-endian numbers, UCS-2 strings.</summary>
	public class TdsReader
	{
		private readonly byte[] _data;
		public int Pos;

		public TdsReader(byte[] data, int pos = 0) { _data = data; Pos = pos; }

		public bool AtEnd { get { return Pos >= _data.Length; } }
		public byte Byte() { return _data[Pos++]; }
		public ushort UShort() { ushort v = BitConverter.ToUInt16(_data, Pos); Pos += 2; return v; }
		public int Int() { int v = BitConverter.ToInt32(_data, Pos); Pos += 4; return v; }
		public uint UInt() { uint v = BitConverter.ToUInt32(_data, Pos); Pos += 4; return v; }
		public ulong ULong() { ulong v = BitConverter.ToUInt64(_data, Pos); Pos += 8; return v; }
		public byte[] Bytes(int n) { byte[] b = new byte[n]; Array.Copy(_data, Pos, b, 0, n); Pos += n; return b; }
		public string Unicode(int chars) { string s = Encoding.Unicode.GetString(_data, Pos, chars * 2); Pos += chars * 2; return s; }
		public string BVarChar() { return Unicode(Byte()); }

		/// <summary>Skips ALL_HEADERS and returns the transaction descriptor it carries, if any.</summary>
		public ulong AllHeaders()
		{
			int start = Pos;
			int total = Int();
			ulong descriptor = 0;
			while (Pos < start + total)
			{
				int at = Pos;
				int length = Int();
				if (UShort() == 2)
					descriptor = ULong();
				Pos = at + length;
			}
			return descriptor;
		}

		/// <summary>A partially length-prefixed value: total length, chunks, a zero terminator.</summary>
		public byte[] Plp()
		{
			if (ULong() == ulong.MaxValue)
				return null;
			var buffer = new MemoryStream();
			for (int chunk = Int(); chunk > 0; chunk = Int())
				buffer.Write(Bytes(chunk), 0, chunk);
			return buffer.ToArray();
		}

		/// <summary>
		/// Reads a parameter's TYPE_INFO and value. Returns the value as the SQL Server type's .NET
		/// counterpart, or DBNull.
		/// </summary>
		public object TypedValue()
		{
			byte type = Byte();
			switch (type)
			{
				case 0x26: // INTN
				{
					Byte();
					int length = Byte();
					switch (length)
					{
						case 0: return DBNull.Value;
						case 1: return Byte();
						case 2: return (short)UShort();
						case 4: return Int();
						default: return (long)ULong();
					}
				}
				case 0x68: // BITN
					Byte();
					return Byte() == 0 ? DBNull.Value : (object)(Byte() != 0);
				case 0x6D: // FLTN
				{
					Byte();
					int length = Byte();
					if (length == 0) return DBNull.Value;
					return length == 4 ? (object)BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0);
				}
				case 0x6A: // DECIMALN
				case 0x6C: // NUMERICN
				{
					Byte(); Byte();
					byte scale = Byte();
					int length = Byte();
					if (length == 0) return DBNull.Value;
					bool positive = Byte() == 1;
					byte[] magnitude = new byte[16];
					Array.Copy(Bytes(length - 1), magnitude, length - 1);
					return new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4),
						BitConverter.ToInt32(magnitude, 8), !positive, scale);
				}
				case 0x6E: // MONEYN
				{
					Byte();
					int length = Byte();
					if (length == 0) return DBNull.Value;
					long money = length == 4 ? Int() : ((long)Int() << 32) | UInt();
					return money / 10000m;
				}
				case 0x6F: // DATETIMN
				{
					Byte();
					int length = Byte();
					if (length == 0) return DBNull.Value;
					if (length == 4)
						return new DateTime(1900, 1, 1).AddDays(UShort()).AddMinutes(UShort());
					return new DateTime(1900, 1, 1).AddDays(Int()).AddMilliseconds(UInt() * 10 / 3.0);
				}
				case 0x24: // GUID
					Byte();
					return Byte() == 0 ? DBNull.Value : (object)new Guid(Bytes(16));
				case 0xE7: // NVARCHAR
				case 0xEF: // NCHAR
				case 0xA7: // BIGVARCHAR
				case 0xAF: // BIGCHAR
				case 0xA5: // BIGVARBINARY
				case 0xAD: // BIGBINARY
				{
					ushort maxLength = UShort();
					bool binary = type == 0xA5 || type == 0xAD;
					if (!binary) Bytes(5); // collation
					byte[] bytes;
					if (maxLength == 0xFFFF)
						bytes = Plp();
					else
					{
						ushort length = UShort();
						bytes = length == 0xFFFF ? null : Bytes(length);
					}
					return Decode(bytes, type);
				}
				case 0x23: // TEXT
				case 0x63: // NTEXT
				case 0x22: // IMAGE
				{
					Int();
					if (type != 0x22) Bytes(5);
					int length = Int();
					return Decode(length == -1 ? null : Bytes(length), type);
				}
				default:
					throw new NotSupportedException("TDS data type 0x" + type.ToString("X2") + " is not supported by the stand-in.");
			}
		}

		private static object Decode(byte[] bytes, byte type)
		{
			if (bytes == null) return DBNull.Value;
			if (type == 0xA5 || type == 0xAD || type == 0x22) return bytes;
			if (type == 0xE7 || type == 0xEF || type == 0x63) return Encoding.Unicode.GetString(bytes);
			return Encoding.Latin1.GetString(bytes);
		}
	}

	/// <summary>Builds a response payload of tokens.</summary>
	public class TdsWriter
	{
		// Latin1_General_CI_AS: LCID 0x0409, case-insensitive, accent-sensitive, sort 52.
		public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

		private readonly MemoryStream _buffer = new MemoryStream();

		public void Byte(int v) { _buffer.WriteByte((byte)v); }
		public void UShort(int v) { Bytes(BitConverter.GetBytes((ushort)v)); }
		public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
		public void Long(long v) { Bytes(BitConverter.GetBytes(v)); }
		public void Bytes(byte[] b) { _buffer.Write(b, 0, b.Length); }
		public void BVarChar(string s) { Byte(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
		public void UsVarChar(string s) { UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
		public byte[] ToArray() { return _buffer.ToArray(); }

		/// <summary>A token whose body is prefixed by its two-byte length.</summary>
		public void Token(int token, Action<TdsWriter> body)
		{
			var inner = new TdsWriter();
			body(inner);
			byte[] bytes = inner.ToArray();
			Byte(token);
			UShort(bytes.Length);
			Bytes(bytes);
		}

		public void EnvChange(int type, byte[] newValue, byte[] oldValue)
		{
			Token(0xE3, t => { t.Byte(type); t.Byte(newValue.Length); t.Bytes(newValue); t.Byte(oldValue.Length); t.Bytes(oldValue); });
		}

		public void EnvChange(int type, string newValue, string oldValue)
		{
			Token(0xE3, t => { t.Byte(type); t.BVarChar(newValue); t.BVarChar(oldValue); });
		}

		/// <summary>DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF).</summary>
		public void Done(int token, int status, int command, long rows)
		{
			Byte(token); UShort(status); UShort(command); Long(rows);
		}

		public void Error(int number, string message)
		{
			Token(0xAA, t =>
			{
				t.Int(number); t.Byte(1); t.Byte(16);
				t.UsVarChar(message); t.BVarChar("localhost"); t.BVarChar(""); t.Int(1);
			});
		}

		/// <summary>Sends the payload as packets of type 4 (tabular result).</summary>
		public void Send(NetworkStream stream, int packetSize)
		{
			byte[] payload = ToArray();
			int chunk = packetSize - 8, offset = 0, id = 1;
			do
			{
				int length = Math.Min(chunk, payload.Length - offset);
				byte[] packet = new byte[length + 8];
				packet[0] = 4;
				packet[1] = (byte)(offset + length >= payload.Length ? 1 : 0);
				packet[2] = (byte)((length + 8) >> 8);
				packet[3] = (byte)(length + 8);
				// Bytes 4 and 5 (SPID) stay zero, where SQL Server puts the session's process ID
				// in every response packet.
				packet[6] = (byte)id++;
				Array.Copy(payload, offset, packet, 8, length);
				stream.Write(packet, 0, packet.Length);
				offset += length;
			} while (offset < payload.Length);
		}
	}

	/// <summary>How one result column is sent: its TYPE_INFO and each value.</summary>
	public class TdsColumn
	{
		private readonly Type _type;
		private readonly byte _scale;
		private readonly bool _long;

		/// <summary>Picks the type from the column's values: decimals take the largest scale
		/// seen, strings and binaries longer than 8000 bytes go as (max) types.</summary>
		public TdsColumn(Type type, IEnumerable<object> values)
		{
			_type = type;
			foreach (object value in values)
			{
				if (value is decimal d) _scale = Math.Max(_scale, (byte)((decimal.GetBits(d)[3] >> 16) & 0xFF));
				if (value is string s && s.Length > 4000) _long = true;
				if (value is byte[] b && b.Length > 8000) _long = true;
			}
		}

		public void TypeInfo(TdsWriter w)
		{
			if (_type == typeof(int) || _type == typeof(short) || _type == typeof(long) || _type == typeof(byte))
			{ w.Byte(0x26); w.Byte(Size()); }
			else if (_type == typeof(bool)) { w.Byte(0x68); w.Byte(1); }
			else if (_type == typeof(double) || _type == typeof(float)) { w.Byte(0x6D); w.Byte(8); }
			else if (_type == typeof(decimal)) { w.Byte(0x6A); w.Byte(17); w.Byte(38); w.Byte(_scale); }
			else if (_type == typeof(DateTime)) { w.Byte(0x6F); w.Byte(8); }
			else if (_type == typeof(Guid)) { w.Byte(0x24); w.Byte(16); }
			else if (_type == typeof(byte[])) { w.Byte(0xA5); w.UShort(_long ? 0xFFFF : 8000); }
			else { w.Byte(0xE7); w.UShort(_long ? 0xFFFF : 8000); w.Bytes(TdsWriter.Collation); }
		}

		private int Size()
		{
			return _type == typeof(long) ? 8 : _type == typeof(short) ? 2 : _type == typeof(byte) ? 1 : 4;
		}

		public void Value(TdsWriter w, object value)
		{
			bool isNull = value == null || value is DBNull;
			if (_type == typeof(byte[]) || _type == typeof(string) || !IsKnown())
			{
				byte[] bytes = isNull ? null : value is byte[] b ? b : Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
				if (_long)
				{
					if (bytes == null) { w.Long(-1); return; }
					w.Long(bytes.Length);
					if (bytes.Length > 0) { w.Int(bytes.Length); w.Bytes(bytes); }
					w.Int(0);
				}
				else if (bytes == null) w.UShort(0xFFFF);
				else { w.UShort(bytes.Length); w.Bytes(bytes); }
				return;
			}
			if (isNull) { w.Byte(0); return; }
			if (_type == typeof(int)) { w.Byte(4); w.Int((int)value); }
			else if (_type == typeof(short)) { w.Byte(2); w.UShort((short)value); }
			else if (_type == typeof(long)) { w.Byte(8); w.Long((long)value); }
			else if (_type == typeof(byte)) { w.Byte(1); w.Byte((byte)value); }
			else if (_type == typeof(bool)) { w.Byte(1); w.Byte((bool)value ? 1 : 0); }
			else if (_type == typeof(double) || _type == typeof(float)) { w.Byte(8); w.Bytes(BitConverter.GetBytes(Convert.ToDouble(value))); }
			else if (_type == typeof(Guid)) { w.Byte(16); w.Bytes(((Guid)value).ToByteArray()); }
			else if (_type == typeof(DateTime))
			{
				DateTime t = (DateTime)value;
				w.Byte(8);
				w.Int((t.Date - new DateTime(1900, 1, 1)).Days);
				w.Int((int)Math.Round(t.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0)));
			}
			else
			{
				decimal d = decimal.Round((decimal)value, _scale);
				decimal scaled = Math.Abs(d) * Pow10(_scale);
				int[] bits = decimal.GetBits(decimal.Truncate(scaled));
				w.Byte(17);
				w.Byte(d < 0 ? 0 : 1);
				w.Int(bits[0]); w.Int(bits[1]); w.Int(bits[2]); w.Int(0);
			}
		}

		private bool IsKnown()
		{
			return _type == typeof(int) || _type == typeof(short) || _type == typeof(long) || _type == typeof(byte)
				|| _type == typeof(bool) || _type == typeof(double) || _type == typeof(float) || _type == typeof(decimal)
				|| _type == typeof(DateTime) || _type == typeof(Guid);
		}

		private static decimal Pow10(int n)
		{
			decimal p = 1;
			for (int i = 0; i < n; i++) p *= 10;
			return p;
		}
	}
}
