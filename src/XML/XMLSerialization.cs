/*
 * Wraps XmlSerializer to turn objects into XML strings and back, and loads level definitions from
 * Resources text assets. LoadLevel accepts a file whose root is either a list of LevelInfo or a
 * single LevelInfo, and returns a list in both cases. It returns null when the asset does not
 * exist.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;

namespace XML
{
	public class XMLSerialization
	{
		public static string Serialize(object details, System.Type type)
		{
			XmlSerializer serializer = new XmlSerializer(type);
			MemoryStream stream = new MemoryStream();
			serializer.Serialize(stream, details);
			StreamReader stream_reader = new StreamReader(stream);
			// Serializing leaves the stream at its end, so it is rewound before the reader reads
			// the text back.
			stream.Position = 0;
			string result = stream_reader.ReadToEnd();
			stream.Flush();
			stream = null;
			stream_reader = null;
			return result;
		}
		public static T Deserialize<T>(string details)
		{
			XmlSerializer deserializer = new XmlSerializer(typeof(T));
			System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new StringReader(details));
			return (T)deserializer.Deserialize(reader);
		}
		public static object Deserialize(string details,System.Type type)
		{
			XmlSerializer deserializer = new XmlSerializer(type);
			System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new StringReader(details));
			return deserializer.Deserialize(reader);
		}
		public static List<LevelXMLActivation.LevelInfo> LoadLevel(string name){
			// Resources.Load takes a path under a Resources folder without the file extension.
			string resource = "XMLInfo/EnemiesXML/" + name;
			TextAsset textRes = Resources.Load<TextAsset>(resource);
			if(textRes == null)
				return null;
			try{
				return Deserialize<List<LevelXMLActivation.LevelInfo>>(textRes.text);
			}catch(System.Exception){
				var r = Deserialize<LevelXMLActivation.LevelInfo>(textRes.text);
				var m = new List<LevelXMLActivation.LevelInfo>();
				m.Add(r);
				return m;
			}
		}
	}
}
