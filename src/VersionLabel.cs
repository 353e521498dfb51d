/*
 * Shows Application.version in the sibling Text component when Awake runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionLabel : MonoBehaviour
{
	private void Awake ()
	{
		GetComponent<Text>().text = Application.version;
	}
}
