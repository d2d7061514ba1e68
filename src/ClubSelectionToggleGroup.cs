/*
 * Keeps at most one active ClubSelectionToggle: switching one on turns the previous one off, and
 * that toggle's SelectButton(false) calls back here and clears the slot before the new toggle is
 * stored.
 */
using UnityEngine;

public class ClubSelectionToggleGroup : MonoBehaviour
{
    private ClubSelectionToggle _activeToggle;

    public void OnToggled(ClubSelectionToggle toggle, bool toState)
    {
        if (!toState && toggle == _activeToggle)
        {
            _activeToggle = null;
            return;
        }

        if (_activeToggle != null && _activeToggle != toggle)
        {
            _activeToggle.SelectButton(false);
        }

        _activeToggle = toggle;
    }
}
