using UnityEngine;

// The sprite's NGUI widget: AF_SPRITE_ANI adds it in NGUI mode and sets its depth.
public class AF_NGUI : MonoBehaviour {

	public int depth;
}
