using UnityEngine;

using UnityEngine.UI;

using DG.Tweening;
using Etc.Classes.Lang;

/// <summary>
/// Options screen: edits volume, graphics quality and language in place, and only persists volume
/// and language to PlayerPrefs and applies quality and font when OnBack runs.
/// </summary>
public class OptionVC : MonoBehaviour
{
	private Lang lang_mgr;

	#region Inspector Variables

	//UI Texts
	public Image image_bg;
	public Text text_title;
	public Text text_sub_title;
	public Text text_sound;
	public Text text_background_sound;
	public Text text_effect_sound;
	public Text text_graphic_setting;
	public Text text_language_setting;
	public Text text_change_photo;
	public Text text_change_photo_message;
	public Text text_button_photo;
	public Text text_back;

	//UI Sliders
	public Slider sliderMusic;
	public Slider sliderSound;

	//UI Buttons, Text
	public Button btnGraphicQualityLeft;
	public Button btnGraphicQualityRight;
	public Text textGraphicQualityValue;
	public Button btnLanguageLeft;
	public Button btnLanguageRight;
	public Text textLanguageValue;
	public string[] languageValue;

	//Volume Scroll Button Sprite
	public Sprite[] sprite_min = new Sprite[2];
	public Sprite[] sprite_max = new Sprite[2];

	//user photo
	public Image imagePhoto;

	#endregion


	/// <summary>
	/// Pending quality level, applied to QualitySettings only in OnBack; UpdateView clamps it to
	/// 0..2.
	/// </summary>
	private int now_qual = -1;

	void Awake()
	{
		// Without the global object every label and handler below would fail, so the view is left
		// uninitialised.
		if (g.gl == null)
			return;

		// The table name follows the current language, so the screen keeps its old labels until it
		// is rebuilt after OnBack.
		lang_mgr = new Lang("Language/subview", string.Format("option_{0}", g.gl.Language.ToString()));
		
		//set lang
		text_title.text = lang_mgr.getString("title");
		text_sub_title.text = lang_mgr.getString("title");
		text_sound.text = lang_mgr.getString("sound");
		text_background_sound.text = lang_mgr.getString("background_sound");
		text_effect_sound.text = lang_mgr.getString("effect_sound");
		text_graphic_setting.text = lang_mgr.getString("graphic_setting");
		text_language_setting.text = lang_mgr.getString("language_setting");
		text_change_photo.text = lang_mgr.getString("change_photo");
		text_change_photo_message.text = lang_mgr.getString("change_photo_message");
		text_button_photo.text = lang_mgr.getString("change_photo");
		text_back.text = lang_mgr.getString("back");
		// Indexed by g.gl.Language, so the order must match that setting's numbering; UpdateView
		// only allows indices 0 and 1 here.
		languageValue = new string[]{
			"English",
			"한국어",
			"Español",
			"Deutsch",

			"中文 - 繁體",
			"日本語",
			"中文 - 简体"
		};

		//init view
		now_qual = QualitySettings.GetQualityLevel();
		g.gl.LoadImageUserInfo(transform.FindChild("ImageFrame").FindChild("ImageTopBg").transform);

		//init BG
		image_bg.color = new Color(1f, 1f, 1f, 1f);
		// The background starts opaque and fades out over half a second, then is deactivated so it
		// no longer covers the screen.
		image_bg.DOFade(0.0f, 0.5f).OnComplete(OnFadeComplete);

		SendMessage("SetFont");

		InitView();
		LoadPhoto();
		UpdateView();
	}

	void OnFadeComplete()
	{
		image_bg.gameObject.SetActive(false);
	}

	#region My methods
	/*-------------------------------------------------------------
		Private method
	---------------------------------------------------------------*/
	void InitView()
	{
		//init music slider value
		sliderMusic.value = g.gl.MusicVolume;
		//init sound slider value
		sliderSound.value = g.gl.SoundVolume;
	} //method

	#region Event Handler
	/*-------------------------------------------------------------
		Event Handler Methods
	---------------------------------------------------------------*/
	public void OnMusicValueChanged()
	{
		//get pre music value
		float pre_volume = g.gl.MusicVolume;
		//set music volume
		g.gl.MusicVolume = sliderMusic.value;

		//set music speaker's volume
		if (g.gl.SpeakerMusic != null)
			g.gl.SpeakerMusic.volume = g.gl.MusicVolume;

		//resume or pause music when the volume leaves or reaches zero
		if (pre_volume <= float.Epsilon && sliderMusic.value > float.Epsilon)
			g.gl.PlayMusic(Global.MusicType.Main, true);
		else if (pre_volume > float.Epsilon && sliderMusic.value <= float.Epsilon)
			g.gl.PauseMusic();
		
		//change volume button's sprite
		sliderMusic.transform.FindChild("ImageMin").GetComponent<Image>().sprite 
			= (sliderMusic.value == 0f) ? sprite_min[1] : sprite_min[0];

		// The max icon switches only at exactly 1, so a value just below the top still shows the
		// normal sprite.
		sliderMusic.transform.FindChild("ImageMax").GetComponent<Image>().sprite
			= (sliderMusic.value == 1f) ? sprite_max[1] : sprite_max[0];

		//play button button effect sound
		if (sliderMusic.value == 0f || sliderMusic.value == 1f)
			g.gl.PlaySound_button();
	} //method

