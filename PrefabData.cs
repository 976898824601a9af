// The prefabs the game hands to uGUI.uGUIObject.Create, by name.
public static class PrefabData
{
	public const string uGUIMenu = "uGUIMenu";
}
