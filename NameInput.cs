using System.Globalization;
using UnityEngine;

// The name entry field. The game opens it with Init, reads text and closes it with Delete.
// There is no on-screen keyboard: OnClick opens the field for typing, and the host hands the
// line the player typed to Type.
public static class NameInput
{
	// The screen asks for at most 5 characters.
	const int MAX_LENGTH = 5;

	static GameObject field;

	public static string text { get; private set; } = string.Empty;
	// Set by the game when the field opens over the map.
	public static bool ShowFlag;
	public static bool Enabled;
	// Open for typing, from OnClick until a line is typed or the field is deleted.
	public static bool Editing { get; private set; }

	// The field sits at x, y; the camera rect and the screen offset flag only size it on screen.
	public static void Init(string name, Rect rect, float screenOffset, int x, int y)
	{
		if (field) UnityEngine.Object.Destroy(field);
		field = new GameObject("NameInput");
		field.transform.localPosition = new Vector3(x, y, 0f);
		text = name;
		Editing = false;
	}

	public static void OnClick()
	{
		if (field && Enabled) Editing = true;
	}

	// host: the line typed into the open field replaces the text, cut to MAX_LENGTH characters,
	// and closes the field for typing. False when the field is not open for typing.
	public static bool Type(string line)
	{
		if (!Editing || !Enabled) return false;
		StringInfo s = new StringInfo(line);
		text = s.LengthInTextElements > MAX_LENGTH ? s.SubstringByTextElements(0, MAX_LENGTH) : line;
		Editing = false;
		return true;
	}

	public static void Delete()
	{
		if (field) UnityEngine.Object.Destroy(field);
		field = null;
		Editing = false;
		ShowFlag = false;
	}
}
