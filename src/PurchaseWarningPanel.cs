/*
 * Offers Facebook login from the purchase warning and then closes the panel; NoButton exposes the
 * serialized button to other code.
 */
using UnityEngine;

public class PurchaseWarningPanel : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Button noButton;

    public  UnityEngine.UI.Button NoButton
    {
        get { return noButton; }
    }

	public void OnFacebookLoginButtonClick()
	{
		SA_Singleton<SPFacebook>.instance.Login(false);
		UIManagerScript.Instance.IsEnablePurchaseWarningPanel = false;
	}
}
