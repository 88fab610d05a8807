using System;
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	/// <summary>
	/// The level for the session jobs: a1_bell_room_second. One row of tiles
	/// (Repin starts at "start", walks to target "t1", whose message reports an achievement; "bell_point"
	/// at the far end is where the bell calls him), a bell above the row, weather (a rain config, a
	/// lightning bolt, fog), the recorder playing Assets/recording_bell_room.xml, a trailer camera
	/// replaying Assets/camera_bell_room.txt. The pause menu is the rig's (every level has it).
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>
		/// The session the menu leaves for a1_bell_room_second (menuScript writes Save "input_mode" and
		/// "eyeTracker"; its own menu only ever writes mode 1): -1 = none, the level is started on its
		/// own (LevelManager then takes mode 1); 0 keyboard, 1 gamepad, 2 touch ("quit on menu close"),
		/// 3 eye tracker (also Save eyeTracker = 1). Program: env INPUT_MODE.
		/// </summary>
		public static int SessionInputMode = SessionEnvInt("INPUT_MODE", -1);
		/// <summary>The level camera records its position to Assets/camera_take.txt on quit (CameraRecorder
		/// RECORDING). Program: env CAMERA_RECORD=1.</summary>
		public static bool SessionCameraRecord = Environment.GetEnvironmentVariable("CAMERA_RECORD") == "1";
		/// <summary>Names of the shipped recording files (under Application.dataPath) and the camera take.</summary>
		public const string SessionRecording = "recording_bell_room.xml", SessionCameraReplay = "camera_bell_room", SessionCameraTake = "camera_take";

		static int SessionEnvInt(string name, int fallback)
		{
			int v;
			return int.TryParse(Environment.GetEnvironmentVariable(name), out v) ? v : fallback;
		}

		static partial void RegisterSession()
		{
			// The recorder's Start sets the folder that LevelManager.Start's playRecording reads from,
			// so it runs first (a project's script execution order).
			Engine.ExecutionOrder[typeof(PavilionRecorder)] = -40;
			Engine.AddScene("a1_bell_room_second", BuildSessionRoom);
		}

		static void BuildSessionRoom()
		{
			if (SessionInputMode >= 0)
			{
				// What menuScript.setPlayerPrefs and Start leave behind for the level.
				menuScript.startedThroughMenu = true;
				Save.SetInt("input_mode", SessionInputMode);
				Save.SetInt("eyeTracker", SessionInputMode == PavilionInput.InputMode.eyetracker_mode ? 1 : 0);
				PavilionInput.Destroy();
			}
			var rig = BuildLevelRig("a1_bell_room_second", new[] { "church_bells_bgm" });
			rig.Manager.m_play_recording = SessionRecording;
			var coll = tk2dSpriteCollectionData.Create("SessionData", Vector2.one,
				"placeholder", "bell", "bell_highlight", "lightning_bolt", "rain");

			// The bell (2.5 units right of the camera's start, its bottom at y 0.5), calling Repin to "bell_point".
			var bellGo = new GameObject("Bell");
			bellGo.transform.position = new Vector3(4f, 1f, -5f);
			tk2dSprite.AddComponent(bellGo, coll, coll.GetSpriteIdByName("bell"));
			var bell = bellGo.AddComponent<Bell>();
			bell.linked_target = "bell_point";
			bell.highlight_Sprite = Sprite(bellGo, "BellHighlight", coll, "bell_highlight");

			// Weather: a config with its particles, a lightning bolt sprite (clear until it strikes), fog.
			var rain = new GameObject("Rain").AddComponent<WeatherConfig>();
			rain.frequency = 1f;
			Child(rain.gameObject, "RainParticles").AddComponent<ParticleSystem>();
			Sprite(null, "LightningBolt", coll, "lightning_bolt").gameObject.AddComponent<Lightning>();
			new GameObject("Fog").AddComponent<Fog>();

			// Recording and playback.
			new GameObject("Recorder").AddComponent<PavilionRecorder>();
			var trailer = new GameObject("TrailerCamera");
			trailer.AddComponent<Camera>().orthographicSize = ViewHalfHeight;
			var replay = trailer.AddComponent<CameraRecorder>();
			replay.m_record_state = CameraRecorder.record_state.REPLAYING;
			replay.file_name = SessionCameraReplay;
			if (SessionCameraRecord)
			{
				var take = rig.Camera.AddComponent<CameraRecorder>();
				take.m_record_state = CameraRecorder.record_state.RECORDING;
				take.m_record_type = CameraRecorder.record_info.POSITION;
				take.file_name = SessionCameraTake;
			}
		}
	}
}
