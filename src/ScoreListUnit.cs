/*
 * Shows one line of the score list. Awake caches the RectTransform and Text and applies the
 * current global font; UpdateText replaces the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreListUnit : MonoBehaviour
{
    public RectTransform RectTr { get; private set; }
    Text textContent;

    void Awake()
    {
        RectTr = GetComponent<RectTransform>();
        textContent = GetComponent<Text>();

        textContent.font = Global.GetCurrentFont();
    }

    public void UpdateText(string content)
    {
        textContent.text = content;
    }
}
