/*
 * Extension that returns a new color with the same RGB and only the alpha replaced.
 */
using UnityEngine;

public static class ColorUtils
{
	public static Color ColorAlpha(this Color color, float alpha)
	{
		return new Color(color.r, color.g, color.b, alpha);
	}
}
