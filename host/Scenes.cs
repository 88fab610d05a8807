using System;
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	/// <summary>
	/// The scene and prefab registries: one builder method a scene, making only the objects, components and
	/// inspector values that the code reads. The script execution order is set here.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>The boot scene, first by default.</summary>
		public const string Boot = "boot";

		static bool registered;

		public static void Register()
		{
			if (registered) return;
			registered = true;
			// Script execution order (as a Unity project's settings would have it).
			Engine.ExecutionOrder[typeof(PavilionCamera)] = -30;
			Engine.ExecutionOrder[typeof(RepinWalk)] = -20;
			Engine.ExecutionOrder[typeof(LevelManager)] = -10;
			RegisterCommonPrefabs();
			RegisterMenus();
			RegisterLevelSelect();
			RegisterLevels();
			RegisterInteractions();
			RegisterOverlays();
			RegisterStory();
			RegisterUnderworld();
			RegisterSetPieces();
			RegisterSession();
			RegisterDecor();
		}

		// One builder file a group of scenes (each adds its scenes and prefabs to the engine's registries).
		static partial void RegisterMenus();
		static partial void RegisterLevelSelect();
		static partial void RegisterLevels();
		static partial void RegisterInteractions();
		static partial void RegisterOverlays();
		static partial void RegisterStory();
		static partial void RegisterUnderworld();
		static partial void RegisterSetPieces();
		static partial void RegisterSession();
		static partial void RegisterDecor();
	}
}
