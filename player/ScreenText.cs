// The host's read-back of the screen: the text that the last frame drew, from what the game handed
// the stand-in renderer. Each layer's 2D mesh holds the glyph quads of req_flush, textured from the
// font's atlas; the font names the character of a quad's cell, and the layer's camera puts the quad
// on the screen. Rows run from the top; each run of text is printed at its centre, in screen pixels
// from the top left, as `tap` takes them.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class ScreenText
{
	struct Glyph
	{
		public char ch;
		public float x0, y0, x1, y1;
	}

	// A run of text placed by the host, 28 pixels a glyph from left, centred on the line y.
	static void AddRun(List<Glyph> glyphs, string text, float left, float y)
	{
		for (int i = 0; i < text.Length; i++) {
			glyphs.Add(new Glyph { ch = text[i], x0 = left + i * 28, x1 = left + i * 28 + 28, y0 = y - 14, y1 = y + 14 });
		}
	}

	public static string Read()
	{
		List<Glyph> glyphs = new List<Glyph>();
		Camera[] cameras = UnityEngine.Object.FindObjectsOfType<Camera>();
		foreach (MeshFilter f in UnityEngine.Object.FindObjectsOfType<MeshFilter>()) {
			MeshRenderer r = f.GetComponent<MeshRenderer>();
			Camera cam = Array.Find(cameras, c => c.enabled && (c.cullingMask & (1 << f.gameObject.layer)) != 0);
			if (f.mesh == null || r == null || cam == null) continue;
			Vector3[] vert = f.mesh.vertices;
			Vector2[] uv = f.mesh.uv;
			Color[] col = f.mesh.colors;
			for (int s = 0; s < f.mesh.subMeshCount && s < r.materials.Length; s++) {
				Texture tex = r.materials[s] != null ? r.materials[s].mainTexture : null;
				int[] tri = f.mesh.GetTriangles(s);
				// A quad is the triangles (a, a+1, a+2) and (a+2, a+3, a).
				for (int k = 0; k + 5 < tri.Length; k += 6) {
					int a = tri[k];
					Glyph g = new Glyph { x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue };
					if (col.Length > a && col[a].a <= 0f) continue;
					if (!Font.GetCharacterAt(tex, (uv[a] + uv[a + 2]) * 0.5f, out g.ch)) continue;
					for (int i = a; i < a + 4; i++) {
						Vector3 p = cam.WorldToViewportPoint(vert[i]);
						float x = (cam.rect.x + p.x * cam.rect.width) * Screen.width;
						float y = Screen.height - (cam.rect.y + p.y * cam.rect.height) * Screen.height;
						g.x0 = Math.Min(g.x0, x); g.x1 = Math.Max(g.x1, x);
						g.y0 = Math.Min(g.y0, y); g.y1 = Math.Max(g.y1, y);
					}
					// A shadow or outline is the same glyph a few pixels off; the one drawn last shows.
					int under = glyphs.FindIndex(o => o.ch == g.ch && Math.Abs(o.x0 - g.x0) <= 3 && Math.Abs(o.y0 - g.y0) <= 3);
					if (under >= 0) glyphs.RemoveAt(under);
					glyphs.Add(g);
				}
			}
		}

		// The name field (NameInput) shows its text where the game placed it, from the centre.
		GameObject field = GameObject.Find("NameInput");
		if (field != null) {
			Vector3 p = field.transform.localPosition;
			AddRun(glyphs, "[" + NameInput.text + "]", 480 + p.x, -p.y);
		}

		// The uGUI menu screens (status pages, growth board) show their texts, each at its centre.
		foreach ((int x, int y, string text) in uGUI.uGUIMenu.Texts()) {
			AddRun(glyphs, text, x - text.Length * 14, y);
		}

		// A row is the glyphs of one centre line; a gap of more than a glyph's height starts a new
		// run on it.
		glyphs.Sort((p, q) => {
			int c = Math.Round((p.y0 + p.y1) / 2).CompareTo(Math.Round((q.y0 + q.y1) / 2));
			return c != 0 ? c : p.x0.CompareTo(q.x0);
		});
		StringBuilder screen = new StringBuilder();
		for (int i = 0; i < glyphs.Count;) {
			double row = Math.Round((glyphs[i].y0 + glyphs[i].y1) / 2);
			StringBuilder line = new StringBuilder();
			while (i < glyphs.Count && Math.Round((glyphs[i].y0 + glyphs[i].y1) / 2) == row) {
				int start = i;
				StringBuilder run = new StringBuilder().Append(glyphs[i].ch);
				for (i++; i < glyphs.Count && Math.Round((glyphs[i].y0 + glyphs[i].y1) / 2) == row
					&& glyphs[i].x0 - glyphs[i - 1].x1 <= glyphs[i].y1 - glyphs[i].y0; i++) {
					run.Append(glyphs[i].ch);
				}
				if (run.ToString().Trim().Length == 0) continue;
				if (line.Length > 0) line.Append("    ");
				line.AppendFormat("({0},{1}) {2}", (int)Math.Round((glyphs[start].x0 + glyphs[i - 1].x1) / 2), (int)row, run.ToString().Trim());
			}
			if (line.Length > 0) screen.AppendLine(line.ToString());
		}
		return screen.ToString();
	}
}
