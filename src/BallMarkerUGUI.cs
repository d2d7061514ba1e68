/*
 * Keeps a UI marker over a ball. SetUp assigns the ball and styles the marker, and each frame
 * Update moves the marker to the ball's on-screen spot as seen by the GUI camera. Until a ball is
 * set, the marker stays where it is.
 */
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class BallMarkerUGUI : MonoBehaviour {
    [SerializeField] private Image _coloredCircle;
    [SerializeField] private Text _numberText;
    [SerializeField] private Text _guestText;
    [SerializeField] private Color[] _colors;

    private Transform _cachedTrans;
    private Camera _guiCamera;
    private Camera _mainCamera;
    private Transform _ballTransform;

    public Transform BallTransform => _ballTransform;

    private void Start() {
        _cachedTrans = transform;
        _guiCamera = GameObject.FindGameObjectWithTag("CameraUI").GetComponent<Camera>();
        _mainCamera = Camera.main;
        _colors[0] = Color.red;
        _colors[1] = Color.green;
    }

    private void Update() {
        if (_ballTransform == null) {
            return;
        }

        // The viewport z is the distance from the main camera and becomes the depth in front of
        // the GUI camera. For example, viewport (0.5, 0.5, 10) puts the marker at the centre of
        // the GUI view, 10 units out.
        Vector3 screenPos = _mainCamera.WorldToViewportPoint(_ballTransform.position);
        screenPos = _guiCamera.ViewportToWorldPoint(screenPos);
        _cachedTrans.position = new Vector3(screenPos.x, screenPos.y, screenPos.z);
    }

    public void SetUp(Transform ballTransform, string playerShortName, Color playerColor, bool isGuest) {
        transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        _ballTransform = ballTransform;
        _guestText.gameObject.SetActive(isGuest);
        // Only the hue comes from the player; the alpha is always 0.7.
        _coloredCircle.color = new Color(playerColor.r, playerColor.g, playerColor.b, 0.7f);
        _numberText.text = playerShortName;
    }
}
