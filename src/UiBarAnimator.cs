/*
 * Moves a UI Image's fill toward a target clamped to 0..1. SetValue either sets the fill at once
 * and stops any running loop, or starts one coroutine that steps the fill each frame. isUpdating
 * keeps that loop single, and later calls just change the target it reads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UiBarAnimator : MonoBehaviour
{
	public Image barImage;
	public float value;
	public float speed = 1f;
	private bool isUpdating;
	private Coroutine updateCoroutine;

	private void Start()
	{
		if (barImage == null)
		{
			barImage = GetComponent<Image>();
		}
		barImage.fillAmount = value;
	}

	// Disabling the object ends the loop without it clearing its flag, so the next SetValue must
	// be free to start a new one.
	private void OnDisable()
	{
		isUpdating = false;
		updateCoroutine = null;
	}

	public void SetValue(float newValue, bool animate = true)
	{
		newValue = Mathf.Clamp01(newValue);
		value = newValue;
		if (!animate)
		{
			barImage.fillAmount = newValue;
			if (isUpdating)
			{
				if (updateCoroutine != null)
				{
					StopCoroutine(updateCoroutine);
					updateCoroutine = null;
				}
				isUpdating = false;
			}
		}
		else if (!isUpdating)
		{
			// A running loop picks up the new value field itself, so none is started.
			updateCoroutine = StartCoroutine(UpdateValue());
		}
	}

	private IEnumerator UpdateValue()
	{
		isUpdating = true;
		while (true)
		{
			yield return null;
			// With speed 1 and deltaTime 0.02, the fill moves 0.02 per frame. MoveTowards lands
			// exactly on the target, so the equality check below ends the loop.
			barImage.fillAmount = Mathf.MoveTowards(barImage.fillAmount, value, speed * time_manager_script.deltaTime);
			if (barImage.fillAmount == value)
			{
				if (updateCoroutine != null)
				{
					StopCoroutine(updateCoroutine);
					updateCoroutine = null;
				}
				isUpdating = false;
				break;
			}
		}
	}
}
