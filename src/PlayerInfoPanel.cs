/*
 * Shows the player's level, money and gems in three labels, where money and gems also include
 * amounts picked up but not yet banked. Each show method rewrites and optionally animates its
 * label only when the value has changed, and Start fills all three without animation. doShowExp
 * toggles an experience dialog. If the dialog is open, it cancels the pending auto-hide and hides
 * it almost at once. Otherwise showExpDialog fills in the value and progress bar, slides the
 * dialog in, and schedules a hide after three seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class PlayerInfoPanel : MonoBehaviour
{
	public GameObject lblLevel;
	public GameObject lblMoney;
	public GameObject lblGem;
	public MyDialog   expDialog;

	private IEnumerator autoHideDlgCoroutine;
	/// <summary>
	/// These hold the last values written to the labels, so repeated show calls change nothing
	/// until the data actually differs.
	/// </summary>
	private int        level = -7777;
	private int        money = -7777;
	private int        gem   = -7777;


	void Start ()
	{
		// Fills the labels on startup without animation.
		show(false);
	}

	public void show(bool bAnimate = true)
	{
		showPlayerLevel(bAnimate);
		showPlayerMoney(bAnimate);
		showPlayerGem(bAnimate);
	}

	public void showPlayerLevel(bool bAnimate = true)
	{
		int check = GameData.instance.playerData.level;

		if (check != level)
		{
			level = check;
			Utils.changeText(lblLevel, level.ToString());
			if (bAnimate) {
				Utils.animateText(lblLevel);
			}
		}
	}

	public void showPlayerMoney(bool bAnimate = true)
	{
		int check = GameData.instance.playerData.money + GameData.instance.getPickedMoney();

		if (check != money)
		{
			money = check;
			Utils.changeText(lblMoney, money.ToString());
			if (bAnimate) {
				Utils.animateText(lblMoney);
			}
		}
	}

	public void showPlayerGem(bool bAnimate = true)
	{
		int check = GameData.instance.getGem() + GameData.instance.getPickedGems();

		if (check != gem)
		{
			gem = check;
			Utils.changeText(lblGem, gem.ToString());
			if (bAnimate) {
				Utils.animateText(lblGem);
			}
		}
	}

	public void doShowExp()
	{
		if (expDialog.isVisible())
		{
			if (autoHideDlgCoroutine != null) {
				StopCoroutine(autoHideDlgCoroutine);
			}
			// The dialog is already open, so the pending three-second auto-hide is cancelled and
			// the dialog hides almost immediately.
			StartCoroutine(hideExpDialog(0.02f));
		}
		else
		{
			StartCoroutine(showExpDialog());
		}
	}

	public IEnumerator showExpDialog()
	{
		GameObject expVal    = expDialog.transform.Find("EXP Value")    .gameObject;
		GameObject expBar    = expDialog.transform.Find("EXP Bar")      .gameObject;
		GameObject valBar    = expBar.transform.Find("Value Bar")       .gameObject;
		int        exp       = GameData.instance.playerData.exp;
		
		// show exp value
		Utils.changeText(expVal, exp.ToString());
		
		// calculate to adjust exp bar
		int	  currLvExp = Monster.calculateReqExp(GameData.instance.playerData.level);
		int   nextLvExp = Monster.calculateReqExp(GameData.instance.playerData.level + 1);
		// This is the progress within the current level. For example, if 100 exp is required at
		// this level, 200 at the next, and exp is 150, the result is 0.5, so the value bar gets
		// half the frame's width. The result is capped at 1.
		float percent   = (float)(exp - currLvExp) / (nextLvExp - currLvExp);
		if (percent > 1f) {
			percent = 1f;
		}
		
		Vector2 size = expBar.GetSize();
		size.x *= percent;
		valBar.SetSize(size);
		
		// show dialog animation
		expDialog.show(MyDialog.AnimationMode.Slide, true);
		yield return new WaitForSeconds(0.03f);
		
		// The enumerator is kept so that doShowExp can stop this hide if the player toggles first.
		autoHideDlgCoroutine = hideExpDialog(3f);
		StartCoroutine(autoHideDlgCoroutine);
	}

	public IEnumerator hideExpDialog(float delay = 0f)
	{
		yield return new WaitForSeconds(delay);

		expDialog.hide(MyDialog.AnimationMode.Unknow, true);
	}
}
