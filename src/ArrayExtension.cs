/// <summary>
/// Shuffle (Fisher-Yates) on arrays with UnityEngine.Random.
/// </summary>
public static class ArrayExtension
{
	public static void Shuffle<T>(this T[] array)
	{
		for (int i = array.Length - 1; i > 0; --i)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T t = array[i];
			array[i] = array[j];
			array[j] = t;
		}
	}
}
