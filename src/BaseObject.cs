/*
 * Base for views that show one message box at a time and react to its buttons. showMessageBox
 * loads an alarm box for groups 1 and 2, or a confirm box for MessageBox.MessageBoxBtnType.yesno.
 * For the confirm box it wires the yes and no buttons to the overridable closeMessageYes and
 * closeMessageNo. Subclasses set message_index before showing a box and branch on it in their
 * override.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseObject : MonoBehaviour {
	protected int message_index = 0;
	private MessageMgr message_mgr;

	protected void showMessageBox(int messageGroup, string content, int changeView=0) {
		// message_mgr stays set while a box is open, so further calls do nothing until
		// closeMessageBox clears it.
		if (this.message_mgr == null) {
			if (messageGroup == 1 || messageGroup == 2) {
				GameObject obj = Instantiate<GameObject>(Resources.Load<GameObject>("SubView/MessageBox/AlarmBoxVC"));
				message_mgr = obj.GetComponent<MessageMgr>();
			} else if (messageGroup == MessageBox.MessageBoxBtnType.yesno) {
				GameObject obj = Instantiate<GameObject>(Resources.Load<GameObject>("SubView/MessageBox/ConfirmBoxVC"));
				message_mgr = obj.GetComponent<MessageMgr>();
				
				message_mgr.setFunction(this.closeMessageYes);
				message_mgr.setCancelFunction(this.closeMessageNo);
			}
			
			if (changeView == 1)
				message_mgr.setCloseFunction(this.ChangeViewByMessageClose);
			
			message_mgr.updateView(content);
		}
	}

	protected void showMessageBox(int messageGroup, int messageIndex ) { 
		string content;

		// Message 8 gets g.gl.MessageAdd appended on a new line, and message 15 shows MessageAdd
		// alone.
		if (messageIndex == 8) {
			content = string.Format ("{0}\n{1}", g.gl.MessageContent [messageIndex], g.gl.MessageAdd);
		} else if (messageIndex == 15) {
			content = g.gl.MessageAdd;
		} else {
			content = g.gl.MessageContent [messageIndex];
		}

		showMessageBox (messageGroup, content);
	}

	virtual protected void closeMessageYes() {
		this.closeMessageBox ();
	}

	virtual protected void closeMessageNo () { 
		g.gl.PlaySound_button ();
		this.closeMessageBox ();
	}

	virtual protected void ChangeViewByMessageClose() {
		this.closeMessageBox ();
	}

	private void closeMessageBox() {
		if (this.message_mgr != null) {
			this.message_mgr.closeMessage ();
			this.message_mgr = null;
		}
	}

	protected void CloseMessageBoxInstant() {
		this.closeMessageBox ();
	}
}

public static class MessageBox {
	public static class MessageBoxBtnType {
		/// <summary>
		/// The showMessageBox group that opens the yes/no confirm box.
		/// </summary>
		public const int yesno = 3;
	}
}
