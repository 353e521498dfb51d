/*
 * Each star button forwards its star value to a RatingDialog, found among its parents when none is
 * assigned.
 */
using UnityEngine;

public class RatingStarButton : MonoBehaviour {

	public int star;
	public RatingDialog controller;

	void Awake()
    {
		if(controller == null)
            controller = GetComponentInParent<RatingDialog>();
	}

	public void OnPressEvent()
    {
		controller.DoRate(star);
	}
}
