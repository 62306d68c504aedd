using System.Collections.Generic;

/// <summary>
/// Indices of the bought characters; saved as JSON under the account key "character".
/// </summary>
[System.Serializable]
public class CharacterUnlockData
{
	public List<int> characterIndexes = new List<int>();

	public void AddCharacterIndex(int index)
	{
		if (!characterIndexes.Contains(index))
			characterIndexes.Add(index);
	}
}
