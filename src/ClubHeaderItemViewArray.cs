/*
 * Serializable wrapper that holds an array of ClubHeaderItemView entries in one field.
 */
using System;

[Serializable]
public class ClubHeaderItemViewArray
{
    public ClubHeaderItemView[] ClubHeaderItems;
}
