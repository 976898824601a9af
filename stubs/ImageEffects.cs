// Stand-in for the Unity Standard Assets image effects (UnityStandardAssets.ImageEffects). There is
// no renderer here: each effect is a camera component that keeps its settings, with the library's
// defaults.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Twirl : MonoBehaviour
	{
		public float angle = 50f;
	}

	public class Vortex : MonoBehaviour
	{
		public float angle = 50f;
	}

	public class Bloom : MonoBehaviour
	{
		public float bloomIntensity = 0.5f;
	}

	public class VignetteAndChromaticAberration : MonoBehaviour
	{
		public float intensity = 0.036f;
	}

	public class SepiaTone : MonoBehaviour { }
}
