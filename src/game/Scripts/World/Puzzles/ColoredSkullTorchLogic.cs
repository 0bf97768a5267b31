/*
 * Holds the skull torches and the list of color combinations, and finds which combination matches
 * a pair of liftable definitions.
 */
using UnityEngine;

public class ColoredSkullTorchLogic : MonoBehaviour
{
    public ColoredSkullTorchWB[] skullTorches;
    public ColoredSkullTorchLogicColorInfo[] colorInfos;

    // GetColorInfoIndex - Returns the index of the puzzle combination that was initiated
    public int GetColorInfoIndex(LiftableDefinition liftableDefOne, LiftableDefinition liftableDefTwo = null)
    {
        for (int i = 0; i < colorInfos.Length; i++)
        {
            // A pair matches in either order. A single definition matches an entry whose other
            // definition is null, and -1 comes back when no entry matches.
            if ((colorInfos[i].liftableDefinitionOne == liftableDefOne && colorInfos[i].liftableDefinitionTwo == liftableDefTwo) ||
                (colorInfos[i].liftableDefinitionOne == liftableDefTwo && colorInfos[i].liftableDefinitionTwo == liftableDefOne))
                return i;
        }
        return -1; // Not Found
    }
}
