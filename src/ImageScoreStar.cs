/*
 * Displays a zero-to-three star rating by switching the fill image under each star child on or
 * off.
 */
using UnityEngine;

public class ImageScoreStar : MonoBehaviour {
    GameObject[] imageStar = new GameObject[3];

    public void UpdateView(int star_num)
    {
        for (int i = 0; i < 3; i++)
        {
            imageStar[i] = transform.FindChild("ImageStar" + (i + 1)).FindChild("ImageFill").gameObject;
            // For star_num 2, stars one and two fill.
            if (i < star_num)
            {
                imageStar[i].SetActive(true);
            }
            else
            {
                imageStar[i].SetActive(false);
            }
        }
    }
}
