/*
 * Drives one gauge-style UI readout: a number label, a title, left and right fill images, a
 * needle, a slider bar, a rotating roll object and a direction arrow, and it skips any of these
 * that is left unassigned. Initialize must run first, because it captures the label's font size,
 * finds the needle among the children and sets initialized. Until then, Reset, UpdateData and
 * AnimateData do nothing. UpdateData applies a value at once, while AnimateData starts a coroutine
 * that counts the display up from zero over half a second; both use the same helpers for text,
 * fills, needle, roll and arrow. With canCenter, values strictly inside plus or minus
 * centeredValue show a localized centered label instead of a number.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumericData : MonoBehaviour
{
    /// <summary>
    /// Used only when the right fill image is assigned and the left is not. Positive values then
    /// rotate that image 180 degrees around Y, so it fills in the opposite direction from zero or
    /// negative values.
    /// </summary>
    public bool fillAmountShouldFlip;
    /// <summary>
    /// Font size that non-centered values go back to. It stays zero until Initialize has run.
    /// </summary>
    private int fontStartSize;
    /// <summary>
    /// Length of the count-up in seconds. AnimateGauge sets it back to 0.5 at the start of every
    /// run.
    /// </summary>
    private float animationTime = .5f;
    /// <summary>
    /// Elapsed animation time. It is a field rather than a local, and each AnimateGauge run resets
    /// it to zero and then advances it by Time.smoothDeltaTime.
    /// </summary>
    private float countTimer;
    [SerializeField] Text titleText;
    [SerializeField] Text dataAmount;
    [SerializeField] Text degreeLabel;
    [SerializeField] Image filledSpriteR;
    [SerializeField] Image filledSpriteL;
    [SerializeField] Image arrowSprite;
    [SerializeField] bool isVerticalArrow;
    [SerializeField] Slider barGraph;
    [SerializeField] GameObject rollObject;
    [SerializeField] ArrowAnimation _valueArrowAnim;
    /// <summary>
    /// Looked up once by Initialize among the children. Later Initialize calls keep the needle
    /// already found and do not redo its dial setup.
    /// </summary>
    private UI_NeedleAnimator needle;
    private bool initialized;

    private const string TitleFormat = "<color=#8bc400ff>{0}</color>";
    /// <summary>
    /// With title "Speed" and measurement "km", the text becomes "Speed / " inside the color tag,
    /// followed by an uncolored "km".
    /// </summary>
    private const string TitleFormatWithMeasurements = "<color=#8bc400ff>{0} / </color>{1}";

    public void Reset()
    {
        // Before Initialize, fontStartSize has not been captured, so going on here would set the
        // label's font size to zero.
        if (!initialized)
        {
            return;
        }

        if (dataAmount != null)
        {
            dataAmount.ResetLocalization();
            dataAmount.text = 0 + specialChar;
            dataAmount.fontSize = fontStartSize;
        }

        if (degreeLabel != null)
        {
            degreeLabel.gameObject.SetActive(true);
        }

        if (filledSpriteR != null)
        {
            filledSpriteR.fillAmount = 0;
        }

        if (filledSpriteL != null)
        {
            filledSpriteL.fillAmount = 0;
        }

        if (rollObject != null)
        {
            rollObject.transform.localEulerAngles = Vector3.zero;
        }

        if (needle != null)
        {
            needle.Reset();
        }

        if (barGraph != null)
        {
            barGraph.value = 0;
        }

        if (arrowSprite != null)
        {
            // Only the alpha drops to zero. UpdateArrowSprite fades it back in on the next update.
            arrowSprite.color = new Color(arrowSprite.color.r, arrowSprite.color.g, arrowSprite.color.b, 0);
        }

        if (_valueArrowAnim != null)
        {
            _valueArrowAnim.ResetArrow();
        }
    }

    /// <summary>
    /// Suffix appended to every number the label shows. Initialize sets it, and Reset and
    /// AnimateGauge reuse it.
    /// </summary>
    string specialChar = string.Empty;

    public void Initialize(int startingAmount, int maxAmount = 1, string title = "", string measurment = "", bool canCenter = false, string special = "")
    {
        specialChar = special;

        if (titleText != null)
        {
            titleText.text = string.IsNullOrEmpty(measurment) ? string.Format(TitleFormat, title) : string.Format(TitleFormatWithMeasurements, title, measurment);
        }

        if (dataAmount != null)
        {
            // Captured on the first call only, before the centered branch below or a centered
            // update sets the size to 50.
            if (!initialized)
            {
                fontStartSize = dataAmount.fontSize;
            }

            if (canCenter)
            {
                dataAmount.fontSize = 50;
                dataAmount.SetLocalizedText("BagMapping_Center");

                if (degreeLabel != null)
                {
                    degreeLabel.gameObject.SetActive(false);
                }
            }
            else
            {
                if (degreeLabel != null)
                {
                    degreeLabel.gameObject.SetActive(true);
                }

                dataAmount.ResetLocalization();
                dataAmount.text = Mathf.RoundToInt(startingAmount) + special;
            }
        }

        if (filledSpriteR != null)
        {
            filledSpriteR.fillAmount = 0;
        }

        if (filledSpriteL != null)
        {
            filledSpriteL.fillAmount = 0;
        }

        if (rollObject != null)
        {
            rollObject.transform.localEulerAngles = Vector3.zero;
        }

        if (needle == null)
        {
            needle = gameObject.GetComponentInChildren<UI_NeedleAnimator>();
            if (needle != null)
            {
                needle.SetUpDialValues(startingAmount, maxAmount);
            }
        }

        if (barGraph != null)
        {
            // The minimum becomes the starting amount, and the Slider clamps later values that
            // fall below it.
            barGraph.minValue = startingAmount;
            barGraph.maxValue = maxAmount;
            barGraph.value = startingAmount;
        }

        if (arrowSprite != null)
        {
            arrowSprite.color = new Color(arrowSprite.color.r, arrowSprite.color.g, arrowSprite.color.b, 0);
        }

        if (_valueArrowAnim != null)
        {
            _valueArrowAnim.ResetArrow();
        }

        initialized = true;
    }

    public void UpdateData(float currentDataAmount, int maxAmount, Color textColor, float centeredValue = 0f, bool canCenter = false)
    {
        if (!initialized)
        {
            return;
        }

        // Immediately update display value
        if (dataAmount != null)
        {
            dataAmount.color = textColor;
            SetValueFontSize(currentDataAmount, canCenter, centeredValue);
            UpdateDisplayValue(currentDataAmount, currentDataAmount, canCenter, centeredValue);
        }

        UpdateBarGraph(currentDataAmount, maxAmount);
        UpdateRollObject(currentDataAmount);
        // The original and fill amounts are both the final value, so fills and needle jump
        // straight to it. Unlike AnimateGauge, this path also updates the bar graph.
        UpdateFilledSpriteAndNeedle(currentDataAmount, currentDataAmount, maxAmount);

        // Unity does not run coroutines on an inactive object, so the arrow animation and fade
        // only start while the gauge is active in the hierarchy.
        if (gameObject.activeInHierarchy)
        {
            if (_valueArrowAnim != null)
            {
                _valueArrowAnim.AnimateArrow(currentDataAmount, Color.white, centeredValue, canCenter);
            }
            StartCoroutine(UpdateArrowSprite(currentDataAmount));
        }
    }

    public void AnimateData(float currentDataAmount, int maxAmount, Color textColor, float centeredValue = 0f, bool canCenter = false)
    {
        if (!initialized)
        {
            return;
        }

        // When the object is inactive, nothing is updated at all, including the text, fills and
        // needle.
        if (gameObject.activeInHierarchy)
        {
            if (_valueArrowAnim != null)
            {
                _valueArrowAnim.AnimateArrow(currentDataAmount, Color.white, centeredValue, canCenter);
            }
            StartCoroutine(AnimateGauge(currentDataAmount, maxAmount, centeredValue, canCenter, textColor));
        }
    }

    private System.Collections.IEnumerator AnimateGauge(float currentDataAmount, int maxAmount, float centeredValue, bool canCenter, Color textColor)
    {
        // Everything in the animation, including fills, needle, roll and arrow, runs only when the
        // number label is assigned.
        if (dataAmount != null)
        {
            dataAmount.color = textColor;

            // If current amount is 0 immediately update display, fills, needle, roll and arrow
            if (currentDataAmount == 0)
            {
                if (canCenter)
                {
                    dataAmount.fontSize = 50;
                    dataAmount.SetLocalizedText("BagMapping_Center");

                    if (degreeLabel != null)
                    {
                        degreeLabel.gameObject.SetActive(false);
                    }
                }
                else
                {
                    dataAmount.fontSize = fontStartSize;
                    dataAmount.ResetLocalization();
                    dataAmount.text = "0" + specialChar;
                }

                UpdateRollObject(0);
                UpdateFilledSpriteAndNeedle(0, 0, maxAmount);
                // Zero counts as not positive, so the arrow points the negative way: -90 degrees
                // if vertical, 0 if horizontal.
                yield return StartCoroutine(UpdateArrowSprite(0));
            }
            else
            {
                // Example: for a target of 20, countTimer 0.25 gives displayScore 20 * (0.25 /
                // 0.5) = 10.
                animationTime = 0.5f;
                countTimer = 0;
                float displayScore = 0;

                SetValueFontSize(currentDataAmount, canCenter, centeredValue);

                while (animationTime > countTimer)
                {
                    displayScore = currentDataAmount * (countTimer / animationTime);
                    // The clamp keeps the shown value from passing the target, and comparing
                    // magnitudes makes it work for negative targets as well.
                    if (Mathf.Abs(displayScore) >= Mathf.Abs(currentDataAmount))
                    {
                        displayScore = currentDataAmount;
                    }

                    // The score computed before this wait is the one applied after it, so each
                    // frame shows the value from the earlier timer reading.
                    yield return new WaitForSeconds(Time.deltaTime);

                    // ATTENTION: DO NOT USE THE ABSOLUTE VALUE OF CURRENT DATA AMOUNT, if the data has the possibility of going negative
                    UpdateDisplayValue(currentDataAmount, displayScore, canCenter, centeredValue);
                    UpdateRollObject(displayScore);
                    UpdateFilledSpriteAndNeedle(currentDataAmount, displayScore, maxAmount);

                    // You want your count interpiolation to be instant so use Time.smoothDeltaTime instead of Time.deltaTime
                    // Allowing Time.deltaTime to process counting up of our countTimer results in a choppy/inconsistent animation, as frame rates are not perfectly smooth.
                    countTimer += Time.smoothDeltaTime;
                }

                // The loop stops while the last shown value can still be below the target, so this
                // call writes the exact final number. The fills and needle keep their last
                // interpolated value.
                UpdateDisplayValue(currentDataAmount, currentDataAmount, canCenter, centeredValue);
                yield return StartCoroutine(UpdateArrowSprite(currentDataAmount));
            }
        }        
    }

    private void SetValueFontSize(float originalDataAmount, bool canCenter, float centeredValue)
    {
        // If we can center and the value lies inside the centered range, use the centered font size
        if (canCenter)
        {
            // Example: with centeredValue 2 (or -2), values from -1.9 to 1.9 get size 50, while
            // exactly 2 or -2 gets the start size. A centeredValue of 0 makes the range empty.
            if (originalDataAmount > -Mathf.Abs(centeredValue) && originalDataAmount < Mathf.Abs(centeredValue))
            {
                dataAmount.fontSize = 50;
            }
            else
            {
                dataAmount.fontSize = fontStartSize;
            }
        }
        // Otherwise do not center it
        else
        {
            if (dataAmount.fontSize != fontStartSize)
            {
                dataAmount.fontSize = fontStartSize;
            }
        }
    }

    private void UpdateDisplayValue(float originalDataAmount, float fillDataAmount, bool canCenter, float centeredValue)
    {
        // Center the display value within the centered range, but ofcourse allow the display value to go past the centered range
        if (canCenter)
        {
            // The range test uses the target value, not the interpolated one, so a target inside
            // the range shows the centered label for the whole animation.
            if (originalDataAmount > -Mathf.Abs(centeredValue) && originalDataAmount < Mathf.Abs(centeredValue))
            {
                dataAmount.SetLocalizedText("BagMapping_Center");
                if (degreeLabel != null)
                {
                    degreeLabel.gameObject.SetActive(false);
                }
            }
            else
            {
                if (degreeLabel != null)
                {
                    degreeLabel.gameObject.SetActive(true);
                }
                // Negative values show as their magnitude. For -7.6 the label reads "8" plus the
                // suffix, and the side is shown by the fills and the arrow.
                float amount = Mathf.Abs(fillDataAmount);
                dataAmount.ResetLocalization();
                dataAmount.text = Mathf.RoundToInt(amount) + specialChar;
            }
        }
        // Do not center display value
        else
        {
            float amount = Mathf.Abs(fillDataAmount);
            dataAmount.ResetLocalization();
            dataAmount.text = Mathf.RoundToInt(amount) + specialChar;
        }
    }

    private void UpdateFilledSpriteAndNeedle(float originalDataAmount, float fillDataAmount, int maxAmount)
    {
        // A maxAmount of zero skips the fill images entirely, since it would be the divisor below.
        // The needle is still updated.
        if (filledSpriteR != null && maxAmount != 0)
        {
            // Example: a fill value of -10 with maxAmount 40 gives 0.25. With both images assigned
            // and a negative target, the left image fills to 0.25 and the right image empties.
            float amount = Mathf.Abs(fillDataAmount) / maxAmount;

            if (filledSpriteL != null)
            {
                if (originalDataAmount > 0)
                {
                    filledSpriteR.fillAmount = amount;
                    filledSpriteL.fillAmount = 0;
                }
                else if (originalDataAmount < 0)
                {
                    filledSpriteL.fillAmount = amount;
                    filledSpriteR.fillAmount = 0;
                }
                else
                {
                    // A target of exactly zero shows an equal small sliver on both sides instead
                    // of two empty images.
                    filledSpriteL.fillAmount = .05f;
                    filledSpriteR.fillAmount = .05f;
                }
            }
            else
            {
                if (fillAmountShouldFlip)
                {
                    if (originalDataAmount > 0)
                    {
                        filledSpriteR.transform.localEulerAngles = new Vector3(filledSpriteR.transform.localEulerAngles.x, 180, filledSpriteR.transform.localEulerAngles.z);
                        filledSpriteR.fillAmount = amount;
                    }
                    else
                    {
                        filledSpriteR.transform.localEulerAngles = new Vector3(filledSpriteR.transform.localEulerAngles.x, 0, filledSpriteR.transform.localEulerAngles.z);
                        filledSpriteR.fillAmount = amount;
                    }
                }
                else
                {
                    filledSpriteR.fillAmount = amount;
                }
            }
        }

        if (needle != null)
        {
            // When maxAmount changes, the dial is set up again with its existing start value, so
            // only the end of the scale moves.
            if (needle.endValue != maxAmount)
            {
                needle.SetUpDialValues(needle.startValue, maxAmount);
            }

            // The needle follows the interpolated value, so it sweeps along with the count-up.
            needle.UpdateNeedle(fillDataAmount);
        }
    }

    private void UpdateRollObject(float value)
    {
        if (rollObject != null)
        {
            // Positive values rotate clockwise. A value of 30 gives a Z angle of -30 degrees, and
            // a value of 0 brings the object back to level.
            rollObject.transform.localEulerAngles = new Vector3(0, 0, -value);
        }
    }

    private void UpdateBarGraph(float value, int maxAmount)
    {
        if (barGraph != null)
        {
            // Only the maximum follows the caller. The minimum set by Initialize stays fixed.
            if (barGraph.maxValue != maxAmount)
            {
                barGraph.maxValue = maxAmount;
            }
            barGraph.value = value;
        }
    }

    private System.Collections.IEnumerator UpdateArrowSprite(float value)
    {
        if (arrowSprite != null)
        {
            // Vertical arrows point up at 90 degrees for positive values and down at -90
            // otherwise. Horizontal arrows use 180 for positive values and 0 otherwise.
            arrowSprite.transform.localEulerAngles = isVerticalArrow ? new Vector3(0, 0, value > 0 ? 90 : -90) : new Vector3(0, 0, value > 0 ? 180 : 0);

            // The half-second wait before the fade matches the 0.5 second count-up in
            // AnimateGauge.
            yield return new WaitForSeconds(0.5f);

            // Each frame adds Time.smoothDeltaTime to the alpha, so going from 0 to full takes
            // about one second of frames. An arrow that is already opaque is only rotated.
            while (arrowSprite.color.a < 1)
            {
                arrowSprite.color = new Color(arrowSprite.color.r, arrowSprite.color.g, arrowSprite.color.b, arrowSprite.color.a + Time.smoothDeltaTime);
                yield return null;
            }
        }
    }

    public string GetTitle()
    {
        // Returns the text exactly as written, so after Initialize it includes the rich-text color
        // tags.
        return titleText.text;
    }

    public void SetLocalizedTitle(string locKey)
    {
        titleText.SetLocalizedText(locKey);
    }
}
