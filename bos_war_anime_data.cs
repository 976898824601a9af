/// <summary>
/// Pattern of the short animation that every character of chr_ptn_idx_tbl shows, each on its
/// own sheet: the first pattern.
/// </summary>
public static class bos_war_anime_data
{
	public const short short_anime_chr_idx = 0;
}
