// Stand-in for DarkTonic.MasterAudio.PlaySoundResult (MasterAudio plug-in): what PlaySound answers.
// The game only passes it on; it says whether the sound started now or was scheduled with a delay.
namespace DarkTonic.MasterAudio
{
	public class PlaySoundResult
	{
		public bool SoundPlayed { get; set; }
		public bool SoundScheduled { get; set; }
	}
}
