// Stand-in for tk2dTextMesh (2D Toolkit plug-in): a text label that draws nothing; it keeps the
// text and color the code sets so they can be read back.
using System;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	private string _text = "";
	private Color _color = Color.white;

	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}
}