	public void OnSoundValueChanged()
	{
		//set sound volume
		g.gl.SoundVolume = sliderSound.value;

		//set sound speaker's volume
		if (g.gl.SpeakerSound != null)
			g.gl.SpeakerSound.volume = g.gl.SoundVolume;
		
		//change volume button's sprite
		sliderSound.transform.FindChild("ImageMin").GetComponent<Image>().sprite 
			= (sliderSound.value == 0f) ? sprite_min[1] : sprite_min[0];

		sliderSound.transform.FindChild("ImageMax").GetComponent<Image>().sprite
			= (sliderSound.value == 1f) ? sprite_max[1] : sprite_max[0];

		//play button button effect sound
		if (sliderSound.value == 0f || sliderSound.value == 1f)
			g.gl.PlaySound_button();
	} //method

	/// <summary>
	/// value is a step such as -1 or +1; out-of-range results are clamped in UpdateView.
	/// </summary>
	public void OnTouchGraphicQuality(int value)
	{
		g.gl.PlaySound_button();
		
		//set graphic quality level
		now_qual += value;
		
		UpdateView();
	}

	/// <summary>
	/// Adds sender directly, so a pre button needs a negative argument to move back; the result is
	/// clamped in UpdateView.
	/// </summary>
	public void OnTouchLanguage(int sender) //0=pre, 1=next
	{
		g.gl.PlaySound_button();
		
		//set language
		g.gl.Language += sender;
		
		UpdateView();
	}
	#endregion

	/// <summary>
	/// Clamps the pending quality and language to their ranges before any lookup, so an
	/// out-of-range step never reaches the switch or languageValue.
	/// </summary>
	void UpdateView()
	{
		//graphic quality
		//left button
		if (now_qual <= 0)
		{
			now_qual = 0;
			SetGui.SetButtonDisable(btnGraphicQualityLeft);
		}
		else
			SetGui.SetButtonEnable(btnGraphicQualityLeft);
		//right button
		if (now_qual >= 2)
		{
			now_qual = 2;
			SetGui.SetButtonDisable(btnGraphicQualityRight);
		}
		else
			SetGui.SetButtonEnable(btnGraphicQualityRight);
		
		//set text value
		switch (now_qual)
		{
			case 0: 
				textGraphicQualityValue.text = lang_mgr.getString("low");
				break;
			case 1: 
				textGraphicQualityValue.text = lang_mgr.getString("normal");
				break;
			case 2: 
				textGraphicQualityValue.text = lang_mgr.getString("high");
				break;
		} //switch

		//lang setting
		//left button
		if (g.gl.Language <= 0)
		{
			g.gl.Language = 0;
			SetGui.SetButtonDisable(btnLanguageLeft);
		}
		else
			SetGui.SetButtonEnable(btnLanguageLeft);
		//right button
		if (g.gl.Language >= 1)
		{
			// Language is capped at 1, so only the first two entries of languageValue are
			// reachable.
			g.gl.Language = 1;
			SetGui.SetButtonDisable(btnLanguageRight);
		}
		else
			SetGui.SetButtonEnable(btnLanguageRight);
		//text value
		textLanguageValue.text = languageValue[g.gl.Language];
		
		//change volume button's sprite
		sliderMusic.transform.FindChild("ImageMin").GetComponent<Image>().sprite 
			= (sliderMusic.value == 0f) ? sprite_min[1] : sprite_min[0];
		sliderMusic.transform.FindChild("ImageMax").GetComponent<Image>().sprite
			= (sliderMusic.value == 1f) ? sprite_max[1] : sprite_max[0];
		//change volume button's sprite
		sliderSound.transform.FindChild("ImageMin").GetComponent<Image>().sprite 
			= (sliderSound.value == 0f) ? sprite_min[1] : sprite_min[0];
		sliderSound.transform.FindChild("ImageMax").GetComponent<Image>().sprite
			= (sliderSound.value == 1f) ? sprite_max[1] : sprite_max[0];
	} //method
	#endregion

	#region Photo

	public void OnChangePhoto()
	{
		g.gl.PlaySound_next_button();

		//instantiate photo view controller
		Destroy(gameObject);
		// This object is already destroyed, so the photo screen must return to a fresh options
		// screen itself.
		GameObject go = Resources.Load<GameObject>("SubView/Misc/PhotoVC");
		Instantiate(go);
	}

	public void LoadPhoto()
	{
		Sprite sprite = PhotoVC.CreatePhotoSprite();

		if (sprite == null)
			return;

		imagePhoto.sprite = sprite;
	}

	#endregion

	#region Back
	/*-------------------------------------------------------------
		Event Handler Methods
	---------------------------------------------------------------*/
	public void OnBack()
	{
		//play back button effect sound
		g.gl.PlaySound_back_button();
		
		//save music and sound volume value
		PlayerPrefs.SetFloat("MUSIC_VOLUME", g.gl.MusicVolume);
		// Only volumes and language are written here; the pending quality is applied through
		// QualitySettings below.
		PlayerPrefs.SetFloat("SOUND_VOLUME", g.gl.SoundVolume);

		//change language
		if (PlayerPrefs.GetInt("LANGUAGE", Global.GetDefaultLanguage()) != g.gl.Language)
		{
			PlayerPrefs.SetInt("LANGUAGE", g.gl.Language);
			// Reloaded only when the stored language differs, with the platform default used if
			// none was saved.
			g.gl.InitLanguageData();
		}
		//change font
		Global.ChangeFont();

		//change graphic quality
		if (QualitySettings.GetQualityLevel() != now_qual)
			QualitySettings.SetQualityLevel(now_qual);
		
		//instantiate center view controller
		Destroy(gameObject);
		GameObject go = Resources.Load<GameObject>("SubView/Center/CenterVC");
		Instantiate(go);
	} //method
	#endregion
} //class
