/*
 * Sets every child Text to the current language font, except those tagged "FontFixed". For Korean,
 * it also moves each of them up by 2 units. Nothing happens when g.gl is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetText : MonoBehaviour
{
    public void SetFont()
    {
        if (g.gl == null)
            return;

        Text[] transforms = this.gameObject.GetComponentsInChildren<Text>();

        for (int i = 0; i < transforms.Length; i++)
        {
            // Font가 fix된 loading application logo, version, progress percentage text등은 skip
            if (transforms[i].tag.Equals("FontFixed"))
                continue;
            
            transforms[i].font = Global.GetCurrentFont();

            if (g.gl.Language == (int)Global.LANGUAGE.KOREAN)
            {
				RectTransform r = transforms[i].GetComponent<RectTransform>();

                // The shift adds up over calls: calling this twice moves the text up by 4 units.
                r.localPosition =
                    new Vector3(r.localPosition.x, r.localPosition.y + 2.0f, r.localPosition.z);
            }
        }
    }
}
