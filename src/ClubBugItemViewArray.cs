/*
 * Serializable wrapper that holds an array of ClubBagItemView entries in one field.
 */
using System;

[Serializable]
public class ClubBugItemViewArray
{
    public ClubBagItemView[] ClubBagItems;
}
