/*
 * Two-page pager: the left and right buttons move between page 0 and page 1, updating which button
 * is usable and which indicator is highlighted, and sliding the content. Listeners are added on
 * enable and removed on disable, so toggling the object never adds them twice. Enabling also
 * re-syncs the view to the stored page.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PageControl : MonoBehaviour
{
    [SerializeField] private RectTransform _pagesContent;
    [SerializeField] private Button _leftButton;
    [SerializeField] private Button _rightButton;
    [SerializeField] private Image _firstPageIndicator;
    [SerializeField] private Image _secondPageIndicator;
    [SerializeField] private Color _inactiveColor;
    [SerializeField] private Color _activeColor;
    [SerializeField] private AnimationCurve _moveAnimationCurve;
    [SerializeField] private float _pageWidth;

    private int _selectedPage;

    #region Unity Methods

    private void OnEnable()
    {
        _leftButton.onClick.AddListener(OnLeftButtonClicked);
        _rightButton.onClick.AddListener(OnRightButtonClicked);

        UpdateControlView();
    }

    private void OnDisable()
    {
        _leftButton.onClick.RemoveListener(OnLeftButtonClicked);
        _rightButton.onClick.RemoveListener(OnRightButtonClicked);
    }

    #endregion
    #region Private Methods

    private void OnLeftButtonClicked()
    {
        // The decrement is written into the field and then clamped, so repeated clicks stay within
        // 0 and 1.
        _selectedPage = Mathf.Clamp(_selectedPage -= 1, 0, 1);
        UpdateControlView();
    }

    private void OnRightButtonClicked()
    {
        _selectedPage = Mathf.Clamp(_selectedPage += 1, 0, 1);
        UpdateControlView();
    }

    private void UpdateControlView()
    {
        Debug.Log("PAGE " + _selectedPage);
        // Each button is usable only when there is a page in its direction.
        _leftButton.interactable = _selectedPage == 1;
        _rightButton.interactable = _selectedPage == 0;

        _firstPageIndicator.color = _selectedPage == 1 ? _inactiveColor : _activeColor;
        _secondPageIndicator.color = _selectedPage == 0 ? _inactiveColor : _activeColor;

        // Stopping the running slide first prevents two coroutines from pulling the content toward
        // different targets.
        StopAllCoroutines();
        // Page 1 shifts the content left by one page width; page 0 returns it to the origin.
        StartCoroutine(MoveTo(_selectedPage == 1 ? new Vector2(-_pageWidth, 0) : Vector2.zero));
    }

    private IEnumerator MoveTo(Vector2 pos)
    {
        while ((_pagesContent.anchoredPosition - pos).magnitude > 0.1f)
        {
            // Each frame covers about 10 × deltaTime of the remaining gap, so the motion eases
            // out; e.g. at 60 fps that is about a sixth of the distance per frame.
            _pagesContent.anchoredPosition = Vector2.Lerp(_pagesContent.anchoredPosition, pos, Time.deltaTime * 10f);
            yield return null;
        }

        // The lerp only approaches the target, so the content snaps into place once it is within
        // 0.1 units.
        _pagesContent.anchoredPosition = pos;
    }

    #endregion
}
