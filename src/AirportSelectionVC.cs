/*
 * Shows the two airports the player picked, with translated labels and code, location, coordinates
 * and altitude for each, and lets the player go back to the main menu or continue to weather
 * setup. Start loads the language table and the user info header, then runs Init after a fixed
 * delay. Init fills the per-airport tables, sets is_init_complete, applies fonts and labels, and
 * calls UpdateView. UpdateView reads g.gl.SelectedAirport and g.gl.AirportInfo and places each
 * value beside its label. OnTouchGo saves both selections to PlayerPrefs before it swaps views.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AirportSelectionVC : MonoBehaviour {
	
	private Etc.Classes.Lang.Lang lang_mgr;

	public Text text_title;

	public Text text_departure;
	public Text text_arrival;

	public Text text_departure_airport_info;
	public Text text_arrival_airport_info;

	/// <summary>
	/// Each label and value array has two slots, one per selected airport. Slot i shows
	/// g.gl.SelectedAirport[i], so slots 0 and 1 match SELECTED_AIRPORT_0 and SELECTED_AIRPORT_1 as
	/// saved in OnTouchGo.
	/// </summary>
	public Text[] text_code = new Text[2];
	public Text[] text_location = new Text[2];
	public Text[] text_coordinates = new Text[2];
	public Text[] text_altitude = new Text[2];
	
	public Text[] text_code_value = new Text[2];
	public Text[] text_location_value = new Text[2];
	public Text[] text_coordinates_value = new Text[2];
	public Text[] text_altitude_value = new Text[2];

	public Text text_back;
	public Text text_go;

	private int page_item_num = 6; // 한 페이지의 아이템 개수
	private int total_item_num;

	/// <summary>
	/// These tables use the same airport index as g.gl.AirportInfo. Init fills entries 0 to 16 and
	/// UpdateView reads them by the selected index, so an airport added elsewhere needs a matching
	/// entry here.
	/// </summary>
	private string[] coordinates_data = new string[Global.MaxAirportNum];
	private string[] altitude_data = new string[Global.MaxAirportNum];
	
	/// <summary>
	/// Stays false until Init has filled the tables, so an early call to UpdateView returns without
	/// touching any text.
	/// </summary>
	private bool is_init_complete = false;
	
	void Start () {
		// Without the shared global object the view keeps its default texts and Init never starts.
		if (g.gl == null) 
			return;
		
		this.lang_mgr = new Etc.Classes.Lang.Lang("Language/subview",
		                                          string.Format("airport_selection_{0}", g.gl.Language));

		// 전체화면 아이템 수 판별
		this.total_item_num = Global.MaxAirportNum;
		// The page count is rounded up. With 17 airports, 17 / 6 gives 2, and the remainder of 5
		// adds one page, for 3.
		this.total_item_num = this.total_item_num / this.page_item_num;
		
		if (Global.MaxAirportNum % this.page_item_num > 0) {
			this.total_item_num++;
		}
		
		g.gl.LoadImageUserInfo(transform.FindChild("ImageFrame").FindChild("ImageTopBg").transform);
		StartCoroutine(Init());
	}
	
	IEnumerator Init() {
		yield return new WaitForSeconds (Global.DelayInitSeconds); // 초기화 전에 Start에서 폰트나 기타 객체의 바인딩을 시도하면 바인딩이 되지 않는 현상이 있어 딜레이를 부여함.
		
		this.coordinates_data[0] = "37°00′29″S 174°47′30″E";
		this.altitude_data[0] = "23 ft / 7 m";
		
		this.coordinates_data[1] = "40°04′48″N 116°35′04″E";
		this.altitude_data[1] = "116 ft / 35 m";

		this.coordinates_data[2] = "46°54′44″N 07°29′57″E";
		this.altitude_data[2] = "1,673 ft / 510 m";

		this.coordinates_data[3] = "50°02′00″N 008°34′14″E";
		this.altitude_data[3] = "364 ft / 111 m";
		
		this.coordinates_data[4] = "37°27′48″N 126°26′24″E";
		this.altitude_data[4] = "23 ft / 7 m";
		
		this.coordinates_data[5] = "33°30′41″N 126°29′35″E";
		this.altitude_data[5] = "118 ft / 36 m";

		this.coordinates_data[6] = "33°56′33″N 118°24′29″W";
		this.altitude_data[6] = "128 ft / 39 m";
		
		this.coordinates_data[7] = "51°28′39″N 000°27′41″W";
		this.altitude_data[7] = "83 ft / 25 m";
		
		this.coordinates_data[8] = "27°41′16″N 086°43′53″E";
		this.altitude_data[8] = "9,334 ft / 2,845 m";

		this.coordinates_data[9] = "32°41′39″N 16°46′41″W";
		this.altitude_data[9] = "190 ft / 58 m";

		this.coordinates_data[10] = "34°47′04″N 135°26′21″E";
		this.altitude_data[10] = "39 ft / 12 m";
		
		this.coordinates_data[11] = "39°29′57″N 119°46′05″W";
		this.altitude_data[11] = "4,415 ft / 1,346 m";

		this.coordinates_data[12] = "17°38′44″N 063°13′14″W";
		this.altitude_data[12] = "60 ft / 18 m";
		
		this.coordinates_data[13] = "31°08′36″N 121°48′19″E";
		this.altitude_data[13] = "13 ft / 4 m";

		this.coordinates_data[14] = "01°21′33″N 103°59′22″E";
		this.altitude_data[14] = "22 ft / 7 m";

		this.coordinates_data[15] = "33°56′46″S 151°10′38″E";
		this.altitude_data[15] = "21 ft / 6 m";
		
		this.coordinates_data[16] = "49°11′41″N 123°11′02″W";
		this.altitude_data[16] = "14 ft / 4 m";

		// This is set before the labels and before UpdateView below, because UpdateView returns
		// early while it is false.
		this.is_init_complete = true;
		
		// SendMessage calls SetFont on every component of this GameObject that defines it.
		SendMessage ("SetFont");
		
		this.text_title.text = this.lang_mgr.getString("title");

		this.text_departure.text = this.lang_mgr.getString("departure");
		this.text_arrival.text = this.lang_mgr.getString("arrival");

		this.text_departure_airport_info.text = this.lang_mgr.getString("departure_airport_info");
		this.text_arrival_airport_info.text = this.lang_mgr.getString("arrival_airport_info");

		for (int i=0; i<2; i++) {
			this.text_code[i].text = this.lang_mgr.getString("iata");
			this.text_location[i].text = this.lang_mgr.getString("location");
			this.text_coordinates[i].text = this.lang_mgr.getString("coordinates");
			this.text_altitude[i].text = this.lang_mgr.getString("altitude");
		}

		this.text_back.text = this.lang_mgr.getString("back");
		this.text_go.text = this.lang_mgr.getString("go");
		
		UpdateView();
	}
	
	public void UpdateView() {
		if (!this.is_init_complete)
			return;

		for (int i=0; i<2; i++) {
			// The same selected index reads AirportInfo and both local tables, so it must be below
			// Global.MaxAirportNum.
			this.text_code_value[i].text = g.gl.AirportInfo[g.gl.SelectedAirport[i]].code;
			this.text_location_value[i].text = g.gl.AirportInfo[g.gl.SelectedAirport[i]].location_name;
			this.text_coordinates_value[i].text = coordinates_data[g.gl.SelectedAirport[i]];
			this.text_altitude_value[i].text = altitude_data[g.gl.SelectedAirport[i]];

			RectTransform coordinate = this.text_coordinates[i].GetComponent<RectTransform>();
			RectTransform altitude = this.text_altitude[i].GetComponent<RectTransform>();

			RectTransform code_value = this.text_code_value[i].GetComponent<RectTransform>();
			RectTransform location_value = this.text_location_value[i].GetComponent<RectTransform>();
			RectTransform coordinate_value = this.text_coordinates_value[i].GetComponent<RectTransform>();
			RectTransform altitude_value = this.text_altitude_value[i].GetComponent<RectTransform>();

			// Each value is placed 5 units right of its label's end, at the label's x plus its
			// preferredWidth. A longer translated label therefore pushes its value to the right.
			code_value.localPosition = new Vector3(this.text_code[i].GetComponent<RectTransform>().localPosition.x + this.text_code[i].preferredWidth + 5,
			                                       code_value.localPosition.y, 0);
			location_value.localPosition = new Vector3(this.text_location[i].GetComponent<RectTransform>().localPosition.x + this.text_location[i].preferredWidth + 5,
			                                           this.text_location[i].GetComponent<RectTransform>().localPosition.y - 12, 0);

			// The rows below the location are stacked from the location value's height, so a
			// wrapped location pushes coordinates and altitude down. With the location label at y
			// 0 and a location value 40 high, the value sits at -12 and the coordinates label at
			// -12 - 40 + 10 = -42. The coordinates value sits at -39, the altitude label at -39 -
			// 24 = -63, and the altitude value at -60.
			coordinate.localPosition = new Vector3(coordinate.localPosition.x,
			                                       location_value.localPosition.y - this.text_location_value[i].preferredHeight + 10, 0);
			coordinate_value.localPosition = new Vector3(this.text_coordinates[i].GetComponent<RectTransform>().localPosition.x + this.text_coordinates[i].preferredWidth + 5,
			                                             coordinate.localPosition.y + 3, 0);
			altitude.localPosition = new Vector3(altitude.localPosition.x, coordinate_value.localPosition.y - 24, 0);
			altitude_value.localPosition = new Vector3(this.text_altitude[i].GetComponent<RectTransform>().localPosition.x + this.text_altitude[i].preferredWidth + 5,
			                                           altitude.localPosition.y + 3, 0);
		}
	}

	public void OnTouchBack() {
		g.gl.PlaySound_back_button();
		
		// Destroy takes effect at the end of the frame, so the rest of this handler still runs
		// before the new view replaces this one.
		Destroy(this.gameObject);
		Instantiate(Resources.Load<GameObject>("SubView/Center/CenterVC"));
		
		g.gl.PlayMusic(Global.MusicType.Main, true);
	}
	
	public void OnTouchGo() {
		g.gl.PlaySound_next_button();
		
		PlayerPrefs.SetInt ("SELECTED_AIRPORT_0", g.gl.SelectedAirport[0]);
		PlayerPrefs.SetInt ("SELECTED_AIRPORT_1", g.gl.SelectedAirport[1]);
		
		Destroy (this.gameObject);
		Instantiate(Resources.Load<GameObject>("SubView/WeatherSetting/WeatherSettingVC"));
	}
}
