using UnityEngine;

namespace uGUI
{
	// A screen of the menu: one GameObject named after its prefab, holding the screen's component.
	public abstract class uGUIObject : MonoBehaviour
	{
		public static T Create<T>(string prefab) where T : uGUIObject
		{
			T obj = new GameObject(prefab).AddComponent<T>();
			obj.OnCreate();
			return obj;
		}

		protected abstract void OnCreate();
	}
}
