/*
 * Holds the failure and goal result canvases. Start activates both and hides them at once, and
 * ShowResult fades one of them in over half a second.
 */
using UnityEngine;

public class UI : MonoBehaviour
{
	public static UI instance;

	public CanvasFader failedCanvas;
	public CanvasFader goalCanvas;


	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	// Start is called before the first frame update
	void Start()
	{
		failedCanvas.gameObject.SetActive(true);
		goalCanvas.gameObject.SetActive(true);

		failedCanvas.Hide();
		goalCanvas.Hide();
	}

	private void OnDestroy()
	{
		instance = null;
	}

	public void ShowResult(bool goal = false)
	{
		if (goal == false)
		{
			failedCanvas.Show(0.5f);
		}
		else
		{
			goalCanvas.Show(0.5f);
		}
	}
}
