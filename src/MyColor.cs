/*
 * Named colours are built from 0–255 channels with Color32 and stored as float Color, so gray's
 * 128 becomes about 0.502. Being static readonly, each one is shared and never reassigned.
 */
using UnityEngine;

/// <summary>
/// The game's named colours. Each converts to Color32 as well.
/// </summary>
public class MyColor {
	public static readonly Color white = new Color32(255, 255, 255, 255);
	public static readonly Color black = new Color32(0, 0, 0, 255);
	public static readonly Color gray = new Color32(128, 128, 128, 255);
	public static readonly Color yellow = new Color32(255, 235, 4, 255);
	public static readonly Color green = new Color32(76, 217, 100, 255);
	public static readonly Color orange = new Color32(255, 149, 0, 255);
	public static readonly Color gold = new Color32(255, 215, 0, 255);
	public static readonly Color purple = new Color32(175, 82, 222, 255);
	public static readonly Color teal = new Color32(0, 128, 128, 255);
	/// <summary>
	/// Fully see-through. Its colour channels stay white, so a lerp from white changes only alpha.
	/// </summary>
	public static readonly Color transparent = new Color32(255, 255, 255, 0);
}
