/// <summary>
/// Tracks one tiered achievement: condition indexes the current tier in goalArray and rewardArray,
/// and value is the progress compared against that tier's goal. setCondition and increaseCondition
/// reload the localized name and description for the new goal, so key and the goal array must be
/// set before either is called.
/// </summary>
public class Achievement {
	public string key;
	public string name;
	public string desc;
	
	private int value;
	private int condition;
	public int[] goalArray = new int[3];
	public int[] rewardArray = new int[3];



	public Achievement() { }


	public override string ToString() {
		return "[Achievement: " + key + "], name: " + name + ", desc: " + desc
			+ ", goals: [" + goalArray[0] + "," + goalArray[1] + "," + goalArray[2] + "], rewards: [" 
			+ rewardArray[0] + "," + rewardArray[1] + "," + rewardArray[2]
			+ "] value: " + this.value;
	}


	public void initByCondition() {
		int goal = getGoalByCondition();
		this.name = Utils.getString("S_ACH_" + key.ToUpper() + "_NAME");
		this.desc = Utils.getString("S_ACH_" + key.ToUpper() + "_DESC", goal);

		if (key.CompareTo("good_rating") == 0) {
			// The rating goal is kept in tenths, so a goal of 45 replaces the text above with 4.5.
			float tmpNumber = goal/10f;
			this.desc = Utils.getString("S_ACH_" + key.ToUpper() + "_DESC", tmpNumber.ToString("F1"));
		}
	}


	public void setValue(int aValue) {
		this.value = aValue;
	}
	public int getValue() {
		return this.value;
	}

	public int getCondition() {
		return this.condition;
	}
	public void setCondition(int number) {
		this.condition = number;
		initByCondition();
	}
	public void increaseCondition() {
		this.condition++;
		initByCondition();
	}


	public bool isReachGoal() {
		var goal = getGoal(this.condition);
		return (value >= goal);
	}

	public bool isWon() {
		return (this.condition >= goalArray.Length);
	}

	public int getGoal(int index) {
		var len = goalArray.Length;
		if (index < len) {
			return goalArray[index];
		}
		else {
			// Past the last tier the last goal is reused, so condition 5 with goals [10,20,30]
			// gives 30.
			return goalArray[len-1];
		}
	}

	public int getReward(int index) {
		if (index < rewardArray.Length) {
			return rewardArray[index];
		}

		return 0;
	}
	public int getGoalByCondition() {
		return getGoal(this.condition);
	}
	public int getRewardByCondition() {
		return getReward(this.condition);
	}
}
