/*
 * Holds per-level save state in XML-serializable classes, and a SaveManager that keeps one
 * SaveData in memory, writes it to save_data.xml and reads it back. Constructing a SaveManager
 * sets the shared instance. newSave or load must then fill current_save_data before INST returns
 * anything but null. The get*SaveData methods find an entry by id in its list, creating the list
 * and the entry when none matches. Callers edit the returned object in place, and the change
 * reaches disk at the next saveToDisk.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

[System.Serializable]
public class LampSaveData
{
	public int	id;
	
	public int	on;
	
	/// <summary>
	/// XmlSerializer needs a public parameterless constructor to rebuild these objects on load.
	/// </summary>
	public LampSaveData(  ) {}
	public LampSaveData( int a_id ) {
		id = a_id;
	}
}

[System.Serializable]
public class BlockSaveData
{
	public int	id;
	
	/// <summary>
	/// -1 until setData stores a real tile index.
	/// </summary>
	public int	tile_index	= -1;
	public int 	ladder;
	
	public string 	item		= string.Empty;
	public string 	gfx_override= string.Empty;
	public string	message		= string.Empty;
	
	public BlockSaveData(){}
	
	public BlockSaveData( int a_id ) {
		id = a_id;
	}
	
	/// <summary>
	/// The ladder flag is stored as 1 or 0 rather than a bool.
	/// </summary>
	public void setData(int a_tile_index, bool a_ladder, string a_item, string a_gfx_override, string a_message ) {
		
		tile_index	= a_tile_index;
		if(a_ladder)
			ladder = 1;
		else
			ladder = 0;
		
		item = a_item;
		gfx_override = a_gfx_override;
		message = a_message;
	}
}

[System.Serializable]
public class TileSaveData
{
	public int	id;
	public bool	disabledGoal;
	public bool visited;
	
	public TileSaveData(){}
	public TileSaveData( int a_id ) {
		id = a_id;
	}
}


[System.Serializable]
public class DoorSaveData
{
	public int	id;

	public DoorSaveData(){}
	/// <summary>
	/// a_id is stored so getDoorSaveData lookups by id match the existing entry.
	/// </summary>
	public DoorSaveData( int a_id ) {
		id = a_id;
	}
}

[System.Serializable]
public class FadeSaveData
{
	public int	id;

	public FadeSaveData(){}
	/// <summary>
	/// a_id is stored here too, so getFadeSaveData lookups match.
	/// </summary>
	public FadeSaveData( int a_id ) {
		id = a_id;
	}
}

[System.Serializable]
public class SaveData
{	
	/// <summary>
	/// Each -1 means the value has not been set; XmlSerializer replaces it with the file's value
	/// when one is present.
	/// </summary>
	public int	level				= -1;
	public int	repin_tile_index	= -1;
	public int  underground_waypoint = -1;
	public int 	train_position = -1;
	
	/// <summary>
	/// These lists stay null until a getter or setCursorAbility creates them, so code reading them
	/// directly must allow for null.
	/// </summary>
	public List<int> 		items;
	public List<string> 	cursor_abilities;
	public List<LampSaveData>	lamp_data;
	public List<BlockSaveData>	block_data;
	public List<DoorSaveData>	door_data;
	public List<FadeSaveData>	fade_data;
	public List<TileSaveData>	tile_data;
}

public class SaveManager
{
	/// <summary>
	/// Set only when load found a non-empty file and deserialized it.
	/// </summary>
	public bool loaded;
	
	/// <summary>
	/// Holds the most recently constructed SaveManager; the static methods all work on it.
	/// </summary>
	private static SaveManager	instance;
	
	private SaveData			current_save_data;
	private string				serialized_data				= string.Empty;
	
	public SaveManager( )
	{
		instance = this;
	}
	
	/// <summary>
	/// Logs an error and returns null while no save data exists, even if an instance does.
	/// </summary>
	public static SaveManager INST {
		get {
			if( instance.current_save_data == null ) {
				Debug.LogError("NO SAVE DATA");
				return null;
			}
			
			return instance;
		}
		
		set {
			instance = value;
		}
	}
		
	/// <summary>
	/// Replaces any current data with defaults except for the level; loaded is not changed.
	/// </summary>
	public static void newSave( int a_level_id ) {
		instance.current_save_data = new SaveData();
		instance.current_save_data.level = a_level_id;
	}
	
	/// <summary>
	/// File.OpenText throws when save_data.xml does not exist, so load expects the file to be
	/// present.
	/// </summary>
	public static void load(  ) {
		instance.serialized_data = instance.loadFile( ) ;
		// An empty file leaves the current data and loaded unchanged.
		if( instance.serialized_data.ToString() != string.Empty ) {
			instance.current_save_data = (SaveData) instance.DeserializeObject(instance.serialized_data) ;
			instance.loaded = true;
		}
	}

	/// <summary>
	/// Records Repin's current tile index before serializing, so each save also stores where Repin
	/// stands.
	/// </summary>
	public void saveToDisk(  ) {
		current_save_data.repin_tile_index = Repin.inst.onTile.index;	
		serialized_data = SerializeObject(current_save_data) ;
		saveFile(serialized_data);
	}	
		
	public int level {
		get { return current_save_data.level;}
		set { current_save_data.level = value; }
	}
	
	public int repinTileIndex {
		get { return current_save_data.repin_tile_index;}
		set { current_save_data.repin_tile_index = value; }
	}	
	
	public List<string> cursor_abilities() {
		return current_save_data.cursor_abilities;
	}
	
	/// <summary>
	/// Adding is idempotent, so the list never holds the same ability twice. Passing false removes
	/// the ability.
	/// </summary>
	public void setCursorAbility( string a_ability, bool a_value ) {
		if(a_value) {
			if(current_save_data.cursor_abilities==null || !current_save_data.cursor_abilities.Contains( a_ability ) ) {
				if(current_save_data.cursor_abilities==null)
					current_save_data.cursor_abilities = new List<string>();
					
				current_save_data.cursor_abilities.Add(a_ability);
			}
		} else {
			// Nothing to remove if no ability was ever added, since the list is still null.
			if(current_save_data.cursor_abilities != null)
				current_save_data.cursor_abilities.Remove( a_ability );
		}
	}
	
	public int trainPosition {
		get { return current_save_data.train_position;}
		set { current_save_data.train_position = value; }
	}	
	
	public int undergroundWaypoint {
		get { return current_save_data.underground_waypoint;}
		set { current_save_data.underground_waypoint = value; }
	}
	
	/// <summary>
	/// Example: with no list, id 5 creates [5] and returns that entry; asking for 5 again returns
	/// the same object, and asking for 7 appends a new entry.
	/// </summary>
	public LampSaveData getLampSaveData( int a_id ) { 
		LampSaveData ret = null;
		
		if(current_save_data.lamp_data == null ) {
			current_save_data.lamp_data = new List<LampSaveData>();
			current_save_data.lamp_data.Add( new LampSaveData( a_id ) );
			ret = current_save_data.lamp_data[current_save_data.lamp_data.Count - 1];
			return ret;
		}
	
		for(int i=0;i<current_save_data.lamp_data.Count;i++) {
			if(current_save_data.lamp_data[i].id == a_id ) {
				return current_save_data.lamp_data[i];
			}
		}
		
		current_save_data.lamp_data.Add( new LampSaveData( a_id ) );
		ret = current_save_data.lamp_data[current_save_data.lamp_data.Count - 1];
		
		return ret;
	}
	
	/// <summary>
	/// Matches on id, the block's original tile index, and reports whether any save entry exists
	/// for it.
	/// </summary>
	public bool hasBlockStartTileChanged(int a_tile_index )  { 
		if(current_save_data.block_data==null) return false;
		
		for(int i=0;i<current_save_data.block_data.Count;i++) {
			if(current_save_data.block_data[i].id == a_tile_index ) {
				return true;
			}
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Matches on tile_index, where a block now sits, and returns that block's id. Example: a block
	/// with id 3 moved to tile 8 makes hasBlockTileChanged(8) return 3; an empty tile returns -1.
	/// </summary>
	public int hasBlockTileChanged(int a_tile_index )  { 
		if(current_save_data.block_data==null) return -1;
		
		for(int i=0;i<current_save_data.block_data.Count;i++) {
			if(current_save_data.block_data[i].tile_index == a_tile_index ) {
				return current_save_data.block_data[i].id;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Uses the same find-or-create rule as getLampSaveData, so the returned block's tile_index
	/// stays -1 until setData is called.
	/// </summary>
	public BlockSaveData getBlockSaveData( int a_id ) { 
		BlockSaveData ret = null;
	
		if(current_save_data.block_data == null ) {
			current_save_data.block_data = new List<BlockSaveData>();
			current_save_data.block_data.Add( new BlockSaveData( a_id ) );
			ret = current_save_data.block_data[current_save_data.block_data.Count - 1];
			return ret;
		}
	
		for(int i=0;i<current_save_data.block_data.Count;i++) {
			if(current_save_data.block_data[i].id == a_id ) {
				return current_save_data.block_data[i];
			}
		}
		
		current_save_data.block_data.Add( new BlockSaveData( a_id ) );
		ret = current_save_data.block_data[current_save_data.block_data.Count - 1];
		
		return ret;		
	}
	
	
	/// <summary>
	/// Follows the same find-or-create rule; a new entry is added on the first request for each id.
	/// </summary>
	public DoorSaveData getDoorSaveData( int a_id ) { 
		DoorSaveData ret = null;
	
		if(current_save_data.door_data == null ) {
			current_save_data.door_data = new List<DoorSaveData>();
			current_save_data.door_data.Add( new DoorSaveData( a_id ) );
			ret = current_save_data.door_data[current_save_data.door_data.Count - 1];
			return ret;
		}
	
		for(int i=0;i<current_save_data.door_data.Count;i++) {
			if(current_save_data.door_data[i].id == a_id ) {
				return current_save_data.door_data[i];
			}
		}
		
		current_save_data.door_data.Add( new DoorSaveData( a_id ) );
		ret = current_save_data.door_data[current_save_data.door_data.Count - 1];
		
		return ret;			
	}
	
	/// <summary>
	/// Follows the same find-or-create rule as the other getters.
	/// </summary>
	public FadeSaveData getFadeSaveData( int a_id ) { 
		FadeSaveData ret = null;
	
		if(current_save_data.fade_data == null ) {
			current_save_data.fade_data = new List<FadeSaveData>();
			current_save_data.fade_data.Add( new FadeSaveData( a_id ) );
			ret = current_save_data.fade_data[current_save_data.fade_data.Count - 1];
			return ret;
		}
	
		for(int i=0;i<current_save_data.fade_data.Count;i++) {
			if(current_save_data.fade_data[i].id == a_id ) {
				return current_save_data.fade_data[i];
			}
		}
		
		current_save_data.fade_data.Add( new FadeSaveData( a_id ) );
		ret = current_save_data.fade_data[current_save_data.fade_data.Count - 1];
		
		return ret;			
	}	
	
	/// <summary>
	/// Follows the same find-or-create rule; visited and disabledGoal start false on a new entry.
	/// </summary>
	public TileSaveData getTileSaveData( int a_id ) {
		TileSaveData ret = null;
	
		if(current_save_data.tile_data == null ) {
			current_save_data.tile_data = new List<TileSaveData>();
			current_save_data.tile_data.Add( new TileSaveData( a_id ) );
			ret = current_save_data.tile_data[current_save_data.tile_data.Count - 1];
			return ret;
		}
	
		for(int i=0;i<current_save_data.tile_data.Count;i++) {
			if(current_save_data.tile_data[i].id == a_id ) {
				return current_save_data.tile_data[i];
			}
		}
		
		current_save_data.tile_data.Add( new TileSaveData( a_id ) );
		ret = current_save_data.tile_data[current_save_data.tile_data.Count - 1];
		
		return ret;			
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
	
    /// <summary>
    /// Always serializes as SaveData, writing UTF-8 XML into memory and decoding the bytes back
    /// into a string.
    /// </summary>
    private string SerializeObject(object pObject) { 
		
		string str = null;
		MemoryStream mem = new MemoryStream();
		XmlSerializer s = new XmlSerializer(typeof(SaveData));
		XmlTextWriter xmlText = new XmlTextWriter(mem, System.Text.Encoding.UTF8);
		
		s.Serialize(xmlText, pObject);
		
		// BaseStream is the MemoryStream passed in above, and ToArray returns all of its bytes
		// regardless of position.
		mem = (MemoryStream) xmlText.BaseStream;
		str = UTF8ByteArrayToString(mem.ToArray());
		
		return str;
		
	}
	
	private object DeserializeObject(string pXmlizedString) {
		
		XmlSerializer s = new XmlSerializer(typeof(SaveData));
		MemoryStream mem = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
		XmlReaderSettings settings = new XmlReaderSettings();
		// A null resolver stops the reader from fetching external DTDs or entities named in the
		// file.
		settings.XmlResolver = null;
		XmlReader reader = XmlReader.Create(mem, settings);
		
		return s.Deserialize(reader);
	}
	
	private void saveFile( string a_data ) {
		
		// The XML lives under persistentDataPath beside the encrypted save: a built player's
		// Application.dataPath can be read-only.
		Debug.Log(Application.persistentDataPath + "/save_data.xml");
		
		var sr = new FileInfo(Application.persistentDataPath + "/save_data.xml");
		
		StreamWriter writer;
		
		if(!sr.Exists)
		{
		    writer = sr.CreateText();
		}
		else{
		    // Deleting first makes sure no content from a longer earlier file remains after
		    // writing.
		    sr.Delete();
		    writer = sr.CreateText();
		}
		
		writer.Write(a_data);
		writer.Close();
		Debug.Log("File written.");
	}
	
	private string loadFile( ) {
		//Pass the file path and file name to the StreamReader constructor
		StreamReader sr = File.OpenText(Application.persistentDataPath + "/save_data.xml");
		// read the entire file to a text string
		string fileContents = sr.ReadToEnd();
		sr.Close();
		return fileContents;
	}	
}
