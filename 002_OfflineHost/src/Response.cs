using System;

namespace OfflineHost
{
	/// <summary>
	/// Class used to associate a broadcast response with an IP address
	/// </summary>
	public class Response
	{
		public byte[]		m_ResponseBytes;
		public int			m_ResponseBytesCount;
		public int			m_Counter;

		/// <summary>
		/// Fixed 1024-byte buffer; m_ResponseBytesCount records how much of it holds response data.
		/// </summary>
		public Response()
		{
			m_ResponseBytes = new byte[Define.RESPONSE_BUFFER_SIZE];
			m_ResponseBytesCount = 0;
			m_Counter = 0;
		}
	}

	/// <summary>
	/// This class is used as a Dictionary (associative array) between integers and Response objects
	/// </summary>
	public class MapAddressToResponse : System.Collections.DictionaryBase
	{
		/// <summary>
		/// Getter returns null for a missing key, while Add throws if the key is already present.
		/// </summary>
		public Response this[int key]
		{
			get
			{
				return (Response)Dictionary[key];
			}
			set
			{
				Dictionary[key] = value;
			}
		}

		public System.Collections.ICollection Keys
		{
			get
			{
				return Dictionary.Keys;
			}
		}
		
		public System.Collections.ICollection Values
		{
			get
			{
				return Dictionary.Values;
			}
		}
		
		public void Add(int key, Response value)
		{
			Dictionary.Add(key, value);
		}
		
		public bool Contains(int key)
		{
			return Dictionary.Contains(key);
		}
		
		public void Remove(int key)
		{
			Dictionary.Remove(key);
		}
	}

	/// <summary>
	/// This class is used as a Dictionary (associative array) between integers and strings
	/// </summary>
	public class MapIntToString : System.Collections.DictionaryBase
	{
		/// <summary>
		/// Getter returns null for a missing key; the setter adds or replaces without throwing.
		/// </summary>
		public string this[int key]
		{
			get
			{
				return (string)Dictionary[key];
			}
			set
			{
				Dictionary[key] = value;
			}
		}

		public System.Collections.ICollection Keys
		{
			get
			{
				return Dictionary.Keys;
			}
		}
		
		public System.Collections.ICollection Values
		{
			get
			{
				return Dictionary.Values;
			}
		}
		
		public void Add(int key, string value)
		{
			Dictionary.Add(key, value);
		}
		
		public bool Contains(int key)
		{
			return Dictionary.Contains(key);
		}
		
		public void Remove(int key)
		{
			Dictionary.Remove(key);
		}
	}
} // namespace OfflineHost
