using System.Collections;
using UnityEngine;

/// <summary>
/// The touch effect: make_particle puts a short-lived effect object at a touch point, given in
/// pixels of the main camera from its top left, at depth z from it. Type 1 is the ripple of a new
/// press, type 0 the trail of a held or dragged finger.
/// </summary>
public class TouchParticle : MonoBehaviour
{
	// Seconds an effect object lives, by type.
	static readonly float[] life_tbl = { 0.25f, 0.5f };

	public void make_particle(int x, int y, int type, float z)
	{
		Camera cam = Glb.Wk.main_camear;
		GameObject efe = new GameObject("touch_particle" + type);
		efe.transform.position = cam.ViewportToWorldPoint(new Vector3((float)x / cam.pixelWidth, 1f - (float)y / cam.pixelHeight, z));
		StartCoroutine(particle_life(efe, life_tbl[type]));
	}

	IEnumerator particle_life(GameObject efe, float life)
	{
		float end = Time.time + life;
		while (Time.time < end) {
			yield return null;
		}
		Destroy(efe);
	}
}
