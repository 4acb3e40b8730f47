/*
 * Runs a hint window where the player toggles AppData.HideCompleted with a switcher, and two pairs
 * of mosaic tiles slide between anchor transforms to show the chosen state. Init must run first:
 * it syncs the switcher and, when the flag is off, swaps each tile pair's local positions so the
 * layout matches. Each toggle starts four MoveFromTo coroutines that share movesRunning, and
 * isMoving stays set until the last one ends. Closing reports the final flag to analytics.
 */
using UnityEngine;
using System.Collections;

public class HintWindow : BaseWindow {

	#region Public variables

	#endregion


	#region Private variables

	[SerializeField] private Switcher switcher;
	[SerializeField] private Transform mozaic_right_top_enable;
	[SerializeField] private Transform mozaic_left_bottom_enable;

	[SerializeField] private Transform mozaic_right_top;
	[SerializeField] private Transform mozaic_left_bottom;
	[SerializeField] private Transform mozaic_top_right_pos;
	[SerializeField] private Transform mozaic_top_top_pos;
	[SerializeField] private Transform mozaic_bottom_left_pos;
	[SerializeField] private Transform mozaic_bottom_bottom_pos;

	[SerializeField] private Transform mozaic_bottom_pos;
	[SerializeField] private Transform mozaic_top_pos;

	private bool isShow;
	private bool isMoving;
	/// <summary>
	/// Count of MoveFromTo coroutines still running; isMoving is derived from it.
	/// </summary>
	private int movesRunning;
	/// <summary>
	/// Distance per second along each path, because MoveFromTo scales its step by path length.
	/// </summary>
	private float speed = 1000;

	#endregion


	#region Getters & Setters

	protected override string WindowName {
		get { return "hintWindow"; }
	}

	#endregion


	#region Main methods

	public void Init () {
		AnalyticsManager.Instance.AlertHideColoredDisplayed();
		
		switcher.UpdateState(AppData.HideCompleted, true);

		if (!AppData.HideCompleted) {
			// Swaps each tile with its partner so the off state starts from the other layout.
			ChangeLocalPositions(mozaic_right_top_enable, mozaic_right_top);
			ChangeLocalPositions(mozaic_left_bottom_enable, mozaic_left_bottom);
		}
	}

	public void OnClickSwitcher () {
		// Ignores clicks until every tile move ends, so tiles never get two overlapping moves.
		if (isMoving) return;

		AppData.HideCompleted = !AppData.HideCompleted;
		switcher.UpdateState(AppData.HideCompleted, false);
		AudioManager.Instance.PlayClick();

		// The two branches are mirror images: each tile travels the same path in reverse.
		if (AppData.HideCompleted) {
			isShow = true;
			isMoving = true;
			StartCoroutine(MoveFromTo(mozaic_right_top_enable, mozaic_top_pos.position, mozaic_top_top_pos.position, speed));
			StartCoroutine(MoveFromTo(mozaic_right_top, mozaic_top_right_pos.position, mozaic_top_pos.position, speed));
			StartCoroutine(MoveFromTo(mozaic_left_bottom, mozaic_bottom_bottom_pos.position, mozaic_bottom_pos.position, speed));
			StartCoroutine(MoveFromTo(mozaic_left_bottom_enable, mozaic_bottom_pos.position, mozaic_bottom_left_pos.position, speed));
		} else if (!AppData.HideCompleted) {
			isShow = false;
			isMoving = true;
			StartCoroutine(MoveFromTo(mozaic_right_top_enable, mozaic_top_top_pos.position, mozaic_top_pos.position, speed));
			StartCoroutine(MoveFromTo(mozaic_right_top, mozaic_top_pos.position, mozaic_top_right_pos.position, speed));
			StartCoroutine(MoveFromTo(mozaic_left_bottom, mozaic_bottom_pos.position, mozaic_bottom_bottom_pos.position, speed));
			StartCoroutine(MoveFromTo(mozaic_left_bottom_enable, mozaic_bottom_left_pos.position, mozaic_bottom_pos.position, speed));
		}
	}

	public void ClickButtonMore () {
		AudioManager.Instance.PlayClick();
		var mainMenu = WindowManager.Instance.GetMainMenu();
		// A missing main menu only skips the question action; the window still closes.
		if (mainMenu != null) {
			mainMenu.QuestionButtonClick();
		}
		WindowManager.Instance.CloseMe(this);
	}

	public override void CloseButtonClick () {
		AudioManager.Instance.PlayClick();
		AnalyticsManager.Instance.AlertHideColoredAction(AppData.HideCompleted);
		WindowManager.Instance.CloseMe(this);
	}

	private void ChangeLocalPositions (Transform oldPosition, Transform newPosition) {
		Vector3 tempVector = oldPosition.localPosition;
		oldPosition.localPosition = newPosition.localPosition;
		newPosition.localPosition = tempVector;
	}

	private IEnumerator MoveFromTo (Transform objectToMove, Vector3 a, Vector3 b, float speed) {
	    //	Speed correction = speed/distance
	    movesRunning++;
	    objectToMove.transform.localPosition = a;
	    // Divides by path length so every tile keeps the same speed: 1000 over 500 units with a
	    // fixedDeltaTime of 0.02 gives a step of 0.04, about 25 fixed updates (0.5 s).
	    float step = (speed / (a - b).magnitude) * Time.fixedDeltaTime;
	    float t = 0;
	    while (t <= 1.0f) {
	        t += step; // Goes from 0 to 1, incrementing by step each time
	        objectToMove.position = Vector3.Lerp(a, b, t); // Move objectToMove closer to b
	        yield return new WaitForFixedUpdate(); // Leave the routine and return here at the next fixed update
	    }
	    // Places the tile exactly on b after the loop exits.
	    objectToMove.position = b;
	    // Only the last coroutine to finish brings the count to zero and clears isMoving.
	    isMoving = --movesRunning > 0;
	}

	#endregion
}
