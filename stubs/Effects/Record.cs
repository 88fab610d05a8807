// Stand-in for the GIF recorder component `Record` (screen capture; renderer part, not rebuilt):
// LevelManager adds it to the camera when `record_gif` is set. There are no frames to capture here,
// so it records nothing and writes no file.
using UnityEngine;

public class Record : MonoBehaviour
{
}
