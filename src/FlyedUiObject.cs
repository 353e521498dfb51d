/*
 * Moves a UI icon toward a target each frame at 1000 units per second of unscaled time, so it
 * keeps moving while timeScale is zero. Fly resets the icon's scale and opacity and starts the
 * motion. On arrival the icon fades out, raises OnEndPositionReached and destroys itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FlyedUiObject : MonoBehaviour
{
    [SerializeField]
    private Image iconImage;

    float speed = 1000;

    private bool isFlying = false;
    private Vector3 currentPosition;
    private Vector3 endPosition = Vector3.zero;
    private Transform cachedTransform;

    public Action OnEndPositionReached;
    public void Fly(Vector3 endPosition)
    {
        iconImage.CrossFadeAlpha(1, 0, true);
        cachedTransform = transform;
        cachedTransform.localScale = Vector3.one;
        currentPosition = cachedTransform.position;
        this.endPosition = endPosition;
        isFlying = true;
    }

    private void Update()
    {
        if (isFlying)
        {
            currentPosition = cachedTransform.position;

            float distance = Vector3.Distance(currentPosition, endPosition);

            cachedTransform.position = Vector3.MoveTowards(currentPosition, endPosition, speed * Time.unscaledDeltaTime);

            // The distance is measured before this frame's step. So an icon that lands within 0.26
            // units is detected on the following frame.
            if (distance < 0.26f && distance < 0.6f)
            {
                isFlying = false;
                iconImage.CrossFadeAlpha(0, 0.1f, true);
                if(OnEndPositionReached!=null)
                    OnEndPositionReached();
                DestroyObject(gameObject, 0.2f);
            }
            else if (distance > 0.35f)
            {
                iconImage.CrossFadeAlpha(0.4f, 0.2f, true);
            }
        }
    }
}
