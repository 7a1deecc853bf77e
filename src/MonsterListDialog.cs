using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Grid of monster blocks. Normal lists the customers, newest first, then the dead customers;
/// Handbook lists every creature type, with the types not yet met shown as a question mark.
/// The blocks are rebuilt on show only when bUpdateDisplay is set or the function changed.
/// </summary>
public class MonsterListDialog : MyDialog
{
	public enum Function
	{
		Normal,
		Handbook,
	}

	private const int NUMBER_PER_ROW = 4;
	private const float PADDING = 10f;

	public bool bUpdateDisplay = true;

	Function function = Function.Normal;
	Function shownFunction = Function.Normal;
	Monster kickingMonster;

	protected override void Awake()
	{
		base.Awake();
		// The template is only cloned, never shown itself.
		templateBlock.SetActive(false);
	}

	protected override void Update()
	{
		base.Update();
		// Customers may come, die or leave while the list is open.
		if (bUpdateDisplay && isVisible())
		{
			updateDisplay();
		}
	}

	public void setFunction(Function aFunction)
	{
		function = aFunction;
	}

	public override bool show(AnimationMode mode = AnimationMode.Slide, bool bPlaySoundEffect = true)
	{
		if (base.show(mode, bPlaySoundEffect))
		{
			string key = (function == Function.Handbook) ? "S_MONSTER_HANDBOOK_DLG_TITLE" : "S_CUSTOMER_LIST_DLG_TITLE";
			Utils.changeText(lblTitle, Utils.getString(key));
			if (bUpdateDisplay || shownFunction != function)
			{
				updateDisplay();
			}
			displayPanel.transform.localPosition = new Vector2(0f, 0f);
			if (scene.bTutorialEnabled && function == Function.Normal)
			{
				Utils.delayProcess(ANIM_DURATION_SLIDE, delegate
				{
					scene.showTutorial(61);
				}, null);
			}
			return true;
		}
		return false;
	}

	public void updateDisplay()
	{
		bUpdateDisplay = false;
		shownFunction = function;
		Utils.removeAllChildren(displayPanel);

		int index = 0;
		if (function == Function.Handbook)
		{
			foreach (Monster m in Monster.getAllCreatures())
			{
				bool bUnlocked = GameData.instance.isUnlockedCreatureType(m.type);
				createBlock(m, index++, !bUnlocked, false);
			}
		}
		else
		{
			foreach (Monster m in GameData.instance.getCustomers())
			{
				createBlock(m, index++, false, false);
			}
			foreach (Monster m in GameData.instance.getDeadCustomers())
			{
				createBlock(m, index++, false, true);
			}
		}

		// Rows round up: 5 blocks at 4 per row need 2 rows.
		Vector2 size = Utils.getBoundarySize(templateBlock);
		int rows = (index + NUMBER_PER_ROW - 1) / NUMBER_PER_ROW;
		RectTransform rt = displayPanel.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(rt.sizeDelta.x, rows * (size.y + PADDING));
	}

	private void createBlock(Monster m, int index, bool bLocked, bool bDead)
	{
		Vector2 size = Utils.getBoundarySize(templateBlock);
		GameObject block = (GameObject) GameObject.Instantiate(templateBlock);
		block.name = "Monster Block " + index;
		block.transform.SetParent(displayPanel.transform);
		block.transform.localScale = new Vector2(1f, 1f);
		// Blocks run left to right from the top-left corner: index 5 sits at column 1, row 1.
		float x = (index % NUMBER_PER_ROW) * (size.x + PADDING);
		float y = -(index / NUMBER_PER_ROW) * (size.y + PADDING);
		block.transform.localPosition = new Vector2(x, y);
		block.SetActive(true);

		MonsterBlock mb = block.GetComponent<MonsterBlock>();
		mb.dataobj = m;
		mb.bLocked = bLocked;

		GameObject picPanel = block.transform.Find("Picture Panel").gameObject;
		float picSize = Utils.getBoundarySize(picPanel).x;
		GameObject imgObj = bLocked ? Utils.createImageGameObject("icon_question") : m.createImageObj(picSize);
		imgObj.transform.SetParent(picPanel.transform);
		imgObj.transform.localPosition = new Vector2(picSize / 2, -picSize / 2);
		if (bDead)
		{
			Utils.grayscale(imgObj);
		}

		string text = bLocked ? "???" : m.getName();
		Utils.changeText(block.transform.Find("Name"), text);

		// The handbook shows kinds, not individuals, so it has no level, marks or kick button.
		bool bCustomer = (function == Function.Normal);
		GameObject lblLevel = block.transform.Find("Level").gameObject;
		Utils.changeText(lblLevel, Utils.getString("S_LEVEL") + " " + m.level);
		lblLevel.SetActive(bCustomer);
		block.transform.Find("Favorite Icon").gameObject.SetActive(bCustomer && m.bFavorite);
		block.transform.Find("New Icon").gameObject.SetActive(bCustomer && m.bNew && !bDead);
		block.transform.Find("Dead Icon").gameObject.SetActive(bDead);
		block.transform.Find("Kick Button").gameObject.SetActive(bCustomer);
	}

	/// <summary>
	/// Wired as the click handler of a monster block, which is read from the event system.
	/// </summary>
	public void selectMonster()
	{
		GameObject obj = EventSystem.current.currentSelectedGameObject;
		if (obj == null)
		{
			logWarning("there is no selected game object");
			return;
		}
		MonsterBlock mb = obj.GetComponent<MonsterBlock>();
		Monster m = mb.dataobj;
		if (function == Function.Handbook)
		{
			if (mb.bLocked)
			{
				scene.growl("S_GROWL_UNKNOWN_CREATURE");
				SoundManager.playError();
			}
			else if (GameScene.instance != null)
			{
				GameScene.instance.showMonsterHandbookDlg(m);
			}
		}
		else
		{
			// Once seen, a new customer loses its mark.
			if (m.bNew)
			{
				m.bNew = false;
				obj.transform.Find("New Icon").gameObject.SetActive(false);
			}
			scene.showMonsterInfo(m);
		}
	}

	/// <summary>
	/// Wired to the kick button inside a block, so the block is the button's parent.
	/// </summary>
	public void doKickMonster()
	{
		GameObject obj = EventSystem.current.currentSelectedGameObject;
		if (obj == null || !isAbleToClickButton())
		{
			scene.showDisableUIMsg();
			return;
		}
		kickingMonster = obj.transform.parent.GetComponent<MonsterBlock>().dataobj;
		scene.confirm("S_CONFIRM_KICK_CUSTOMER", confirmedKick, cancelKick);
	}

	private void confirmedKick()
	{
		Monster m = kickingMonster;
		kickingMonster = null;
		if (m == null)
		{
			return;
		}
		// A dead customer only leaves the list; a living one also walks out of the shop if present.
		if (GameData.instance.getDeadCustomers().Contains(m))
		{
			GameData.instance.removeDeadCustomer(m);
		}
		else if (GameData.instance.removeCustomer(m))
		{
			if (GameScene.instance != null)
			{
				GameScene.instance.kickMonster(m);
			}
		}
		if (scene.monsterInfoDlg != null && scene.monsterInfoDlg.isVisible())
		{
			scene.monsterInfoDlg.hide(AnimationMode.Slide, false);
		}
		updateDisplay();
	}

	private void cancelKick()
	{
		kickingMonster = null;
	}
}
