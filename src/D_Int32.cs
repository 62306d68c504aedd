/// <summary>
/// The score's int type.
/// </summary>
public struct D_Int32
{
	int value;

	public static implicit operator D_Int32(int v) { return new D_Int32 { value = v }; }
	public static implicit operator int(D_Int32 d) { return d.value; }

	public override string ToString()
	{
		return value.ToString();
	}
}
