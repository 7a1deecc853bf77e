using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Picks up to four customers to go on the adventure with the player. It starts from the selected
/// team saved in GameData; okay saves the team and hands the list and its cost to the map.
/// </summary>
public class CompanionListDialog : MyDialog
{
	/// <summary>
	/// The land dialog's companions row holds four icons.
	/// </summary>
	public const int MAX_COMPANIONS = 4;
	private const int NUMBER_PER_ROW = 4;
	private const float PADDING = 10f;

	public GameObject btnOkay;
	public GameObject lblCost;

	private List<Monster> pickedList = new List<Monster>();

	protected override void Awake()
	{
		base.Awake();
		templateBlock.SetActive(false);
	}

	protected override void Start()
	{
		base.Start();
		Utils.changeText(lblTitle, Utils.getString("S_COMPANIONS"));
	}

	public override bool show(AnimationMode mode = AnimationMode.Slide, bool bPlaySoundEffect = true)
	{
		if (base.show(mode, bPlaySoundEffect))
		{
			int teamIndex = GameData.instance.selectedTeamIndex;
			pickedList = GameData.instance.getTeamMonsterList(teamIndex);
			updateDisplay();
			displayPanel.transform.localPosition = new Vector2(0, 0);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Blocks are made at once (no coroutine), so the tutorial can point at block 0 right after
	/// show.
	/// </summary>
	public void updateDisplay()
	{
		Utils.removeAllChildren(displayPanel);

		Vector2 size = Utils.getBoundarySize(templateBlock);
		int index = 0;
		foreach (Monster m in GameData.instance.getCustomers())
		{
			GameObject block = (GameObject) GameObject.Instantiate(templateBlock);
			block.name = "Companion Block " + index;
			block.transform.SetParent(displayPanel.transform);
			block.transform.localScale = new Vector2(1f, 1f);
			float x = (index % NUMBER_PER_ROW) * (size.x + PADDING);
			float y = -(index / NUMBER_PER_ROW) * (size.y + PADDING);
			block.transform.localPosition = new Vector2(x, y);
			block.SetActive(true);

			MonsterBlock mb = block.GetComponent<MonsterBlock>();
			mb.dataobj = m;

			GameObject picPanel = block.transform.Find("Picture Panel").gameObject;
			float picSize = Utils.getBoundarySize(picPanel).x;
			GameObject imgObj = m.createImageObj(picSize);
			imgObj.transform.SetParent(picPanel.transform);
			imgObj.transform.localPosition = new Vector2(picSize / 2, -picSize / 2);

			Utils.changeText(block.transform.Find("Level"), "Lv " + m.level);
			Utils.changeText(block.transform.Find("Cost"), m.getAdventureCost().ToString());
			block.transform.Find("Favorite Icon").gameObject.SetActive(m.bFavorite);
			updateBlock(block);
			index++;
		}

		int rows = (index + NUMBER_PER_ROW - 1) / NUMBER_PER_ROW;
		RectTransform rt = displayPanel.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(rt.sizeDelta.x, rows * (size.y + PADDING));
		updateCost();
	}

	private void updateBlock(GameObject block)
	{
		MonsterBlock mb = block.GetComponent<MonsterBlock>();
		mb.bSelected = pickedList.Contains(mb.dataobj);
		block.transform.Find("Selected Icon").gameObject.SetActive(mb.bSelected);
	}

	private void updateCost()
	{
		int cost = MapScene.instance.calculateCompanionsCost(pickedList);
		Utils.changeText(lblCost, Utils.getString("S_TOTAL_ADVENTURE_COST") + ": " + cost);
	}

	public GameObject getBlockAt(int index)
	{
		if (displayPanel.transform.childCount > index)
		{
			return displayPanel.transform.GetChild(index).gameObject;
		}
		Utils.logWarning("the index exceeds the children count... index: " + index);
		return null;
	}

	/// <summary>
	/// Wired as the click handler of a companion block: a tap picks or unpicks it. The tutorial
	/// disables the GUI but still lets the first block be picked.
	/// </summary>
	public void doSelectBlock()
	{
		GameObject block = EventSystem.current.currentSelectedGameObject;
		if (block == null)
		{
			logWarning("there is no selected game object");
			return;
		}
		if (!isAbleToClickButton() && !(scene.bTutorialEnabled && block.transform.GetSiblingIndex() == 0))
		{
			scene.showDisableUIMsg();
			return;
		}

		Monster m = block.GetComponent<MonsterBlock>().dataobj;
		if (pickedList.Contains(m))
		{
			pickedList.Remove(m);
		}
		else if (pickedList.Count < MAX_COMPANIONS)
		{
			pickedList.Add(m);
		}
		else
		{
			scene.growl("S_GROWL_COMPANIONS_REACH_THE_MAXIMUM");
			SoundManager.playError();
			return;
		}
		SoundManager.play("beep");
		updateBlock(block);
		updateCost();

		if (scene.bTutorialEnabled)
		{
			scene.showTutorial(112);
		}
	}

	public void doOkay()
	{
		List<string> ids = new List<string>();
		foreach (Monster m in pickedList)
		{
			ids.Add(m.guid);
		}
		GameData.instance.setTeamData(GameData.instance.selectedTeamIndex, ids);

		MapScene mapScene = MapScene.instance;
		int cost = mapScene.calculateCompanionsCost(pickedList);
		mapScene.didPickCompanions(new List<Monster>(pickedList), cost);
		hide();

		if (scene.bTutorialEnabled)
		{
			Utils.delayProcess(ANIM_DURATION_SLIDE, delegate
			{
				mapScene.showTutorial(114);
			}, null);
		}
	}
}
