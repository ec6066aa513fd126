// Part of the SQL Server stand-in (see Program.cs): one client connection.
//
// How requests map to PostgreSQL:
// - An RPC call of procedure P with parameters @a, @b runs SELECT * FROM P(a => ..., b => ...)
//   (names folded to lower case, values sent untyped so that PostgreSQL casts them to the
//   function's declared types; ReturnValue parameters are not sent by the client).
// - The function's result goes back as a result set, except when every column of its result is
//   one of: an output parameter of the call (sent back as RETURNVALUE), return_value (sent back as
//   RETURNSTATUS, the procedure's RETURN value) or rows_affected. rows_affected is the rule for
//   row counts: a procedure that inserts, updates or deletes returns how many rows it touched
//   there, and that count is what the client's ExecuteNonQuery and SqlDataAdapter.Update see.
// - SQL batches and sp_executesql go to PostgreSQL as they are, @name parameters included.
// - Transaction manager requests begin, commit and roll back a PostgreSQL transaction.
// - PostgreSQL errors come back as ERROR tokens, so the client throws SqlException.
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
	public class Session
	{
		private readonly TcpClient _client;
		private readonly NetworkStream _stream;
		private readonly string _pg;
		private NpgsqlConnection _connection;
		private NpgsqlTransaction _transaction;
		private long _transactionId;
		private int _packetSize = 4096;

		public Session(TcpClient client, string pg)
		{
			_client = client;
			_stream = client.GetStream();
			_pg = pg;
		}

		public void Run()
		{
			try
			{
				while (true)
				{
					byte status;
					byte type;
					byte[] payload = ReadMessage(out type, out status);
					if (payload == null)
						break;
					// The client asks for a reset when it takes a pooled connection again.
					if ((status & 0x18) != 0 && _transaction != null)
						EndTransaction(false);
					var w = new TdsWriter();
					switch (type)
					{
						case 0x12: PreLogin(w); break;
						case 0x10: Login(payload, w); break;
						case 0x01: Batch(payload, w); break;
						case 0x03: Rpc(payload, w); break;
						case 0x0E: TransactionManager(payload, w); break;
						case 0x06: w.Done(0xFD, 0x20, 0, 0); break;
						default: w.Error(50000, "Unsupported TDS packet type " + type); w.Done(0xFD, 0x02, 0, 0); break;
					}
					w.Send(_stream, _packetSize);
				}
			}
			catch (IOException)
			{
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("SQL Server stand-in: " + ex);
			}
			finally
			{
				_transaction?.Dispose();
				_connection?.Dispose();
				_client.Close();
			}
		}

		/// <summary>Reads packets up to the end-of-message one; null when the client has gone.</summary>
		private byte[] ReadMessage(out byte type, out byte status)
		{
			var message = new MemoryStream();
			byte[] header = new byte[8];
			type = 0;
			status = 0;
			while (true)
			{
				if (!ReadFully(header, 8))
					return null;
				type = header[0];
				status |= header[1];
				int length = (header[2] << 8) | header[3];
				byte[] body = new byte[length - 8];
				if (!ReadFully(body, body.Length))
					return null;
				message.Write(body, 0, body.Length);
				if ((header[1] & 0x01) != 0)
					return message.ToArray();
			}
		}

		private bool ReadFully(byte[] buffer, int count)
		{
			int read = 0;
			while (read < count)
			{
				int n = _stream.Read(buffer, read, count - read);
				if (n == 0)
					return false;
				read += n;
			}
			return true;
		}

		private static void PreLogin(TdsWriter w)
		{
			// VERSION (6 bytes), ENCRYPTION = not supported, INSTOPT, THREADID, MARS off.
			byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
			int offset = options.Length * 5 + 1;
			for (int i = 0; i < options.Length; i++)
			{
				w.Byte(i);
				w.Byte(offset >> 8); w.Byte(offset);
				w.Byte(options[i].Length >> 8); w.Byte(options[i].Length);
				offset += options[i].Length;
			}
			w.Byte(0xFF);
			foreach (byte[] option in options)
				w.Bytes(option);
		}

		private void Login(byte[] payload, TdsWriter w)
		{
			var r = new TdsReader(payload, 8);
			_packetSize = Math.Min(Math.Max(r.Int(), 512), 32767);
			// The ninth offset/length pair of the variable part is the database.
			r.Pos = 36 + 8 * 4;
			int offset = r.UShort();
			int length = r.UShort();
			string database = new TdsReader(payload, offset).Unicode(length);
			try
			{
				_connection = new NpgsqlConnection(_pg + ";Database=" + database + ";Enlist=false");
				_connection.Open();
			}
			catch (Exception ex)
			{
				w.Error(4060, "Cannot open database \"" + database + "\" requested by the login. " + ex.Message);
				w.Done(0xFD, 0x02, 0, 0);
				return;
			}
			w.EnvChange(1, database, "master");
			w.EnvChange(7, TdsWriter.Collation, new byte[0]);
			w.EnvChange(4, _packetSize.ToString(CultureInfo.InvariantCulture), "4096");
			w.Token(0xAD, t =>
			{
				t.Byte(1);
				t.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
				t.BVarChar("Microsoft SQL Server");
				t.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
			});
			w.Done(0xFD, 0, 0, 0);
		}

		private void TransactionManager(byte[] payload, TdsWriter w)
		{
			var r = new TdsReader(payload);
			r.AllHeaders();
			int request = r.UShort();
			byte[] descriptor = BitConverter.GetBytes(_transactionId);
			if (request == 5)
			{
				_transaction = _connection.BeginTransaction();
				_transactionId++;
				w.EnvChange(8, BitConverter.GetBytes(_transactionId), new byte[0]);
			}
			else if (request == 7 || request == 8)
			{
				EndTransaction(request == 7);
				w.EnvChange(request == 7 ? 9 : 10, new byte[0], descriptor);
			}
			else
			{
				w.Error(50000, "Transaction request " + request + " is not supported by the stand-in.");
				w.Done(0xFD, 0x02, 0, 0);
				return;
			}
			w.Done(0xFD, 0, 0, 0);
		}

		private void EndTransaction(bool commit)
		{
			try
			{
				if (commit) _transaction?.Commit(); else _transaction?.Rollback();
			}
			finally
			{
				_transaction?.Dispose();
				_transaction = null;
			}
		}

		private void Batch(byte[] payload, TdsWriter w)
		{
			var r = new TdsReader(payload);
			r.AllHeaders();
			string sql = r.Unicode((payload.Length - r.Pos) / 2);
			Execute(w, 0xFD, sql, new List<NpgsqlParameter>(), null);
		}

		private void Rpc(byte[] payload, TdsWriter w)
		{
			var r = new TdsReader(payload);
			r.AllHeaders();
			ushort nameLength = r.UShort();
			string procedure = nameLength == 0xFFFF ? ProcedureById(r.UShort()) : r.Unicode(nameLength);
			r.UShort(); // option flags
			var parameters = new List<(string Name, bool Output, object Value)>();
			while (!r.AtEnd && r.Byte() is byte first && first != 0x80 && first != 0xFF)
			{
				r.Pos--;
				string name = r.BVarChar();
				bool output = (r.Byte() & 0x01) != 0;
				parameters.Add((name, output, r.TypedValue()));
			}

			if (procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
			{
				string sql = (string)parameters[0].Value;
				var sqlParameters = parameters.Skip(2).Select(p => Untyped(p.Name, p.Value)).ToList();
				Execute(w, 0xFE, sql, sqlParameters, null);
				return;
			}

			string call = "SELECT * FROM " + procedure.ToLowerInvariant() + "("
				+ string.Join(", ", parameters.Select((p, i) => Bare(p.Name) + " => @p" + i)) + ")";
			var callParameters = parameters.Select((p, i) => Untyped("@p" + i, p.Value)).ToList();
			Execute(w, 0xFE, call, callParameters, parameters.Where(p => p.Output).Select(p => p.Name).ToList());
		}

		private static string ProcedureById(int id)
		{
			if (id == 10) return "sp_executesql";
			throw new NotSupportedException("Procedure id " + id + " is not supported by the stand-in.");
		}

		private static string Bare(string name)
		{
			return name.TrimStart('@').ToLowerInvariant();
		}

		/// <summary>Sends a value as text of unknown type, so that PostgreSQL casts it to what the statement or function expects.</summary>
		private static NpgsqlParameter Untyped(string name, object value)
		{
			object text = value switch
			{
				DBNull => DBNull.Value,
				bool b => b ? "true" : "false",
				DateTime t => t.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
				byte[] bytes => "\\x" + Convert.ToHexString(bytes),
				IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
				_ => value.ToString(),
			};
			return new NpgsqlParameter(name.TrimStart('@'), NpgsqlDbType.Unknown) { Value = text };
		}

		/// <summary>
		/// Runs the statement and writes its results. outputs is null for SQL text, else the names of
		/// the procedure call's output parameters.
		/// </summary>
		private void Execute(TdsWriter w, int doneToken, string sql, List<NpgsqlParameter> parameters, List<string> outputs)
		{
			long affected = -1;
			try
			{
				using var command = new NpgsqlCommand(sql, _connection, _transaction);
				command.Parameters.AddRange(parameters.ToArray());
				using NpgsqlDataReader reader = command.ExecuteReader();
				do
				{
					if (reader.FieldCount == 0)
						continue;
					var names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
					var rows = new List<object[]>();
					while (reader.Read())
					{
						object[] values = new object[reader.FieldCount];
						reader.GetValues(values);
						rows.Add(values);
					}
					if (outputs != null && rows.Count == 1 && names.All(n => n == "return_value" || n == "rows_affected" || outputs.Any(o => Bare(o) == n)))
					{
						affected = ProcedureResult(w, names, rows[0], outputs, reader);
						continue;
					}
					ResultSet(w, reader, names, rows);
					w.Done(outputs == null ? 0xFD : 0xFF, 0x11, 0xC1, rows.Count);
				} while (reader.NextResult());
				if (outputs == null && reader.RecordsAffected >= 0)
					affected = reader.RecordsAffected;
			}
			catch (Exception ex) when (ex is NpgsqlException || ex is InvalidOperationException || ex is FormatException)
			{
				w.Error(50000, ex.Message);
				w.Done(doneToken, 0x02, 0, 0);
				return;
			}
			w.Done(doneToken, affected >= 0 ? 0x10 : 0, 0xC3, Math.Max(affected, 0));
		}

		private long ProcedureResult(TdsWriter w, List<string> names, object[] row, List<string> outputs, NpgsqlDataReader reader)
		{
			long affected = -1;
			for (int i = 0; i < names.Count; i++)
			{
				if (names[i] == "rows_affected")
					affected = row[i] is DBNull ? 0 : Convert.ToInt64(row[i]);
				else if (names[i] == "return_value")
				{
					w.Byte(0x79);
					w.Int(row[i] is DBNull ? 0 : Convert.ToInt32(row[i]));
				}
			}
			for (int o = 0; o < outputs.Count; o++)
			{
				int i = names.IndexOf(Bare(outputs[o]));
				if (i < 0) continue;
				var column = new TdsColumn(reader.GetFieldType(i), new[] { row[i] });
				w.Byte(0xAC);
				w.UShort(o);
				w.BVarChar(outputs[o]);
				w.Byte(1);
				w.Int(0);
				w.UShort(1);
				column.TypeInfo(w);
				column.Value(w, row[i]);
			}
			return affected;
		}

		private static void ResultSet(TdsWriter w, NpgsqlDataReader reader, List<string> names, List<object[]> rows)
		{
			var columns = names.Select((n, i) => new TdsColumn(reader.GetFieldType(i), rows.Select(r => r[i]))).ToList();
			w.Byte(0x81);
			w.UShort(columns.Count);
			for (int i = 0; i < columns.Count; i++)
			{
				w.Int(0);      // user type
				w.UShort(1);   // nullable
				columns[i].TypeInfo(w);
				w.BVarChar(names[i].ToUpperInvariant());
			}
			foreach (object[] row in rows)
			{
				w.Byte(0xD1);
				for (int i = 0; i < columns.Count; i++)
					columns[i].Value(w, row[i]);
			}
		}
	}
}
