/*
 * Shows or hides the tutorial by setting the animator's isShown bool; without an assigned
 * animator, both calls do nothing.
 */
using UnityEngine;

public class UITuto : MonoBehaviour
{

	[SerializeField]
	private Animator animator;

	// Use this for initialization
	void Start ()
	{
	}
	
	public void Show()
	{
		if (!animator)
		{
			return;
		}
		animator.SetBool("isShown", true);
	}

	public void Hide()
	{
		if (!animator)
		{
			return;
		}
		animator.SetBool("isShown", false);
	}
}
