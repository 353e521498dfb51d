/*
 * Opens the device mail client with a feedback message that carries the star rating, device model,
 * OS and player id, then hides the dialog.
 */
using UnityEngine;

public class RatingConfirmDialog : MonoBehaviour {

	public int stars;

	public void EmailUs()
	{
		string email = GameConfig.contactEmail;
		// Example: 2 stars gives "FEEDBACK (2 stars)" before escaping; subject and body are
		// escaped because they travel in the URI query.
		string subject = StringExt.WWWEscapeURL(string.Format("FEEDBACK ({0} stars)", stars));
		string body = StringExt.WWWEscapeURL("Please enter your message here" + "\n\n\n\n" + "________" + "\n\n" + "Please Do Not Modify This" + "\n\n" + "Model: " + SystemInfo.deviceModel + "\n\n" + "OS: " + SystemInfo.operatingSystem + "\n\n" + "PlayerID: " + PlayerService.Instance.Player.player.player_id + "\n\n" + "________" + "\n");
		
		Application.OpenURL("mailto:"+email+"?subject="+subject+"&body="+body);

        gameObject.SetActive(false);
	}

	public void NotNow()
	{
        gameObject.SetActive(false);
	}
}
