/*
 * Base ScriptableObject for definition assets; each one carries an integer id.
 */
using UnityEngine;

public class Definition : ScriptableObject
{
	public int id;
}
