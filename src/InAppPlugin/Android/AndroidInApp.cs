/*
 * Bridges in-app purchase requests from Unity to native Android methods and relays the native
 * answers back. Requests go out through AndroidManager.curActivity calls; the native side answers
 * by calling the unity* methods, which forward to other components on this GameObject via
 * SendMessage, ignoring missing receivers. Start requests product info and arms a 40-second
 * timeout that either info callback cancels.
 */
namespace InAppPlugin.Android
{
	using UnityEngine;
	using System.Collections;
	
	
	public class AndroidInApp : MonoBehaviour 
	{
		void Start()
		{
			// Started by name so the info callbacks can stop it with StopCoroutine(string), which
			// only stops coroutines started by name.
			StartCoroutine("RequestTimer");
			
			// With no g.gl, an empty user ID is sent.
			string userID = string.Empty;
			if(g.gl != null)
			{
				userID = g.gl.UserID;
			}

			AndroidManager.curActivity.Call("javaInAppInfo", userID);
		}	
		
		
		public void BuyItem(int product_idx){
			Debug.Log("ANDROID BUYITEM"+product_idx);

			AndroidManager.curActivity.Call("javaInAppPurchase", product_idx);
		}
		
		
		public void RestoreCompletedTransactions()
		{
			Debug.Log("RestorePurchases");

			AndroidManager.curActivity.Call("javaRestorePurchases");
		}
		
		
		public void ConsumePurchases()
		{	// For test only - consume all purchases to test again inapp purchase.
			Debug.Log("ConsumePurchases");

			AndroidManager.curActivity.Call("javaConsumePurchases");
		}

		// Check for request timeout
		IEnumerator RequestTimer()
		{
			yield return new WaitForSeconds(40f);
			// Reached only if neither info callback stopped the timer first.
			SendMessage("localTimerFired", SendMessageOptions.DontRequireReceiver);
		}
		
		
		#region Callbacks from Native
		public void unityInAppInfo(string price)
		{
			StopCoroutine("RequestTimer");
			SendMessage("localInAppInitSuccess", SendMessageOptions.DontRequireReceiver);
			SendMessage("updatePrice", price, SendMessageOptions.DontRequireReceiver);
		}
		
		public void unityInAppInfoFail()
		{
			StopCoroutine("RequestTimer");
			SendMessage("localInAppInitFailed", SendMessageOptions.DontRequireReceiver);
		}
		
		public void unityInAppPurchase(string data)
		{
			SendMessage("saveTryToBuyAndroid", data, SendMessageOptions.DontRequireReceiver);
		}
		
		public void unityInAppPurchaseFail()
		{
			SendMessage("localFailedTransaction", SendMessageOptions.DontRequireReceiver);
		}
		
		public void unityRestorePurchases(string data)
		{
			SendMessage("RestorePurchases_Android", data, SendMessageOptions.DontRequireReceiver);
		}
		
		public void unityRestorePurchasesFail()
		{
			SendMessage("localRestoreTransactionFailed", string.Empty, SendMessageOptions.DontRequireReceiver);
		}	
		#endregion
	}	
}
