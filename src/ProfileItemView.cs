/*
 * Shows one entry of the profile selection list: the user's nickname, a label and border color
 * marking the current user, and a picture tint. The tint is the color the master user's settings
 * hold for this user. These are updated again when LoginManager or FriendManager raise their
 * change events. Entries are made by calling CloneItself on a template and then Initialize on the
 * copy.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ProfileItemView : MonoBehaviour
{
    [SerializeField]
    private Text _profileNameField;

    [SerializeField]
    private Button _profileButton;

    [SerializeField]
    private GameObject _activeLabel;

    [SerializeField]
    private Image _borderImage;

    [SerializeField]
    private Color _activeBorderColor;

    [SerializeField]
    private Color _notActiveBorderColor;

    [SerializeField]
    private ProfileImageView _profileImageView;

    public UnityEvent OnClick
    {
        get
        {
            // Exposes the button's own event, so callers add click listeners directly.
            return _profileButton.onClick;
        }
    }

    public User User { get; private set; }

    private void Awake()
    {
        // Subscribing in Awake means the template and any clone receive events even before
        // Initialize. In that case UpdateActiveLabel compares against a null User.
        LoginManager.OnCurrentUserChanged += UpdateActiveLabel;
        FriendManager.OnUserChangedColor += UpdateColor;
    }

    public void Initialize(User user)
    {
        User = user;
        _profileNameField.text = user.NickName;
        UpdateActiveLabel();
        UpdateColor();
    }

    public ProfileItemView CloneItself()
    {
        // The clone shares the template's parent and is activated, even if the template itself is
        // inactive.
        var newProfile = Instantiate(gameObject, transform.parent);
        newProfile.SetActive(true);

        return newProfile.GetComponent<ProfileItemView>();
    }

    private void UpdateActiveLabel()
    {
        _activeLabel.SetActive(LoginManager.CurrentUserData == User);
        _borderImage.color = (LoginManager.CurrentUserData != User) ?
            _notActiveBorderColor : _activeBorderColor;
    }

    private void UpdateColor()
    {
        // This guard skips color events that arrive before Initialize has set User.
        if(User != null)
        {
            // Colors live in the master user's settings, keyed by the shown user's DalviRelId.
            _profileImageView.UpdateView(LoginManager.MasterUser.Settings.GetUserColor(User.DalviRelId));
        }
    }

    private void OnDestroy()
    {
        LoginManager.OnCurrentUserChanged -= UpdateActiveLabel;
        FriendManager.OnUserChangedColor -= UpdateColor;
    }
}
