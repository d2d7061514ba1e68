/*
 * Displays the target distance as a whole number in a UI text, and shows or hides this view's game
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DistanceToTargetView : MonoBehaviour
{
    [SerializeField]
    private Text _distanceValue;

    public void Show(bool show, int distance)
    {
        _distanceValue.text = distance.ToString();
        gameObject.SetActive(show);
    }
}
