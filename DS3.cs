/// <summary>Pad buttons by Input_GetButtonDown's number (on the keyboard B, L and R).</summary>
public static class DS3
{
	public const int B = 5;
	public const int R1 = 8;
	public const int L1 = 9;
}
