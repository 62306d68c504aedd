/// <summary>
/// RANGE_n: colour band of a wall's hp (7 hp a band).
/// </summary>
public enum BLOCK_COLOR
{
	RANGE_1,
	RANGE_2,
	RANGE_3,
	RANGE_4,
	RANGE_5,
	RANGE_6,
	RANGE_7,
	RANGE_8,
	RANGE_9,
	RANGE_10,
	STAR_BLOCK,
	BIG_STAR,
}
