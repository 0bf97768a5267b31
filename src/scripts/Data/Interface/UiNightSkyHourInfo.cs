/*
 * Serializable night sky hour entry: hour number, moon sprite and star Image.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct UiNightSkyHourInfo
{
    public int hour;

    public Sprite moonSprite;

    public Image star;
}
