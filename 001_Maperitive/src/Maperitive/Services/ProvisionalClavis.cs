/*
 * In-memory store from keys to objects that can be kept in a file as a JSON dictionary through
 * JsonExSerializer. Load replaces the whole dictionary with the contents of the file, and Save
 * overwrites the file with the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml.Serialization;
using log4net;
using JsonExSerializer;

namespace Maperitive.Services
{
	public class ProvisionalClavis : IClavis
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(ProvisionalClavis));

		private string storeFileName;
		private Dictionary<string, object> values = new Dictionary<string,object>();

		public ProvisionalClavis(string storeFileName)
		{
			this.storeFileName = storeFileName;
		}

		public string StoreFileName
		{
			get { return this.storeFileName; }
			set { this.storeFileName = value; }
		}

		public T Get<T>(string key)
		{
			// Throws KeyNotFoundException for a missing key and InvalidCastException if the stored
			// value is not a T, so check Has first.
			return (T) this.values[key];
		}

		public void Set(string key, object data)
		{
			this.values[key] = data;
		}

		public bool Has(string key)
		{
			return this.values.ContainsKey(key);
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Load()
		{
			// Any failure, such as a missing or malformed file, is logged and swallowed. The
			// previous values then remain, because the dictionary is only replaced after a
			// complete deserialize.
			try
			{
				using (Stream stream = File.Open(this.storeFileName, FileMode.Open, FileAccess.Read))
				{
					using(StreamReader streamReader = new StreamReader(stream))
					{
						Serializer serializer = new Serializer(typeof(Dictionary<string, object>));
						
						this.values = (Dictionary<string,object>)serializer.Deserialize(streamReader);
					}
				}
			}
			catch (Exception ex)
			{
				log.Error("Load", ex);
			}
		}

		public void Save()
		{
			// FileMode.Create creates the file or truncates an existing one. Unlike Load, any
			// failure here reaches the caller.
			using (Stream stream = File.Open(this.storeFileName, FileMode.Create, FileAccess.Write))
			{
				using (StreamWriter streamWriter = new StreamWriter(stream))
				{
					Serializer serializer = new Serializer(typeof(Dictionary<string, object>));
					serializer.Serialize(this.values, streamWriter);
				}
			}

		}
	}
}
