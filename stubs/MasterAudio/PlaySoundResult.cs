// Stand-in for DarkTonic.MasterAudio.PlaySoundResult (MasterAudio plug-in): what PlaySound answers.
// The game only passes it on, so it carries nothing.
namespace DarkTonic.MasterAudio
{
	public class PlaySoundResult
	{
	}
}
