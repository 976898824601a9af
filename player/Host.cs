// The host: what the Unity player does for the game and no more. It builds what the scene would
// hold, runs the frames with Time advancing at the game's frame rate, feeds Input from a script of
// commands, and stops on Application.Quit or after the frames it is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

public class Host
{
	public gameSystem Game { get; private set; }

	public int Frame { get; private set; }

	// The scene: the two lights that appCanvas looks up, and the main camera's GameObject with the
	// camera, the EULA helper and the game (the game reads the camera of its own GameObject).
	public void Boot()
	{
		Screen.width = 960;
		Screen.height = 640;
		new GameObject("Directional light").AddComponent<Light>().type = LightType.Directional;
		new GameObject("EVSpotlight").AddComponent<Light>().type = LightType.Spot;
		GameObject main = new GameObject("Main Camera");
		main.AddComponent<Camera>();
		main.AddComponent<priritecEulaUnity>();
		Game = main.AddComponent<gameSystem>();
	}

	// One frame: time, the frame's input, then the engine's messages and coroutines.
	public void Step()
	{
		int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
		// While a request is running, and while the script's input is being fed (the touch pad and
		// the taps time their windows on the clock), the frames keep the game's frame rate in real
		// time, as on a device.
		if (WWW.busy || pending.Count > 0) Thread.Sleep(1000 / fps);
		Time.Advance(1f / fps);
		Input.NewFrame();
		if (pending.Count > 0) {
			pending[0]();
			pending.RemoveAt(0);
		}
		EngineLoop.Frame();
		Frame++;
	}

	public bool Quit => Application.quitRequested;

	readonly List<Action> pending = new List<Action>();

	// Runs one command of the script and the frames it takes. Positions are screen pixels from the
	// top left, as a screenshot reads; Unity's touches count y from the bottom.
	public void Run(string line)
	{
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		switch (w[0]) {
		case "wait":
			for (int n = int.Parse(w[1]); n > 0 && !Quit; n--) Step();
			return;
		case "tap":
			Touch(TouchPhase.Began, float.Parse(w[1]), float.Parse(w[2]));
			Touch(TouchPhase.Ended, float.Parse(w[1]), float.Parse(w[2]));
			break;
		case "drag": {
			float x0 = float.Parse(w[1]), y0 = float.Parse(w[2]), x1 = float.Parse(w[3]), y1 = float.Parse(w[4]);
			int steps = w.Length > 5 ? int.Parse(w[5]) : 10;
			Touch(TouchPhase.Began, x0, y0);
			for (int i = 1; i <= steps; i++) Touch(TouchPhase.Moved, x0 + (x1 - x0) * i / steps, y0 + (y1 - y0) * i / steps);
			Touch(TouchPhase.Ended, x1, y1);
			break;
		}
		case "screen":
			PrintScreen();
			return;
		case "back":
			Key(KeyCode.Escape);
			break;
		case "key":
			Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true), w.Length > 2 ? int.Parse(w[2]) : 1);
			break;
		case "type": {
			// Typing into the open name field: a tap on the field opens it for the keyboard.
			string text = line.Trim().Substring(4).Trim();
			pending.Add(() => { NameInput.OnClick(); NameInput.Type(text); });
			break;
		}
		default:
			throw new ArgumentException("unknown command: " + line);
		}
		while (pending.Count > 0 && !Quit) Step();
	}

	// The text on the screen after the last frame, with its positions.
	public void PrintScreen()
	{
		Console.WriteLine("--- screen after frame " + Frame);
		Console.Write(ScreenText.Read());
	}

	void Touch(TouchPhase phase, float x, float y)
	{
		pending.Add(() => Input.AddTouch(new Touch { fingerId = 0, phase = phase, position = new Vector2(x, Screen.height - y) }));
	}

	// A key held for the frames given, then let go.
	void Key(KeyCode key, int frames = 1)
	{
		pending.Add(() => Input.PressKey(key));
		for (int i = 1; i < frames; i++) pending.Add(() => { });
		pending.Add(() => Input.ReleaseKey(key));
	}
}
