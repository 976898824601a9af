/// <summary>Pad buttons of the history screens by Input_GetButtonDown's number (on the keyboard A, B and Z).</summary>
public static class Input_GBtn
{
	public const int CROSS = 4;
	public const int RETURN = 5;
	public const int X = 6;
}
