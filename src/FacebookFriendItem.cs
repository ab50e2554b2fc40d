/*
 * Drives one friend row in a list. It shows a name and a picture fetched through FacebookManager,
 * and sets the button's label and enabled state from a status code. On click it plays a sound and
 * passes the row's uID to a callback.
 */
using UnityEngine;

public class FacebookFriendItem : MonoBehaviour {
	private static FacebookFriendItem _instance;

	public UILabel userName;
	public UITexture picture;

	public UIButton button;
	public UILabel buttonLbl;

	public string fbID;
	public string uID;

	/// <summary>
	/// Static, so one callback is shared by every row, and setCallback on any row replaces it for
	/// all of them.
	/// </summary>
	private static System.Action<string> buttonCallback;

	void Start() {
		EventDelegate.Add(button.onClick, OnButtonClick);
	}

	public string UserName {
		set {
			userName.text = value;
		}
	}

	public void setCallback (System.Action<string> callback)
	{
		buttonCallback = callback;
	}

	public void SetPicture(string id) {
		FacebookManager.Instance.GetUserPicture(id, PictureCallback);
	}

	// private

	private void PictureCallback(Texture texture) {
		// A null texture leaves the previous picture in place.
		if(texture != null)
		{
			picture.mainTexture = texture;
		}
	}

	private void OnButtonClick() {
		Audio.Instance().PlayEffect(Effect.CLICK);
		if(buttonCallback != null)
		{
			buttonCallback(uID);
		}

	}

	public void setButton(int isOnline)
	{
		// Codes outside 0 to 3 leave the button enabled and the label unchanged.
		button.isEnabled = true;

		//0:offline 1:online 2:in battle 3:challenged

		switch (isOnline) {
		case 0:
			button.isEnabled = false;
			buttonLbl.text = Telsalia.Gram.Tower.Framework.ManagerBase<LocalizationMan>.Instance().GetValue("fb_item_offline");
			break;
		
		case 1:
			button.isEnabled = true;
			buttonLbl.text = Telsalia.Gram.Tower.Framework.ManagerBase<LocalizationMan>.Instance().GetValue("fb_item_challenge");
			break;
		
		case 2:
			button.isEnabled = false;
			buttonLbl.text = Telsalia.Gram.Tower.Framework.ManagerBase<LocalizationMan>.Instance().GetValue("fb_item_inBattle");
			break;

		case 3:
			button.isEnabled = false;
			buttonLbl.text = Telsalia.Gram.Tower.Framework.ManagerBase<LocalizationMan>.Instance().GetValue("fb_item_Challenged");
			break;
		}
	}
}
