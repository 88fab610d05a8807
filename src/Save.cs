/*
 * Keeps game progress in static caches that are mirrored into PlayerPrefs, plus an item
 * dictionary, and writes it to userData.sav as one encrypted line. doSave builds a dash-separated
 * string of key:value pairs from the level, door, last-scene, gate and item values. It stores that
 * string under the pavilion_save PlayerPrefs key and in the file. loadSave decrypts the file and
 * splits the string to restore the static fields, the caches and the items. The getters read only
 * the in-memory caches, so a value from an earlier session reaches them only after loadSave sets
 * it again.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization; 
using System.Collections.Generic;
using UnityEngine;

public static class Save
{
	/// <summary>
	/// saveToDisk and loadFromDisk pass these same values to RijndaelSimple, so a file written with
	/// one set of values will not decrypt after any of them changes.
	/// </summary>
	private class PavilionEncryption {
		public const  string passPhrase		= "PASSPHRASE_PLACEHOLDER";	// can be any string
		public const  string saltValue		= "SALT_PLACEHOLDER";		// can be any string
		public const  string hashAlgorithm	= "SHA1";
		public const  int passwordIterations= 2;					// can be any number
		public const  string initVector		= "@1B2c3D4e5F6g7H8";	// must be 16 bytes
		public const  int keySize 			= 256;					// can be 192 or 128
	}
	
	private static PavilionEncryption pavilion_encryption;
	
	/// <summary>
	/// Holds the last plain-text string built by doSave or read by loadSave.
	/// </summary>
	public static string 	save_data			= string.Empty;

	public static string 	level_name 			= string.Empty;
	public static string 	start_tile			= string.Empty;
	public static string	last_level_name		= string.Empty;
	public static string 	last_level_start_tile = string.Empty;

	/// <summary>
	/// -1 means no gate state has been loaded; a mansion_gate entry that fails to parse sets it to
	/// 0, because int.TryParse writes 0 on failure.
	/// </summary>
	public static int		gate_state			= -1;
	
	/// <summary>
	/// Maps an item name to its value; doSave writes each entry as "-name:value".
	/// </summary>
	public static Dictionary<string, int> items	= new Dictionary<string, int>();
	
	private static Dictionary<string,string> 	prefs_string 	= new Dictionary<string, string>();
	private static Dictionary<string,int> 		prefs_int 		= new Dictionary<string, int>();
	private static Dictionary<string,float> 	prefs_float 	= new Dictionary<string, float>();
	
	
	/// <summary>
	/// Clears every PlayerPrefs key, including pavilion_save, but leaves items and userData.sav
	/// alone.
	/// </summary>
	public static void DeleteAll(  ) {
		prefs_float.Clear();
		prefs_int.Clear();
		prefs_string.Clear();
		PlayerPrefs.DeleteAll();

	}

	/// <summary>
	/// PlayerPrefs is checked last, so a key can count as present while GetString still returns the
	/// default, for example when it was set in an earlier session or stored as an int.
	/// </summary>
	public static bool HasKey( string a_key ) {
		
		if( prefs_string.ContainsKey(a_key) ) {
			return true;
		};
		
		if( prefs_int.ContainsKey(a_key) ) {
			return true;
		};
		
		if( prefs_float.ContainsKey(a_key) ) {
			return true;
		};
		
		
		
		return PlayerPrefs.HasKey(a_key);
	}

	
	public static string GetString( string a_key , string a_return_value = ""  ) {
		if ( prefs_string.ContainsKey(a_key )) {
			return prefs_string[ a_key ];
		} else {
			return a_return_value;
		}
	}
	
	public static void SetString( string a_key , string a_value   ) {
		if(prefs_string.ContainsKey(a_key)){
			prefs_string[a_key] = a_value;
		}else{
			prefs_string.Add( a_key, a_value );
		}
			PlayerPrefs.SetString( a_key, a_value );
	}
	
	public static void SetFloat( string a_key , float a_value   ) {
		if(prefs_float.ContainsKey(a_key)){
			prefs_float[a_key] = a_value;			
		}else{
			prefs_float.Add( a_key, a_value );
		}		
			PlayerPrefs.SetFloat( a_key, a_value );
	}
	
	/// <summary>
	/// Because NaN never compares equal to itself, callers must test the default with float.IsNaN
	/// rather than ==.
	/// </summary>
	public static float GetFloat( string a_key , float a_return_value = float.NaN  ) {
		if ( prefs_float.ContainsKey(a_key )) {
			return prefs_float[ a_key ];
		} else {
			return a_return_value;
		}
	}
	
	public static void SetInt( string a_key , int a_value   ) {
		if(prefs_int.ContainsKey(a_key)){
			prefs_int[a_key] = a_value;			
		}else{
			prefs_int.Add( a_key, a_value );
		}	
			PlayerPrefs.SetInt( a_key, a_value );
	}
	
	public static int GetInt( string a_key , int a_return_value = 0  ) {
		if ( prefs_int.ContainsKey(a_key )) {
			return prefs_int[ a_key ];
		} else {
			return a_return_value;
		}
	}
		
	/// <summary>
	/// Example output: "level:Town-door:start-mansion_gate:2-coin:3". Only the door is always
	/// written, as "start" when no door is cached. Saving also updates the static start_tile field.
	/// </summary>
	public static void doSave( string a_next_level ) {

		Debug.Log("Saving data, next level "+a_next_level);

		StringBuilder sb = new StringBuilder();
		
		sb.Append("level:"+a_next_level);
		
		// HasKey also looks in PlayerPrefs, so this can append "-lastScene:" with an empty value
		// when only PlayerPrefs holds the key.
		if( HasKey("lastScene")) {
			Debug.Log("Saving last scene: "+Save.GetString("lastScene",string.Empty ));
			sb.Append("-lastScene:" + Save.GetString("lastScene",string.Empty ) );
		}
		
		// General
		start_tile 		= Save.GetString("door",string.Empty);
		if(start_tile==string.Empty) {
			start_tile="start";
		}
		sb.Append("-door:"+start_tile);
		Debug.Log("Saving door: "+start_tile);
		
		if( HasKey("lastSceneDoor")) {
			Debug.Log("Saving last scene door: "+Save.GetString("lastSceneDoor",string.Empty ));
			sb.Append("-lastSceneDoor:" + Save.GetString("lastSceneDoor",string.Empty ) );
		}
		
		// -1 marks a gate state that was never set, so no mansion_gate entry is written.
		if( Save.GetInt("gateState",-1) != -1 ) {
			Debug.Log("Saving gate state: "+Save.GetInt("gateState",0));	
			sb.Append("-mansion_gate:" + Save.GetInt("gateState",0) );
		}
		
		foreach (string key in items.Keys) {
			Debug.Log("Saving item: "+key );
			sb.Append ("-"+key + ":" + items [key].ToString ());	  
		}

		save_data = sb.ToString();
		
		// The PlayerPrefs copy is written first, then the encrypted file.
		saveLocal( save_data );
		saveToDisk( save_data );
	}
	
	private static void saveLocal( string a_data ){
		PlayerPrefs.SetString("pavilion_save",a_data);
		// Save to PlayerPrefs for windows        
		PlayerPrefs.Save();
	}
	
	// Load here
	public static string loadFromDisk(){
		
		// An empty string means no save, both in demo mode and when the file is missing or its
		// first line is empty.
		if(MenuManager.isDemo)
			return string.Empty;
		
		string data_file_name					= Application.persistentDataPath +"/userData.sav";
		
		if(!File.Exists(data_file_name)){
			return string.Empty;
		}
		
		string sdata;
		
		using (FileStream fs = new FileStream(data_file_name, FileMode.Open)) {
			using (StreamReader writer = new StreamReader(fs)) {
				
				// saveToDisk writes the ciphertext without a line break, so the first line is
				// expected to hold all of it.
				string data = writer.ReadLine();
				
				if(string.IsNullOrEmpty(data))
					return string.Empty;
								
				sdata = RijndaelSimple.Decrypt( data, PavilionEncryption.passPhrase, PavilionEncryption.saltValue, PavilionEncryption.hashAlgorithm, PavilionEncryption.passwordIterations, PavilionEncryption.initVector, PavilionEncryption.keySize );
				
			}
		}

			return sdata;
	}

	private static void saveToDisk( string a_data ){

		// Save to disk
		string data_file_name					= Application.persistentDataPath +"/userData.sav";
		
		// Encrypt!!!!
		string encrypted = RijndaelSimple.Encrypt(a_data, PavilionEncryption.passPhrase, PavilionEncryption.saltValue, PavilionEncryption.hashAlgorithm, PavilionEncryption.passwordIterations, PavilionEncryption.initVector, PavilionEncryption.keySize );
		
		// FileMode.Create truncates any existing file, so each save replaces the previous one.
		using (FileStream fs = new FileStream(data_file_name, FileMode.Create)) {
			using (StreamWriter writer = new StreamWriter(fs)) {
				writer.Write(encrypted);
				writer.Close();
			}
		}
	}
	
	/// <summary>
	/// Writing through SetInt and items keeps the item in the int cache and includes it in the next
	/// doSave.
	/// </summary>
	public static void setItem( string a_item_name , int a_value ) {
		SetInt(a_item_name , a_value);
		if ( items.ContainsKey( a_item_name )) {
			items [ a_item_name ] = a_value;
		} else {
			items.Add( a_item_name , a_value );
		}
	}
	
	/// <summary>
	/// Returns false and changes nothing when no save file exists. gate_state and save_data keep
	/// their values after a clear.
	/// </summary>
	public static bool clearSave() {

		string data_file_name					= Application.persistentDataPath +"/userData.sav";
		
		if(!File.Exists(data_file_name)){
			return false;
		}
		
		start_tile = last_level_start_tile = last_level_name = level_name = string.Empty;	
		
		DeleteAll();
		items.Clear();
		PlayerPrefs.Save();

		File.Delete(data_file_name);
		
		return true;
	}
	
	/// <summary>
	/// Example: "level:Town-door:start-mansion_gate:2-coin:3" sets level_name to Town, start_tile
	/// to start, gate_state to 2 and items["coin"] to 3. Items are cleared first, so only the
	/// loaded ones remain.
	/// </summary>
	public static bool loadSave(  ) {
		
		if(MenuManager.isDemo)
			return false;
		
		string data = loadFromDisk();
		if(data!=string.Empty) { 
			items.Clear();
			save_data = data;
			
			// A dash separates entries and a colon separates key from value, matching what doSave
			// writes.
			string[] parts = save_data.Split ('-');
			
			for (int i=0; i<parts.Length; i++) {				
				string[] s = parts [i].Split (':');
				
				switch(s[0]) {
					case "level":
						level_name = s[1];
						break;
					
					case "lastScene":
						last_level_name = s[1];
						Save.SetString("lastScene",last_level_name);
						break;
					
					case "door":
						start_tile = s[1];
						Save.SetString("door",start_tile);
						break;
					
					case "lastSceneDoor":
						last_level_start_tile = s[1];
						Save.SetString("lastSceneDoor",last_level_start_tile);
						break;
						
					case "mansion_gate":
						int.TryParse( s[1],out gate_state );
						// Restored values go through Save.SetInt/SetString, so both the caches
						// and PlayerPrefs hold them.
						Save.SetInt("gateState",gate_state);						
						break;
					
					default:
						// Parts without a colon are skipped; an item value that is not numeric is
						// stored as 0.
						if(s.Length>1) {
							int value;		
							int.TryParse(s[1],out value);			
							setItem (s[0],value);
						}
						break;
				}
			}			
			return true;
		} else
			return false;
	}
}
