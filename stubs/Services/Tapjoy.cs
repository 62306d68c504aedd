// Stand-in for the Tapjoy offer wall: showing a placement does nothing; no currency is ever
// spent by it. OnSpendTapjoyCurrency is the event a test may raise through G.EventSystem.Raise.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnSpendTapjoyCurrency
{
	public int Balance;
}

public class TapjoyService
{
	public IEnumerator ProcessShowPlacement(Transform _parent)
	{
		yield break;
	}
}
