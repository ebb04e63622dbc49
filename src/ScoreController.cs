/*
 * Keeps a NumberController in step with the score held by DataManager. It listens to DataManager's
 * static events for value changes and for a digit bounce animation.
 */
using UnityEngine;

public class ScoreController : MonoBehaviour
{
    [SerializeField]
    private NumberController numberController;

    void Awake()
    {
        UpdateScoreValue();
        // The handlers are on static events and are removed in OnDestroy, so they never call into
        // a destroyed object.
        DataManager.OnScoreUpdated += UpdateScoreValue;
        DataManager.OnScoreAnimate += AnimateNumber;
    }

    void OnDestroy()
    {
        DataManager.OnScoreUpdated -= UpdateScoreValue;
        DataManager.OnScoreAnimate -= AnimateNumber;
    }

    void UpdateScoreValue()
    {
        numberController.value = DataManager.Instance.scoreValue;
    }

    /// <summary>
    /// Bounces digits from the ones place upward, pairing numbers[i] with the i-th decimal digit.
    /// It stops after the first non-zero digit or at the last digit object. Example: 1200 bounces
    /// 0, 0 and 2.
    /// </summary>
    public void AnimateNumber()
    {
        int i = 0;
        int v = numberController.value;
        int d;
        do
        {
            d = v % 10;
            v /= 10;
            GameObject n = numberController.numbers[i++];
            RectTransform r = n.GetComponent<RectTransform>();
            Vector2 p = r.anchoredPosition;
            r.anchoredPosition = new Vector2(p.x, p.y + 100);
            n.GetComponent<ELBELIA.Animator2D>().StartAnimation().MoveTo(new Vector2(p.x, p.y - 20), 0.1f).MoveTo(p, 0.05f);
        }
        while (i < numberController.numbers.Count && d == 0);
    }
}
