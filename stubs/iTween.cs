// Stand-in for the iTween animation library. Nothing runs tweens over time here, so each call
// applies its target values at once: MoveTo the position, ScaleTo the local scale (axes given by
// "x", "y", "z"; the others stay), ColorTo the "color" of the object's GUITexture.
using System;
using System.Collections;
using UnityEngine;

public class iTween
{
	// Pairs of key and value, as iTween takes them.
	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0) throw new ArgumentException("iTween.Hash needs an even number of arguments");
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		target.transform.position = Axes(target.transform.position, args);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		target.transform.localScale = Axes(target.transform.localScale, args);
	}

	public static void ColorTo(GameObject target, Hashtable args)
	{
		GUITexture gui = target.GetComponent<GUITexture>();
		if (gui != null && args.Contains("color")) gui.color = (Color)args["color"];
	}

	static Vector3 Axes(Vector3 v, Hashtable args)
	{
		if (args.Contains("x")) v.x = Convert.ToSingle(args["x"]);
		if (args.Contains("y")) v.y = Convert.ToSingle(args["y"]);
		if (args.Contains("z")) v.z = Convert.ToSingle(args["z"]);
		return v;
	}
}
