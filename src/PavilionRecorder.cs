/*
 * Records timed lamp and block events, saves them as XML in the application data folder, and
 * replays a saved file by releasing each event once level time reaches its timestamp. addLamp and
 * addBlock append to record_data; dumpToFile serializes it into record_string and CreateXML writes
 * that to save_file_path, while playRecording runs LoadXML and then DeserializeObject, replacing
 * the list that Update walks.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Collections.Generic;

public class RecordData {
	public string entity_type;
	public string id;
	/// <summary>
	/// The field initializer reads the clock when the record is constructed, so each event is
	/// stamped with the level time at which it was added.
	/// </summary>
	public float timestamp = Time.timeSinceLevelLoad;
	public int tile_index = -1;
}

public class PavilionRecorder : MonoBehaviour {

	public List<RecordData> record_data = new List<RecordData>();

	public string record_string;
	public string save_file_path = string.Empty;

	/// <summary>
	/// Holds the id of the last replayed lamp event until another replaces it.
	/// </summary>
	public string activate_lamp = string.Empty;

	public static PavilionRecorder inst;

	private bool playing_recording = false;
	private int playing_index = 0;

	public void Awake () {
		Debug.Log("Create Recorder");
		inst = this;
	}

	// Use this for initialization
	public void Start () {
		save_file_path = Application.dataPath + "/";
		Debug.Log("Start Recorder");
	}
	
	// Update is called once per frame
	void Update () {
		// At most one event is released per frame, so several events sharing a timestamp come out
		// on consecutive frames.
		if(playing_recording && Time.timeSinceLevelLoad >= record_data[playing_index].timestamp) {
			Debug.Log("Recording event " + record_data[playing_index].entity_type + " " + record_data[playing_index].id);
			Debug.Log("Current time " + Time.timeSinceLevelLoad + " Event time " + record_data[playing_index].timestamp);

			if(record_data[playing_index].entity_type == "lamp") {
				activate_lamp = record_data[playing_index].id;
			}

			playing_index++;
			// After the last event the index rewinds and playback stops, which also lets addLamp
			// and addBlock record again.
			if(playing_index == record_data.Count) {
				Debug.Log("Recorded ended");
				playing_index = 0;
				playing_recording = false;
			}
		}
	}

	public void playRecording(string a_name) {
		Debug.Log("Playing recording " + a_name);
		// Builds the path from the data folder each time, so earlier names are not carried over.
		save_file_path = Application.dataPath + "/" + a_name;
		playing_recording = true;
		// LoadXML fills record_string, which the next line parses; the parsed list replaces
		// anything recorded before.
		LoadXML();
		record_data = (List<RecordData>)DeserializeObject(record_string);
	}

	public void dumpToFile(string a_name) {

		if(record_data.Count == 0) {
			return;
		}

		Debug.Log("Dumping record file of " + a_name);
		// Components are not zero-padded, so for example a month of 3 gives "3" rather than "03".
		string cur_time = DateTime.Now.Year + "."+DateTime.Now.Month+"."+DateTime.Now.Day+"."+DateTime.Now.Hour+"."+DateTime.Now.Minute+"."+DateTime.Now.Second;
		Debug.Log("Saving file " + save_file_path + "rec_" + a_name + "_" + cur_time + ".txt");
		save_file_path = save_file_path + "rec_" + a_name + "_" + cur_time + ".xml";

		record_string = SerializeObject(record_data);
		CreateXML();
	}

	public void addLamp(string a_id) {
		// Events are ignored while a recording is replaying, so playback never extends the list it
		// is walking.
		if(playing_recording)
			return;
		record_data.Add(new RecordData());
		record_data[record_data.Count-1].entity_type = "lamp";
		record_data[record_data.Count-1].id = a_id;
	}

	public void addBlock(string a_id, Tile a_to_tile) {
		if(playing_recording)
			return;
		record_data.Add(new RecordData());
		record_data[record_data.Count-1].entity_type = "block";
		record_data[record_data.Count-1].id = a_id;
		record_data[record_data.Count-1].tile_index = a_to_tile.index;
	}

	private string UTF8ByteArrayToString(byte[] characters) {
		UTF8Encoding encoding = new UTF8Encoding();
		string constructedString = encoding.GetString(characters);
		return (constructedString);
	}
	
	private byte[] StringToUTF8ByteArray(string pXmlString) {
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] byteArray = encoding.GetBytes(pXmlString);
		return byteArray;
	}

	private string SerializeObject(object pObject) {
		string XmlizedString = null;
		MemoryStream memoryStream = new MemoryStream();
		XmlSerializer xs = new XmlSerializer(typeof(List<RecordData>));
		XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
		xs.Serialize(xmlTextWriter, pObject);
		memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
		XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
		return XmlizedString;
	}

	private object DeserializeObject(string pXmlizedString) {
		XmlSerializer xs = new XmlSerializer(typeof(List<RecordData>));
		MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
		XmlTextReader xmlReader = new XmlTextReader(memoryStream);
		// Clearing the resolver stops the reader from fetching external DTDs or entities
		// referenced by the file.
		xmlReader.XmlResolver = null;
		return xs.Deserialize(xmlReader);
	}

	void CreateXML(string a_name = "") {
		StreamWriter writer;
		// CreateText in both branches creates the file or truncates an existing one, so a file at
		// the same path is overwritten.
		FileInfo t = new FileInfo(save_file_path);
		if(!t.Exists) {
			writer = t.CreateText();
		} else {
			writer = t.CreateText();
		}
		writer.Write(record_string);
		writer.Close();
		Debug.Log("File written.");
	}

	void LoadXML(string a_name = "") {
		StreamReader r = File.OpenText(save_file_path);
		string _info = r.ReadToEnd();
		r.Close();
		record_string = _info;
		Debug.Log("File Read");
	}

}
