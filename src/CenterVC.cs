/*
 * Main menu view. It labels its buttons from the language table and fades in its images. Each
 * touch plays a sound, sets shared state on g.gl, destroys this view and instantiates the next one
 * from Resources. Awake runs before Start, so a return from a mission goes straight back to
 * mission setup, and a first launch with no nickname opens nickname registration. Without the full
 * version, free flight asks through a confirm box, and closeMessageYes opens the store when
 * message_index is 1.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CenterVC : BaseObject {

	public Text text_title;
	public Text text_mission;
	public Text text_free_flight;
	public Text text_option;
	public Text text_ranking;
	public Text text_store;
	public Text text_more_games;
	public Text text_credit;

	public Button button_free_flight;
	public Button button_game_center;

	public Image[] image_tweening = new Image[5];

	public GameObject[] objButtons;

	private Etc.Classes.Lang.Lang lang_mgr;

	private ImageUserInfo image_user_info;

	/// <summary>
	/// This flag is static, so it outlives this view. When it is set before the view is created,
	/// Awake goes straight to mission setup.
	/// </summary>
	public static bool mission_quit = false;

	private bool tmp_full_version = true;
	
	void Awake() {
		if (mission_quit) { // 미션에서 바로 진입했을 때.
			// OnTouchMission runs while the flag is still true, so it skips the button sound. The
			// flag is cleared only afterwards.
			OnTouchMission();
			mission_quit = false;
		} else {
			g.gl.PlayMusic(Global.MusicType.Main, false);
			
			// 닉네임 등록
			int registered = PlayerPrefs.GetInt("REGISTERED", 0);
			// REGISTERED is set on the first launch whatever happens next. The nickname prompt
			// therefore appears at most once, and only when no nickname is stored.
			if (registered == 0) {
				PlayerPrefs.SetInt("REGISTERED", 1);
				
				string nickname = PlayerPrefs.GetString("NICKNAME");

				if (nickname.Length == 0) {
					LoadRegisterNickname();
				}
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		lang_mgr = new Etc.Classes.Lang.Lang("Language/subview",
		                                          string.Format("center_{0}", g.gl.Language));
		
		this.text_title.text = lang_mgr.getString("title");
		this.text_mission.text = lang_mgr.getString ("mission");
		this.text_free_flight.text = lang_mgr.getString ("free_flight");
		this.text_option.text = lang_mgr.getString ("option");
		this.text_ranking.text = lang_mgr.getString ("ranking");
		this.text_store.text = lang_mgr.getString ("store");
		this.text_more_games.text = lang_mgr.getString ("more_games");
		this.text_credit.text = this.lang_mgr.getString ("credit");

		image_user_info = g.gl.LoadImageUserInfo(transform.FindChild("ImageFrame").FindChild("ImageTopBg").transform);

		SendMessage ("SetFont");

		UpdateView();
	}
	
	public void OnTouchMission() {
		if (!mission_quit) {
			g.gl.PlaySound_next_button();
		}
		
		g.gl.PlayMusic(Global.MusicType.Mission_Setup, true);
		g.gl.FreeFlight = false;
		g.gl.SelectedMission = PlayerPrefs.GetInt ("Selected_Mission"); // 초기에는 0번째 미션에서 시작, 이후 만점을 획득한 경우에 1증가.
		g.gl.CurrentSceneIdx = 0;
		g.gl.SelectedPlaneModel = PlayerPrefs.GetInt ("PLANE_MODEL");
		
		Destroy(this.gameObject);
		Instantiate(Resources.Load<GameObject>("SubView/Mission/MissionVC"));
	}
	
	public void OnTouchFreeFlight() {
		if (g.gl.FullVersion == false) { // 출시 버전
			// closeMessageYes checks for message_index 1 to open the store once the player
			// confirms.
			this.message_index = 1;
			this.showMessageBox (3, this.lang_mgr.getString ("confirm_store"));
		} else { // Debug용 프리비전.
			g.gl.PlaySound_next_button();
			
			g.gl.PlayMusic(Global.MusicType.FreeFlight_Setup, true);
			g.gl.FreeFlight = true;
			g.gl.SelectedMission = -1;
			g.gl.CurrentSceneIdx = 0;
			g.gl.SelectedPlaneModel = PlayerPrefs.GetInt ("PLANE_MODEL");
			
			Destroy(this.gameObject);
			Instantiate(Resources.Load<GameObject>("SubView/AirportSelection/AirportSelectionVC"));
		}
	}
	
	public void OnTouchRanking() {
		g.gl.PlaySound_next_button();
		
		Destroy (this.gameObject);
		// The center view path is added to SubViewList before the ranking view opens. LoadStoreVC
		// does the same for the store.
		g.gl.SubViewList.Add ("SubView/Center/CenterVC");
		Instantiate(Resources.Load<GameObject>("SubView/Ranking/RankingVC"));
	}
	
	public void OnTouchOption() {
		g.gl.PlaySound_next_button();
		
		Destroy (gameObject);
		Instantiate(Resources.Load<GameObject>("SubView/Option/OptionVC"));	
	}
	
	public void OnTouchStore() {
		g.gl.PlaySound_next_button();
		this.LoadStoreVC ();
	}

	public void OnTouchCredit () {
		g.gl.PlaySound_next_button();
		
		Transform obj = Instantiate (Resources.Load<Transform>("SubView/Center/ImageCredits"));
		// With worldPositionStays false the overlay keeps its prefab layout under this view.
		// Credits calls SetMainButtonsActive(true) on this parent when it closes.
		obj.SetParent (transform, false);
		
		SetMainButtonsActive (false);
	}
	
	public void OnTouchGameCenter () {
		g.gl.PlaySound_next_button();
		g.game_mgr.SendMessage ("ShowLeaderboard", SendMessageOptions.DontRequireReceiver);
	}
	
	private void UpdateView() {
		button_game_center.gameObject.SetActive (false);

		SetGui.SetButtonEnable(button_free_flight);

		for (int i=0; i<5; i++) {
			// Each of the five images starts fully transparent and tweens to opaque over 0.5
			// seconds.
			image_tweening[i].color = new Color(1f, 1f, 1f, 0);
			image_tweening[i].DOColor(new Color(1f, 1f, 1f, 1f), 0.5f);
		}
	}
	
	public void SetMainButtonsActive(bool active) {
		for(int i = 0; i<objButtons.Length; i++)
		{
			objButtons[i].SetActive(active);
		}
	}

	private void LoadRegisterNickname() {
		var obj = Instantiate<GameObject> (Resources.Load<GameObject>("SubView/Result/LicenceVC"));
		LicenceVC licence_vc = obj.GetComponent<LicenceVC> ();
		licence_vc.ActivateRegisterNicknameFrame ();
	}
	
	public void UpdateUserInfo() {
		image_user_info.UpdateView ();
	}

	private void LoadStoreVC() {
		Destroy (this.gameObject);
		g.gl.SubViewList.Add ("SubView/Center/CenterVC");
		Instantiate (Resources.Load<GameObject> ("SubView/Store/StoreVC"));
	}

	override protected void closeMessageYes () {
		base.closeMessageYes ();

		switch (this.message_index) {
		case 1:
			LoadStoreVC();
			break;
		}
	}
}
