using UnityEngine;
using UnityEngine.UI;

public class VisibleForGhost : MonoBehaviour
{
//нужно добавить то что хотим убрать, например ScatterButton и ScatterInfoButton для того чтобы показать их только призраку
	public GameObject[] ghostObjects;
	
	private void Start ()
	{
		// Listed objects are shown only for a ghost and hidden otherwise. Null entries are
		// skipped, and the check runs once.
		foreach (GameObject ghostObject in ghostObjects)
		{
			if (ghostObject != null)
			{
				ghostObject.SetActive(InfinityGhost.IsGhost);
			}
		}
	}
}
