/*
 * Signs the local user into Unity's active social platform and keeps the user id once
 * authentication succeeds.
 */
using UnityEngine;

public class SocialNetworkManager : CSharpSingleton<SocialNetworkManager>
{
	private string userID;

	public void Authentificate()
	{
		Social.Active.localUser.Authenticate(OnAuthenticate);
	}

	private void OnAuthenticate(bool isSuccess)
	{
		if(isSuccess)
			userID = Social.Active.localUser.id;
	}
}
