/*
 * Bridges the native iOS store code and the store screen. Public methods called from C# forward to
 * the extern native functions. The callback methods relay native results with SendMessage to the
 * other components on the same object. GetInstance attaches this component to the object named
 * StoreVC, so relayed messages reach that screen's handlers, such as localInAppInitSuccess,
 * updatePrice and AddRestoreTransaction. Every relay uses DontRequireReceiver, so a missing
 * handler is skipped without error.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace InAppPlugin.iOS
{
    public class iOSInApp : MonoBehaviour
    {
        #region private variables
        private static iOSInApp _instance = null;
        #endregion

        // Interface to native implementation

        [DllImport("__Internal")]
        private static extern void iOSInAppInit(int _paid_version);

        [DllImport("__Internal")]
        private static extern void iOSBuyItem(int product_idx);

        [DllImport("__Internal")]
        private static extern void iOSRestoreCompletedTransactions();

        /// <summary>
        /// Creates the instance on the first call by attaching it to the StoreVC object. If that
        /// object does not exist, it logs, returns null and tries again on a later call.
        /// </summary>
        public static iOSInApp GetInstance()
        {
            if (_instance == null)
            {
                GameObject obj = GameObject.Find("StoreVC");
                if( obj != null )
                    _instance = obj.AddComponent<iOSInApp>();
                else
                    Debug.Log("obj null");
            }

            return _instance;
        }

        // public methods
        public void InAppInit()
        {
            // Passes 0 for _paid_version.
            iOSInAppInit(0);
        }

        public void FailedInAppInit()
        {
            SendMessage("localInAppInitFailed", SendMessageOptions.DontRequireReceiver);
        }

        public void BuyItem(int product_idx)
        {
            Debug.Log("IOS BUYITEM" + product_idx);
            iOSBuyItem(product_idx);
        }

        public void RestoreCompletedTransactions()
        {
            Debug.Log("RestoreCompletedTransactions");
            iOSRestoreCompletedTransactions();
        }

        public void ResultRestoreItem(string jsonReceipt)
        {
            Debug.Log("ResultRestoreItem");
        }

        public void TimerFired()
        {
            SendMessage("localTimerFired", SendMessageOptions.DontRequireReceiver);
        }


        public void ProductsRequest(string price)
        {
            // A price arriving means the products loaded, so init success is sent first and the
            // raw price string follows for updatePrice to parse.
            SendMessage("localInAppInitSuccess", SendMessageOptions.DontRequireReceiver);

            SendMessage("updatePrice", price, SendMessageOptions.DontRequireReceiver);
        }

        public void PurchasedTransaction(string jsonReceipt)
        {
            Debug.Log("PurchasedTransaction");

            SendMessage("saveTryToBuy", jsonReceipt, SendMessageOptions.DontRequireReceiver);
        }

        public void RestoreTransaction(string jsonReceipt)
        {
            Debug.Log("RestoreTransaction");

            SendMessage("AddRestoreTransaction", jsonReceipt, SendMessageOptions.DontRequireReceiver);
        }

        public void RestoreTransactionFailed(string error)
        {
            Debug.Log("RestoreTransactionFailed: " + error);

            SendMessage("localRestoreTransactionFailed", error, SendMessageOptions.DontRequireReceiver);
        }

        public void FailedTransaction(string error)
        {
            Debug.Log("FailedTransaction");
            SendMessage("localFailedTransaction", SendMessageOptions.DontRequireReceiver);
        }


        public void CountTransactions(string count)
        {
            Debug.Log("CountTransactions: " + count);
            // The count stays a string here. SetTransactionsCount parses it, and it must arrive
            // before the receipts relayed by RestoreTransaction.
            SendMessage("SetTransactionsCount", count, SendMessageOptions.DontRequireReceiver);
        }


    }
}
