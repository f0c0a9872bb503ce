/*
 * Reads tab-separated text one record at a time and splits each record into fields, handling
 * quoted fields. ReadLine advances a shared cursor through the CSV text, collects one record, then
 * runs a character-by-character state machine that fills the field list. GetField and
 * GetFieldAsInt then read that list. Set CSV before the first ReadLine call.
 */
using System.Windows.Forms;
using System.Collections;

namespace OfflineHost
{
	public class CSVDecoder
	{
		private struct ParseState 
		{
			public const int STATEDELIM = 0;
            public const int STATEINWORD = 1;
            public const int STATEINQUOTEWORD = 2;
            public const int STATEQUOTEINQUOTEWORD = 3;
            public const int STATEESCAPEINQUOTE = 4;
		}

        private const char DELIMITER = '\t';

        private string m_CSV;
		/// <summary>
		/// Read cursor kept between ReadLine calls; each call resumes where the previous one
		/// stopped.
		/// </summary>
		private int m_CSVLoc;
		private string m_ReadLineBuffer;
		private string m_ReadFieldBuffer;
		private ArrayList m_FieldsVector;
		private int m_state;
		
		public CSVDecoder()
		{
			m_FieldsVector = new ArrayList();
		}

		public string CSV
		{
			get
			{
				return m_CSV;
			}

			set
			{
				m_CSV = value;
				// Assigning new text rewinds the cursor, so the next ReadLine starts at the first
				// record.
				m_CSVLoc = 0;
			}
		}

		public void ResetPos()
		{
			m_CSVLoc = 0;
		}

		public bool ReadLine()
		{
			if (m_CSV.Length == 0)
			{
				return false;
			}

			if (m_CSVLoc >= m_CSV.Length)
			{
				return false;
			}

			m_ReadLineBuffer = string.Empty;

			// An odd quote count means the scan is inside a quoted field, so a newline there stays
			// in the record instead of ending it, and a carriage return there is kept.
			int quotes = 0;
			while (m_CSVLoc < m_CSV.Length)
			{
				char c = m_CSV[m_CSVLoc++];
				if (c == '\r' && quotes % 2 == 0)
				{
					continue;
				}
				if (c == '\n' && quotes % 2 == 0)
				{
					break;
				}
				if (c == '"')
				{
					quotes++;
				}
				m_ReadLineBuffer = m_ReadLineBuffer + c;
			}

			// ParseLine clears the previous record's fields, so the getters only see the latest
			// record read.
			ParseLine();
			return true;
		}

		private void ParseLine()
		{
			m_FieldsVector.Clear();
			m_state = ParseState.STATEDELIM;
			// Opening a field before the loop and closing one after it means an empty line yields
			// one empty field, and a trailing tab adds an empty last field.
			ParseNewField();
			for (int i = 0; i < m_ReadLineBuffer.Length; i++)
			{
				ParseCharEvent(m_ReadLineBuffer[i]);
			}
			ParseEndField();
		}

		private void ParseCharEvent(char ch)
		{

			switch (ch)
			{
				case DELIMITER:
					ParseCommaEvent();
					break;
				case '"':
					ParseDoubleQuoteEvent();
					break;
				default:
					ParseDefaultCharEvent(ch);
					break;
			}
		}
		/// <summary>
		/// Example: a, tab, "b""c", tab parses to three fields: a, then b"c, then an empty field.
		/// </summary>
		private void ParseCommaEvent()
		{
			switch (m_state)
			{
				case ParseState.STATEDELIM:
				case ParseState.STATEINWORD:
				case ParseState.STATEQUOTEINQUOTEWORD:
					ParseEndField();
					ParseNewField();
					m_state = ParseState.STATEDELIM;
					break;
				case ParseState.STATEINQUOTEWORD:
					ParseAppend(DELIMITER);
					break;
			}
		}

		private void ParseDoubleQuoteEvent()
		{
			switch (m_state)
			{
				case ParseState.STATEDELIM:
					m_state = ParseState.STATEINQUOTEWORD;
					break;
				case ParseState.STATEINQUOTEWORD:
					m_state = ParseState.STATEQUOTEINQUOTEWORD;
					break;
				// Two quotes in a row inside a quoted field give one literal quote and keep the
				// field open.
				case ParseState.STATEQUOTEINQUOTEWORD:
					ParseAppend('"');
					m_state = ParseState.STATEINQUOTEWORD;
					break;
			}
		}

		private void ParseDefaultCharEvent(char ch)
		{
			switch (m_state)
			{
				case ParseState.STATEDELIM:
				case ParseState.STATEINWORD:
					m_state = ParseState.STATEINWORD;
					ParseAppend(ch);
					break;
				case ParseState.STATEINQUOTEWORD:
					ParseAppend(ch);
					break;
			}
		}

		private void ParseNewField()
		{
			m_ReadFieldBuffer = string.Empty;
		}

		private void ParseEndField()
		{
			m_FieldsVector.Add(m_ReadFieldBuffer);
		}

		private void ParseAppend(char ch)
		{
			m_ReadFieldBuffer = m_ReadFieldBuffer + ch;
		}

		public int GetFieldCount()
		{
			return m_FieldsVector.Count;
		}
		public string GetField(int index)
		{
			if (index < GetFieldCount()) 
			{
				return (string)m_FieldsVector[index];
			} 
			else 
			{
				return string.Empty;
			}
		}

		public int GetFieldAsInt(int index)
		{
			string fieldAsString = GetField(index);
			// An empty or missing field gives 0; other text goes to int.Parse.
			if (fieldAsString.Length > 0) 
			{
				return int.Parse(fieldAsString);
			} 
			else 
			{
				return 0;
			}
		}
	}
}
