/*
 * Fades a set of Graphics in when a Toggle turns on and out when it turns off, over TransitionTime
 * seconds. Start records each graphic's current colour as its full colour and subscribes to the
 * toggle. It then runs one transition at once for the initial state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIToggleGraphicGroup : MonoBehaviour
{
    public Toggle Toggle;

    public Graphic[] ToggleTargets;

    private Color[] StartColors;

    public float TransitionTime = 0.5f;

    public void Start()
    {
        Toggle.onValueChanged.AddListener(OnToggleChanged);

        StartColors = new Color[ToggleTargets.Length];
        for (int i = 0; i < ToggleTargets.Length; i++)
        {
            StartColors[i] = ToggleTargets[i].color;
        }

        OnToggleChanged(Toggle.isOn);
    }

    private void OnToggleChanged(bool value)
    {
        StartCoroutine(SmoothColorLerp(value));
    }

    private IEnumerator SmoothColorLerp(bool value)
    {
        float t = 0.0f;

        while (t < 1.0f)
        {
            // t grows by this frame's share of TransitionTime, e.g. 0.1 s frames with 0.5 s add
            // 0.2, so five frames; Color.Lerp clamps t above 1.
            t += Time.deltaTime / TransitionTime;

            for (int i = 0; i < ToggleTargets.Length; i++)
            {
                if (value)
                {
                    ToggleTargets[i].color = Color.Lerp(Color.clear, StartColors[i], t);
                }
                else
                {
                    ToggleTargets[i].color = Color.Lerp(StartColors[i], Color.clear, t);
                }
            }

            yield return null;
        }
    }
}
