using UnityEngine;

/// <summary>
/// The game's raw data reader: scripts, map files, the monster table, the sjis table and images
/// all come through fread_buff.
/// </summary>
public static class sysFile
{
	/// <summary>
	/// Returns the bytes of Resources/name, or null with size 0 when there is no such file. With
	/// japan false the "e"-named file of the other language is taken first when there is one, as
	/// for the png images. res_mode 1 marks the script and monster data that file_read asks for;
	/// both are read from the plain files of Resources/.
	/// </summary>
	public static byte[] fread_buff(string name, out int size, bool japan, int res_mode = 0)
	{
		TextAsset asset = null;
		if (!japan) {
			asset = Resources.Load<TextAsset>("e" + name);
		}
		if (asset == null) {
			asset = Resources.Load<TextAsset>(name);
		}
		byte[] buff = (asset != null) ? asset.bytes : null;
		size = (buff != null) ? buff.Length : 0;
		return buff;
	}
}
