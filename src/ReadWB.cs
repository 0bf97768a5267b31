/*
 * Shows one of several text lists as dialog when a character interacts, through plain or alternate
 * interaction as altInteract chooses. The index shown last is kept in the saved secondaryState,
 * which drives sequential or random cycling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ReadWB : WorldBehavior
{
    public List<ReadWBTextList> textContent;
    public UiDialogBoxStyleType styleType;
    public bool altInteract;
    public bool doNotFaceToward;
    public bool loopingCycle;
    public bool randomCycle;

    protected override void OnCharacterInteract(Character character)
    {
        if (!altInteract)
        {
            ReadDialog(character);
        }
    }

    protected override void OnCharacterAltInteract(Character character)
    {
        if (altInteract)
        {
            ReadDialog(character);
        }
    }

    private void ReadDialog(Character character)
    {
        if (!doNotFaceToward)
        {
            character.FaceTowards(transform.position, true, true);
        }

        if (textContent != null && textContent.Count > 0)
        {
            // With a single entry, index 0 is used and the saved state is left untouched.
            int index = 0;

            // handle cycling
            if (textContent.Count > 1)
            {
                // Random mode drops the last shown index from the candidates, so with two entries
                // it alternates and never shows the same entry twice in a row.
                if (randomCycle)
                {
                    List<int> indexList = ListUtils.GetIndexList(textContent);

                    if (indexList.Contains(worldObject.playerData.secondaryState))
                    {
                        indexList.Remove(worldObject.playerData.secondaryState);
                    }
                    
                    worldObject.playerData.secondaryState = indexList[UnityEngine.Random.Range(0, indexList.Count)];
                    index = worldObject.playerData.secondaryState;
                }
                else
                {
                    // The state is incremented before it is read, so a stored 0 shows entry 1
                    // next; with 3 entries, a state of 2 becomes 0 when looping or stays at 2
                    // otherwise.
                    worldObject.playerData.secondaryState++;

                    if (worldObject.playerData.secondaryState >= textContent.Count)
                    {
                        if (loopingCycle)
                        {
                            worldObject.playerData.secondaryState = 0;
                        }
                        else
                        {
                            worldObject.playerData.secondaryState = textContent.Count - 1;
                        }
                    }

                    index = worldObject.playerData.secondaryState;
                }
            }

            Game.Session.Dialog.PlaySimpleLines(textContent[index].textList, styleType);
        }
    }
}
