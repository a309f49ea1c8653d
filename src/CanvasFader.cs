/*
 * Fades a CanvasGroup in or out with DOTween. The group starts fully transparent and ignores
 * raycasts. Input blocking and interactivity switch as soon as a fade begins, not when it
 * finishes.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class CanvasFader : MonoBehaviour
{
	protected CanvasGroup canvasGroup;

	/// <summary>
	/// With the 0.1 threshold, a canvas that is fading out still counts as visible until its alpha
	/// drops below 0.1.
	/// </summary>
	public bool isVisible { get { return canvasGroup.alpha >= 0.1f; } }

	protected virtual void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0.0f;
		canvasGroup.blocksRaycasts = false;
	}

	public virtual void Show(float duration = 0.0f)
	{
		// Stops any running fade on this group, so a Show that follows a Hide is not undone by the
		// older tween.
		canvasGroup.DOKill();
		canvasGroup.DOFade(1f, duration);

		canvasGroup.blocksRaycasts = true;
		canvasGroup.interactable = true;
	}

	public virtual void Hide(float duration = 0.0f)
	{
		canvasGroup.DOKill();
		canvasGroup.DOFade(0f, duration);

		canvasGroup.blocksRaycasts = false;
		canvasGroup.interactable = false;
	}
}
