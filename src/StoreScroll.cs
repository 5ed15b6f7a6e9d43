/*
 * Builds a paged, looping store carousel of the planes the player has not unlocked yet, and drives
 * their in-app purchase. InitScrollList fills plane_array from the unlock flags, builds the page
 * objects with a duplicate page at each end, and creates one indicator dot per page. Arrow
 * buttons, dots and swipes all end in SetPageIndex, which refreshes the dots and animates the
 * layer. A buy tap hands an item number to BuyItem, and the signed purchase data that comes back
 * is checked by the server, with retries. A successful purchase unlocks the plane, and the list is
 * rebuilt when its message closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using DG.Tweening;

public class StoreScroll : NetworkObject
{
	Etc.Classes.Lang.Lang lang_mgr;

	public RectTransform scrolling_layer;
	public GameObject prefab_scroll_list;
	public GameObject prefab_button_point;
	public Transform button_point_parent;

	public Button button_left;
	public Button button_right;

	public ScrollRect scroll_rect;

	/// <summary>
	/// Page objects in layer order. Index 0 repeats the last page, indices 1 to total_page_num are
	/// the real pages, and the final index repeats the first page, so wrap-around looks seamless.
	/// </summary>
	List<GameObject> unit_list;
	RectTransform rt_page;
	int total_page_num;
	int total_item_num;
	Coroutine co_focus;

	/// <summary>
	/// Slot (0 to 2) of the tapped item on its page; it is reset to -1 whenever a page is selected.
	/// </summary>
	int selected_button;
	int selected_item;

	int page_item_num = 3;
	int selected_page = 1;
	string page_button_name = "page_button";
	string item_name = "item_";
	string page_name = "page_";
	public Sprite[] sprite_buy = new Sprite[2];

	private const int MAX_POINT_NUM = 20;
	/// <summary>
	/// Dots are stored at indices 1 to total_page_num, so index 0 stays unused and at most 19 pages
	/// fit.
	/// </summary>
	GameObject[] button_point = new GameObject[MAX_POINT_NUM];

	// Swipe
	float delta_x;
	Vector3 begin_drag_position;

	bool[] item_purchased = new bool[11];
	/// <summary>
	/// Compacted list of locked plane model indices; slot n holds the model shown as item n,
	/// counting across pages.
	/// </summary>
	int[] plane_array = new int [11];

	bool buttion_buy_enabled;
	/// <summary>
	/// Price text indexed by plane model, filled by SetPlanePrice and shown on the buy buttons.
	/// </summary>
	string[] plane_price = new string [11];
	GameObject local_connecting_vc;

	// for veryfiing buy-plane receipt
	string receipt;
	int verify_cnt = 0;

	//only for android
	string signature;
	string signed_data;
	string payload;

	enum REQUEST
	{
		VERIFY_RECEIPT
	}
	/// <summary>
	/// Tells ResponseFromServer which kind of request a reply belongs to.
	/// </summary>
	REQUEST request_idx;
	
	void Awake()
	{
		lang_mgr = new Etc.Classes.Lang.Lang("Language/subview",
		                                     string.Format("store_{0}",g.gl.Language.ToString()));

		// Prices start empty, so buy buttons show no text until updatePlanePrice supplies them.
		for(int i=0;i<11;i++)
		{
			plane_price[i] = string.Empty;
		}
	}

	void CreateButtonPoint()
	{
		for(int i=1;i<=total_page_num;i++)
		{
			button_point[i] = Instantiate(prefab_button_point) as GameObject;
			button_point[i].transform.SetParent(button_point_parent);
			button_point[i].transform.localScale = Vector3.one;
			// Dots sit 30 units apart. With four pages the offset is -(60 + 15) = -75, which puts
			// them at x = -45, -15, 15 and 45.
			button_point[i].transform.localPosition = new Vector3(-((total_page_num / 2) * 30 + ((total_page_num + 1) % 2 * 15)) + (i * 30), -250f, 0);
			button_point[i].GetComponent<Button>().onClick.AddListener(OnTouchButtonPoint);
			button_point[i].transform.name = page_button_name+i;
		}
	}

	void OnTouchButtonPoint()
	{	
		// The page number is read back from the dot's name, which CreateButtonPoint set to
		// page_button_name followed by the page.
		selected_page = int.Parse(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name.Replace(page_button_name,string.Empty));
		SetPageIndex(selected_page);
	}

	/// <summary>
	/// Clears the item selection, redraws the dots and starts the slide that brings real page index
	/// into view at x = -width * index.
	/// </summary>
	public void SetPageIndex(int index)
	{	
		selected_button = -1;

		UpdateView();
		co_focus = StartCoroutine("ScrollLayerFocus",index);
	}

	void OnTouchItem()
	{
		g.gl.PlaySound_inapp_purchase();
		// The slot comes from the parent frame's name, item_ followed by the slot. For example,
		// the button in item_1 on page 2 reads plane_array[(2 - 1) * 3 + 1] = plane_array[4].
		selected_button = int.Parse(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.parent.name.Replace(item_name,string.Empty));
		selected_item = plane_array[(selected_page-1) * page_item_num + selected_button];

		int item = GetInAppItemIndex(selected_item);
		if(item >= 0)
		{
			loadLocalConnectingVC();
			EnableBuyButton(false);
			// Models with no in-app item give -1 and do nothing. Others are sent as their
			// InAppItemList value plus one, after the overlay appears and the buttons are
			// disabled.
			item += 1;
			SendMessage("BuyItem",item,SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Tears down the old pages and dots, then rebuilds everything from the current unlock flags.
	/// total_page_num still holds the old count when the old dots are destroyed, so this order
	/// matters.
	/// </summary>
	public void InitScrollList()
	{
		int i;
		int pageNumber;

		if(unit_list != null)
		{
			foreach(GameObject go in unit_list)
			{
				Destroy(go);
			}
			for(i=1;i<=total_page_num;i++)
			{
				Destroy(button_point[i]);
			}

			unit_list.Clear();
		}

		unit_list = new List<GameObject>();
		total_item_num = 0;
		selected_page = 1;

		// Only locked models are listed. For example, with models 0 to 2 unlocked, plane_array
		// starts 3, 4, 5.
		for(i=0;i<11;i++)
		{
			if(g.gl.PlaneModelUnlock[i])
				continue;

			plane_array[total_item_num] = i;
			total_item_num++;
		}

		// Rounds up: 8 items at 3 per page give 8 / 3 = 2, plus one for the remainder, so 3 pages.
		total_page_num = total_item_num/page_item_num;
		if(total_item_num % page_item_num > 0)
		{
			total_page_num++;
		}

		CreateButtonPoint();
	
		rt_page = prefab_scroll_list.GetComponent<RectTransform>();
		// The layer has room for every real page plus the two duplicates. It starts one page width
		// left, so the first real page is the one shown.
		scrolling_layer.sizeDelta = new Vector2(rt_page.sizeDelta.x * (total_page_num + 2),scrolling_layer.rect.height);
		scrolling_layer.localPosition = new Vector2(-rt_page.sizeDelta.x,scrolling_layer.localPosition.y);
		begin_drag_position = scrolling_layer.GetComponent<RectTransform>().localPosition;

		if(total_page_num >= 1)
		{
			// With no items there are no pages, so none are built and the arrow buttons are turned
			// off.
			for(i=0;i<=total_page_num+1;i++)
			{
				AddUnitList(i);
			}
		}
		else
		{
			for(i=0;i<total_page_num;i++)
			{
				AddUnitList(i);
			}

			button_left.enabled = false;
			button_right.enabled = false;
		}

		foreach(GameObject go in unit_list)
		{
			// Duplicates carry the name of the page they repeat, so their items are filled exactly
			// like the real page.
			pageNumber = int.Parse(go.name.Replace(page_name,string.Empty));
			if(pageNumber == -1)
				continue;
			for (i=0;i<page_item_num;i++)
			{
				int item_idx = pageNumber * page_item_num + i;
				// item buy
				go.transform.GetChild(i).FindChild("ButtonBuy").GetComponent<Button>().onClick.AddListener(OnTouchItem);

				GameObject item_frame = go.transform.FindChild(item_name+i).gameObject;

				// Slots past the last locked plane are hidden instead of filled.
				if(item_idx < total_item_num)
				{
					item_frame.SetActive(true);
					GameObject button_buy = item_frame.transform.FindChild("ButtonBuy").gameObject;

					item_frame.transform.FindChild("TextIndex").GetComponent<Text>().text = string.Format("{0:00}",item_idx+1);
					item_frame.transform.FindChild("TextName").GetComponent<Text>().text = g.gl.PlaneInfo[plane_array[item_idx]].name;

					GameObject airplane_info = item_frame.transform.FindChild("ImageAirplaneInfo").gameObject;
					airplane_info.transform.FindChild("TextLength").GetComponent<Text>().text = lang_mgr.getString("length");
					airplane_info.transform.FindChild("TextHeight").GetComponent<Text>().text = lang_mgr.getString("height");
					airplane_info.transform.FindChild("TextWingSpan").GetComponent<Text>().text = lang_mgr.getString("wingspan");
					airplane_info.transform.FindChild("TextSpeed").GetComponent<Text>().text = lang_mgr.getString("speed");
					airplane_info.transform.FindChild("TextRange").GetComponent<Text>().text = lang_mgr.getString("range");
					airplane_info.transform.FindChild("TextNormalLandingSpeed").GetComponent<Text>().text = lang_mgr.getString("normal_landing_speed");

					airplane_info.transform.FindChild("TextLengthValue").GetComponent<Text>().text = string.Format("{0:0.#}m",g.gl.PlaneInfo[plane_array[item_idx]].length);
					airplane_info.transform.FindChild("TextHeightValue").GetComponent<Text>().text = string.Format("{0:0.#}m",g.gl.PlaneInfo[plane_array[item_idx]].height);
					airplane_info.transform.FindChild("TextWingSpanValue").GetComponent<Text>().text = string.Format("{0:0.#}m",g.gl.PlaneInfo[plane_array[item_idx]].wing_span);
					airplane_info.transform.FindChild("TextSpeedValue").GetComponent<Text>().text = string.Format("{0:0.00} mach",g.gl.PlaneInfo[plane_array[item_idx]].speed);
					airplane_info.transform.FindChild("TextRangeValue").GetComponent<Text>().text = Currency.currency(g.gl.PlaneInfo[plane_array[item_idx]].flight_range) + "km";
					// The shown value is the control-fail speed, converted with the unit constant
					// and offset by 25.
					airplane_info.transform.FindChild("TextNormalLandingSpeedValue").GetComponent<Text>().text = string.Format("{0:0.0} knots",g.gl.PlaneInfo[plane_array[item_idx]].controlFailSpeed * GameConstants.Unit.Ms2Knot + 25);


					string name = g.gl.PlaneInfo[plane_array[item_idx]].name;
					GameObject temp_plane = Instantiate(Resources.Load<GameObject>("AirplaneModel/"+name));
					temp_plane.transform.SetParent(item_frame.transform.FindChild("Plane").transform);
					temp_plane.transform.localPosition = Vector3.zero;
					// Scaling by 50 over the plane's length makes every model about the same size
					// on screen; a 70 m plane gets a scale of about 0.71.
					temp_plane.transform.localScale = new Vector3(50/g.gl.PlaneInfo[plane_array[item_idx]].length,50/g.gl.PlaneInfo[plane_array[item_idx]].length,50/g.gl.PlaneInfo[plane_array[item_idx]].length);
					temp_plane.transform.localRotation = Quaternion.identity;

					item_frame.transform.FindChild("Plane").SendMessage("setModelling",temp_plane.transform,SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					item_frame.SetActive(false);
				}
			}
		}

		SendMessage("SetFont");
		UpdateView();
		UpdateBuyButton();
	}

	/// <summary>
	/// Places page idx one page width further right and names it after the page it shows. idx 0
	/// gets the last page, idx total_page_num + 1 gets page 0, and any other idx gets idx - 1.
	/// </summary>
	void AddUnitList(int idx)
	{
		GameObject go;

		go = Instantiate(prefab_scroll_list) as GameObject;
		go.transform.SetParent(scrolling_layer.transform);
		go.transform.localPosition = new Vector3(rt_page.localPosition.x + (rt_page.sizeDelta.x * idx), rt_page.localPosition.y, 0);
		go.transform.localScale = Vector3.one;
		if(idx == 0)
		{
			go.name = page_name + (total_page_num-1);
		}
		else if(idx == total_page_num+1)
		{
			go.name = page_name + 0;
		}
		else
		{
			go.name = page_name + (idx-1);
		}
		unit_list.Insert(idx,go);
	}

	/// <summary>
	/// Moves the layer in five equal steps 0.01 seconds apart, so a 400 unit gap is covered in 80
	/// unit steps. y is set to 0 on each step.
	/// </summary>
	IEnumerator ScrollLayerFocus(int index)
	{
		float gap = -(rt_page.sizeDelta.x * index) - scrolling_layer.localPosition.x;
		for(int i=0;i<5;i++)
		{
			scrolling_layer.localPosition = new Vector3(scrolling_layer.localPosition.x+(gap/5),0,0) ;
			yield return new WaitForSeconds(0.01f);
		}
		// Clearing co_focus marks that no slide is running, which the arrow and drag handlers
		// check before stopping one.
		begin_drag_position = scrolling_layer.GetComponent<RectTransform>().localPosition;
		co_focus = null;
	}
	
	public void OnTouchLeft()
	{
		g.gl.PlaySound_button();

		if(co_focus != null)
		{
			StopCoroutine("ScrollLayerFocus");
			co_focus = null;
		}
		if (selected_page <= 1)
		{
			selected_page = total_page_num;
			// Jumping total_page_num widths left swaps page 1 for its identical duplicate at the
			// far end, so the slide to the last real page starts from the same picture.
			scrolling_layer.localPosition = new Vector2(scrolling_layer.localPosition.x - (selected_page * rt_page.sizeDelta.x),scrolling_layer.localPosition.y);
			SetPageIndex(selected_page);
		}
		else
		{
			selected_page--;
			SetPageIndex(selected_page);
		}
	}
	
	public void OnTouchRight()
	{
		g.gl.PlaySound_button();

		if(co_focus != null)
		{
			StopCoroutine("ScrollLayerFocus");
			co_focus = null;
		}
		if (selected_page >= total_page_num)
		{
			selected_page = 1;
			// Mirror of the left wrap. Shifting right by total_page_num widths swaps the last page
			// for its duplicate at index 0 before sliding on to page 1.
			scrolling_layer.localPosition = new Vector2(scrolling_layer.localPosition.x + (total_page_num * rt_page.sizeDelta.x),scrolling_layer.localPosition.y);
			SetPageIndex(selected_page);
		}
		else
		{
			selected_page++;
			SetPageIndex(selected_page);
		}
	}

	/// <summary>
	/// Records the first touch's horizontal move only when it exceeds 50 units either way; smaller
	/// moves count as no swipe.
	/// </summary>
	public void scrollViewDidScroll()
	{
		if(Input.touchCount > 0)
		{
			if(Input.GetTouch(0).deltaPosition.x < -50 || Input.GetTouch(0).deltaPosition.x > 50)
			{
				delta_x = Input.GetTouch(0).deltaPosition.x;
				Debug.Log("Delta_x = "+delta_x);
			}
			else
			{
				delta_x = 0;
			}
		}
		else
		{
			delta_x = 0;
		}
	}

	/// <summary>
	/// A fast swipe moves exactly one page; otherwise the layer snaps to the nearest page.
	/// </summary>
	public void OnEndDrag()
	{
		if(co_focus != null)
		{
			StopCoroutine("ScrollLayerFocus");
			co_focus = null;
		}

		if(delta_x < -50)
		{
			selected_page ++;
		}
		else if(delta_x > 50)
		{
			selected_page --;
		}
		else
		{
			// Rounds the layer offset to the nearest page. With an 800 wide page at x = -1300,
			// 1300 / 800 gives 1 and (1300 / 400) % 2 = 1.25 gives 1, so page 2. At x = -1000 the
			// second term is 0.5, which casts to 0, so page 1.
			selected_page = (int)(-scrolling_layer.localPosition.x / rt_page.sizeDelta.x) + (int)((-scrolling_layer.localPosition.x / (rt_page.sizeDelta.x / 2)) %2);
		}
		// Going past either end lands on a duplicate page. The layer is shifted by total_page_num
		// widths onto the matching real page before focusing.
		if((selected_page) > total_page_num)
		{
			selected_page = 1;
			scrolling_layer.localPosition = new Vector2(scrolling_layer.localPosition.x + (total_page_num * rt_page.sizeDelta.x),scrolling_layer.localPosition.y);
		}
		else if((selected_page) < 1)
		{
			selected_page = total_page_num;
			scrolling_layer.localPosition = new Vector2(scrolling_layer.localPosition.x - (selected_page * rt_page.sizeDelta.x),scrolling_layer.localPosition.y);
		}
		SetPageIndex(selected_page);
	}

	void UpdateView()
	{
		if (total_page_num == 0)
			return;
		for (int i=1;i<=total_page_num;i++)
		{
			if (int.Parse(button_point[i].name.Replace(page_button_name,string.Empty)) == selected_page)
			{
				button_point[i].transform.FindChild("ImageFill").gameObject.SetActive(true);
			}
			else
			{
				button_point[i].transform.FindChild("ImageFill").gameObject.SetActive(false);
			}
		}
	}

	public void OnTouchBack()
	{
		g.gl.PlaySound_next_button();

		Destroy(this.gameObject);
		Instantiate(Resources.Load<GameObject>("SubView/Center/CenterVC"));
	}

	public void updatePlanePrice(string price)
	{
		closeLocalConnectingVC();

		SetPlanePrice(price);
		buttion_buy_enabled = true;
		UpdateBuyButton();
	}

	/// <summary>
	/// Expects one leading field followed by eight prices, separated by a backquote and a space;
	/// any other count leaves the prices unchanged. The prices go to the model indices below, in
	/// order.
	/// </summary>
	public void SetPlanePrice(string price)
	{
		string[] price_list = System.Text.RegularExpressions.Regex.Split(price,@"` ");

		// plane index
		int[] arr_index = {
			// 747 - 8 하드하게 name list index대로 넣어줌
			6,
			7,
			8,
			9,
			3,
			4,
			5,
			10
		};

		if(price_list.Length != arr_index.Length + 1)
			return;

		for(int i=0;i<arr_index.Length;i++)
		{
			plane_price[arr_index[i]] = price_list[i+1];
		}
	}

	/// <summary>
	/// Redraws every buy button on every page object, duplicates included, with its model's price
	/// and the shared enable state.
	/// </summary>
	void UpdateBuyButton()
	{
		int i,j;
		Transform tf;
		Button button_buy;

		for(i=0;i<unit_list.Count;i++)
		{
			int pageNumber = int.Parse(unit_list[i].name.Replace(page_name,string.Empty));
			if(pageNumber < 0)
				continue;
			for (j=0;j<page_item_num;j++)
			{
				int item_idx = pageNumber * page_item_num + j;
				// item buy
				tf = unit_list[i].transform.FindChild(item_name+j);
				if(tf != null)
				{
					button_buy = tf.FindChild("ButtonBuy").GetComponent<Button>();
					button_buy.transform.FindChild("Text").GetComponent<Text>().text = plane_price[plane_array[item_idx]];
					button_buy.transform.FindChild("Image").GetComponent<Image>().sprite = sprite_buy[0];
						if (buttion_buy_enabled)
						{
							SetGui.SetButtonEnable(button_buy.GetComponent<Button>());
						}
						else
						{
							SetGui.SetButtonDisable(button_buy.GetComponent<Button>());
						}
				}
			}
		}
	}

	void EnableBuyButton(bool enable)
	{
		buttion_buy_enabled = enable;
		UpdateBuyButton ();
	}

	/// <summary>
	/// Always removes the overlay. Only in the full version are the buy buttons re-enabled and a
	/// message shown.
	/// </summary>
	public void localTimerFired()
	{
		closeLocalConnectingVC ();

		if (g.gl.FullVersion)
		{
			EnableBuyButton(true);
			string msg = "Sorry. No response from Google in-app server. Please try it later.";
			showMessageBox(1, msg, 0);
		}
	}

	public void localFailedTransaction ()
	{
		closeLocalConnectingVC ();

		if (g.gl.FullVersion)
		{
			EnableBuyButton(true);
			showMessageBox(1, lang_mgr.getString("purchase_cancel"),0);
		}
	}

	//---------------------  Verify Receipt ios/android -------------------------------
	public void saveTryToBuy(string _receipt)
	{
		receipt = _receipt;
		verify_cnt = 0;
		verifyReceipt ();
	}

	public void saveTryToBuyPlaneAndroid(string data)
	{
		// Needs exactly three parts: signature, signed data and payload. Anything else is ignored,
		// and no verification starts.
		string[] signed_datas = System.Text.RegularExpressions.Regex.Split (data,@"` ");

		if (signed_datas.Length != 3)
			return;
	
		signature = signed_datas[0];
		signed_data = signed_datas[1];
		payload = signed_datas[2];

		verify_cnt = 0;
		verifyReceipt ();
	}

	void verifyReceipt()
	{
		www_timeout = 15f;
		request_idx = REQUEST.VERIFY_RECEIPT;
		
		// The three stored parts and the user id are joined with the same backquote-and-space
		// separator used on input.
		string data_string = string.Format("{0}` {1}` {2}` {3}",signature,signed_data,payload,g.gl.UserID);
		RequestToServer("in_app/verify_receipt_android.php", data_string, true);
	}

	//---------------------  Verify Receipt ios/android -------------------------------

	protected override void ChangeViewByMessageClose()
	{
		// message_index is 0 only after a successful purchase. Closing that message therefore
		// rebuilds the list, and the now-unlocked plane drops out.
		if (message_index == 0)
		{
			InitScrollList();
		}
	}

	protected override void closeMessageYes ()
	{
		g.gl.PlaySound_inapp_purchase_end();
		base.closeMessageYes();
	}

	/// <summary>
	/// A reply of "0" means the receipt passed. Any other reply is retried, for at most four
	/// requests in all, before the purchase is reported invalid.
	/// </summary>
	protected override void ResponseFromServer(string content)
	{
		if (request_idx == REQUEST.VERIFY_RECEIPT)
		{
			// success or another errors
			if (content.Equals ("0"))
			{
				// selected_item still holds the model from the tap that started this purchase.
				g.gl.PlaneModelUnlock[selected_item] = true;
				message_index = 0;
				showMessageBox(1,lang_mgr.getString("notice_purchase"),1);
				closeLocalConnectingVC ();
				TextFileMgr.SaveInAppPurchase();

				EnableBuyButton (true);
			}
			else
			{
				if (verify_cnt < 3)
				{
					verify_cnt++;
					verifyReceipt ();
				}
				else
				{
					message_index = 1;
					showMessageBox(1, lang_mgr.getString("invalid_receipt"),0);
					closeLocalConnectingVC ();

					EnableBuyButton(true);
				}
			}
		}
	}

	/// <summary>
	/// Maps plane model indices to in-app items. Unmapped models, such as 0 to 2, return -1 and
	/// cannot be bought.
	/// </summary>
	int GetInAppItemIndex(int plane_model)
	{
		int item = -1;
		switch (plane_model)
		{
		case 6:
			item = (int)InAppItemList.ITEM_747_8;
			break;
		case 7:
			item = (int)InAppItemList.ITEM_747_400;
			break;
		case 8:
			item = (int)InAppItemList.ITEM_747_8F;
			break;
		case 9:
			item = (int)InAppItemList.ITEM_A380_800;
			break;
		case 3:
			item = (int)InAppItemList.ITEM_B767_200;
			break;
		case 4:
			item = (int)InAppItemList.ITEM_B767_300;
			break;
		case 5:
			item = (int)InAppItemList.ITEM_B767_400;
			break;
		case 10:
			item = (int)InAppItemList.ITEM_KC10;
			break;
		}
		return item;
	}

	/// <summary>
	/// Creates the overlay only if none is held, so repeated calls don't stack copies.
	/// closeLocalConnectingVC clears the reference so the overlay can be shown again.
	/// </summary>
	void loadLocalConnectingVC()
	{
		if(local_connecting_vc == null)
		{
			local_connecting_vc = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/Misc/ConnectingVC"));
		}
	}

	void closeLocalConnectingVC()
	{
		if (local_connecting_vc != null)
		{
			Destroy(local_connecting_vc);
			local_connecting_vc = null;
		}
	}
}
