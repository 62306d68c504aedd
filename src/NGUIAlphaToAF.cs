/*
 * Each LateUpdate copies the NGUI widget's alpha onto the sprite animation's color, keeping its
 * own RGB.
 */
using UnityEngine;

public class NGUIAlphaToAF : MonoBehaviour {
    public AF_SPRITE_ANI af; 
    public UIWidget ngui;

	// Use this for initialization
	void Start () {
	
	}
	
	void LateUpdate () {
        Color c = af.m_Color;

        Color newColor = new Color(c.r, c.g, c.b, ngui.color.a);

        af.m_Color = newColor;
	}
}
