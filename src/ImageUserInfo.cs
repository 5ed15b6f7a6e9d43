/*
 * Fills a header panel with the player's photo, the nickname from PlayerPrefs, and the licence
 * rank text from the language table chosen in Start.
 */
using UnityEngine;
using UnityEngine.UI;

using Etc.Classes.Lang;

public class ImageUserInfo : MonoBehaviour 
{
	Lang lang_mgr;

	public Image imagePhoto;
	public Text textLicencLevel;
	public Text textNickname;


	void Start () 
	{
		lang_mgr = new Lang("Language/subview", string.Format("center_{0}", g.gl.Language.ToString()));

		//load photo
		LoadPhoto();
		//init view
		UpdateView();
	}

	public void LoadPhoto()
	{
		Sprite sprite = PhotoVC.CreatePhotoSprite();
		
		if (sprite == null)
			return;
		
		imagePhoto.sprite = sprite;
	}

	public void UpdateView()
	{
		//nickname
		textNickname.text = PlayerPrefs.GetString("NICKNAME");
		
		//licence level
		int licence_level = PlayerPrefs.GetInt("LICENCE_LEVEL");

		// Level 0 means no licence and leaves the text blank. Rank keys are zero-based, so level 3
		// reads rank_2.
		if (licence_level > 0)
			textLicencLevel.text = lang_mgr.getString("rank_" + (licence_level - 1).ToString());
		else
			textLicencLevel.text = string.Empty;
	}
}
