/*
 * Keeps session state that is not saved: current land, presented monsters, companions, per-monster
 * kill and experience tallies, build bookkeeping, the companion command and the last ad time. It
 * is a lazily created static singleton. reset swaps in a fresh instance, so code still holding the
 * old instance or its collections keeps seeing the old data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TempData  {
	public static TempData instance = null;
	public bool bSkipMouseEvent = false;
	public Land currLand = null;
	public List<Monster> presentedMonsters  = new List<Monster>();
	public List<Monster> companions;
	public int tipIndex = 0;
	public bool bCreditSkippable = false;

	public int lastBuildNumber = 1;

	// dictionaries for tracking stats.
	public Dictionary<Monster, int> killCountDic = new Dictionary<Monster, int>();
	public Dictionary<Monster, int> earnedExpDic = new Dictionary<Monster, int>();

	public DateTime lastShowADTime = new DateTime();

	public Item lastBuildingWeapon = null;
	public Item lastBuildingArmor = null;
	public Item lastBuildingPotion = null;
	public Item lastBuildingItem = null;

	public Const.Command command = Const.Command.Follow;

	public int remainBuildNumber = 1;

	public bool bShopClosed = false;

	/// <summary>
	/// Creates the instance on first request, so callers never receive null.
	/// </summary>
	public static TempData getInstance() {
		if (instance == null) {
			instance = new TempData ();
		}
		return instance;
	}

	public static void reset() {
		Utils.log ("reset temp data...");
		// A new object discards every field, including tallies, build items and the command, not
		// only the ones assigned below.
		instance = new TempData ();
		instance.bSkipMouseEvent = false;
		instance.currLand = null;
		instance.companions = null;
		instance.tipIndex = 0;
		instance.presentedMonsters = new List<Monster>();
	}

	public void clearPresentedMonsters() {
		this.presentedMonsters.Clear ();
	}
	public void addPresentedMonster(Monster m) {
		presentedMonsters.Add (m);
	}
	public void removePresentedMonster(Monster m) {
		presentedMonsters.Remove (m);
	}

	public void increaseMonsterKillCount(Monster m) {
		int killCount = 0;
		// A monster with no entry starts at 0, so its first kill stores 1.
		if (killCountDic.ContainsKey (m)) {
			killCount = killCountDic [m];
		}
		killCount++;
		killCountDic [m] = killCount;
	}
	public void clearKillCountDic() {
		killCountDic.Clear ();
	}
	public Dictionary<Monster, int> getKillCountDic() {
		// Returns the live dictionary rather than a copy, so callers' changes alter the tallies.
		return killCountDic;
	}

	public void increaseMonsterEarnedExp(Monster m, int exp) {
		int earnedExp = 0;
		// Experience adds up across calls: gaining 10 and then 5 stores 15.
		if (earnedExpDic.ContainsKey (m)) {
			earnedExp = earnedExpDic [m];
		}
		earnedExp += exp;
		earnedExpDic [m] = earnedExp;
	}
	public void clearEarnedExpDic() {
		earnedExpDic.Clear ();
	}
	public Dictionary<Monster, int> getEarnedExpDic() {
		return earnedExpDic;
	}

	public void switchCommand() {
		// Moves to the next enum value and wraps past Absolute back to Follow, so the order of
		// Const.Command defines the cycle.
		command++;
		if (command > Const.Command.Absolute) {
			command = Const.Command.Follow;
		}
	}

	public int getElapsedSecondsFromLastShowADTime() {
		// Until resetLastShowADTime is called, the reference time is DateTime's default value.
		return Utils.getElapsedSeconds (lastShowADTime);
	}
	public void resetLastShowADTime() {
		lastShowADTime = Utils.getNowDate ();
	}

}
