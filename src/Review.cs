/*
 * Records a monster's review of the shop: who wrote it, how the monster is drawn, a score from
 * Poor to Excellent, a message and when it was created, with JSON save and load. The static
 * generators clamp a score with checkScore, build a localization key from the score and, for some,
 * a random or item-based suffix, then resolve it through Utils.getString. getInstance also clamps
 * the score and turns a null message into an empty one, so reviews built there start with a score
 * in range.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;


public class Review : MyJsonObject {

    /// <summary>
    /// Upper bound for the random suffix that generateMessageByScoreAndItem picks for a general
    /// review; suffixes 1 to 3 are kept for the item-specific messages.
    /// </summary>
    private const int REIVEW_MESSAGE_TYPE_COUNT = 7;


    // Fields
    public Monster.Type monsterType;
    public int monsterStyle = 1;
    public Color monsterDisplayColor = Color.white;
    public Score score;
    public string message;
    /// <summary>
    /// Set at construction and set again in getInstance; parseJSON replaces it with the saved time.
    /// </summary>
    public DateTime createdTime = Utils.getNowDate();


    // Constructor
    public Review() {}

    public static Review getInstance(Monster.Type aMonsterType, int aMonsterStyle, Color aMonsterDisplayColor, string aMessage, Score aScore) {
        Review instance = new Review();
        instance.monsterType = aMonsterType;
        instance.monsterStyle = aMonsterStyle;
        instance.monsterDisplayColor = aMonsterDisplayColor;
        instance.message = aMessage;
        instance.score = checkScore(aScore);
        instance.createdTime = Utils.getNowDate();

        if (instance.message == null) {
            instance.message = string.Empty;
        }

        return instance;
    }


    public override string ToString() {
        return "[Review: " + this.score + "] " + this.message + ", by " + this.monsterType;
    }


    // check (if out of range, then reset) score
    public static Score checkScore(Score aScore) {
        // Relies on the enum's numeric order: Unknown (0) falls below Poor and becomes Poor, and a
        // cast value such as 9 becomes Excellent.
        if (aScore > Score.Excellent) {
            aScore = Score.Excellent;
        }
        else if (aScore < Score.Poor) {
            aScore = Score.Poor;
        }
        return aScore;
    }


    // generate review's message by score before monster couodn't find what it wants to purchase
    public static string generateMessageByNoPurchaseScore(Score score) {
        string messageID = null;
        score = checkScore(score);

        // Only Poor and Bad choose a key here, with a suffix from Utils.randomIntWithin(1, 3),
        // giving keys such as S_REVIEW_MSG_POOR_NO_PURCHASE_2; any other score leaves messageID
        // null when it reaches getString.
        switch (score) {
            case Score.Poor:
                messageID = "S_REVIEW_MSG_POOR_NO_PURCHASE_" + Utils.randomIntWithin(1, 3);
                break;
            case Score.Bad:
                messageID = "S_REVIEW_MSG_BAD_NO_PURCHASE_" + Utils.randomIntWithin(1, 3);
                break;
        }

        return Utils.getString(messageID);
    }

    // generate review's message by score when monster couldn't check out
    public static string generateMessageByNoCheckoutScore(Score score) {
        string messageID = null;
        score = checkScore(score);

        // Same scheme as the no-purchase messages, with a NO_CHECKOUT key family and the same
        // random suffix.
        switch (score) {
            case Score.Poor:
                messageID = "S_REVIEW_MSG_POOR_NO_CHECKOUT_" + Utils.randomIntWithin(1, 3);
                break;
            case Score.Bad:
                messageID = "S_REVIEW_MSG_BAD_NO_CHECKOUT_" + Utils.randomIntWithin(1, 3);
                break;
        }

        return Utils.getString(messageID);
    }

    // generate review's message by training's score
    public static string generateMessageByTrainingScore(Score score) {
        string messageID = null;
        score = checkScore(score);

        // Every clamped score has its own fixed key here, with no random suffix.
        switch (score) {
            case Score.Poor:
                messageID = "S_REVIEW_MSG_POOR_TRAINING";
                break;
            case Score.Bad:
                messageID = "S_REVIEW_MSG_BAD_TRAINING";
                break;
            case Score.Normal:
                messageID = "S_REVIEW_MSG_NORMAL_TRAINING";
                break;
            case Score.Good:
                messageID = "S_REVIEW_MSG_GOOD_TRAINING";
                break;
            case Score.Excellent:
                messageID = "S_REVIEW_MSG_EXCELLENT_TRAINING";
                break;
        }

        return Utils.getString(messageID);
    }
    
    // generate review's message by magic train's score
    public static string generateMessageByMagicTrainingScore(Score score, Magic.Type magicType) {
        string messageID = null;
        score = checkScore(score);

        switch (score) {
            case Score.Poor:
                messageID = "S_REVIEW_MSG_POOR_MAGIC_TRAINING";
                break;
            case Score.Bad:
                messageID = "S_REVIEW_MSG_BAD_MAGIC_TRAINING";
                break;
            case Score.Normal:
                messageID = "S_REVIEW_MSG_NORMAL_MAGIC_TRAINING";
                break;
            case Score.Good:
                messageID = "S_REVIEW_MSG_GOOD_MAGIC_TRAINING";
                break;
            case Score.Excellent:
                messageID = "S_REVIEW_MSG_EXCELLENT_MAGIC_TRAINING";
                break;
        }

        // The magic's display name is passed to getString as a format argument for the chosen
        // message.
        string magicName = Magic.getNameByType(magicType);
        return Utils.getString(messageID, magicName);
    }

    // generate review's message by diy score
    public static string generateMessageByDIYScore(Score score, Item item) {
        string messageID = null;
        score = checkScore(score);

        // A null item gives an empty name rather than an exception, so the message is still
        // formatted.
        string itemName = item != null ? item.getDefaultName() : string.Empty;

        switch (score) {
            case Score.Poor:
                messageID = "S_REVIEW_MSG_POOR_DIY";
                break;
            case Score.Bad:
                messageID = "S_REVIEW_MSG_BAD_DIY";
                break;
            case Score.Normal:
                messageID = "S_REVIEW_MSG_NORMAL_DIY";
                break;
            case Score.Good:
                messageID = "S_REVIEW_MSG_GOOD_DIY";
                break;
            case Score.Excellent:
                messageID = "S_REVIEW_MSG_EXCELLENT_DIY";
                break;
        }

        return Utils.getString(messageID, itemName);
    }


    // generate review's message by score and item which are need to match
    public static string generateMessageByScoreAndItem(Score score, Item item) {
        int randomTypeNumber = 0;
        string itemName = null;
        score = checkScore(score);

        // 50%
        if (item != null && Utils.chance(50)) {
            // Reached when an item is given and Utils.chance(50) succeeds: the suffix becomes 1, 2
            // or 3 for a weapon, armor or potion and the item's name fills the message; an item of
            // none of these kinds keeps suffix 0.
            itemName = item.getDefaultName();

            if (item.isWeapon) {
                randomTypeNumber = 1;
            }
            else if (item.isArmor) {
                randomTypeNumber = 2;
            }
            else if (item.isPotion) {
                randomTypeNumber = 3;
            }
        }
        else {
            // The general branch picks a suffix from 4 up to REIVEW_MESSAGE_TYPE_COUNT and leaves
            // itemName null.
            randomTypeNumber = Utils.randomIntWithin(4, REIVEW_MESSAGE_TYPE_COUNT);
        }

        string messageID = null;

        // Example: a Good score with a weapon on the item branch yields the key
        // S_REVIEW_MSG_GOOD_1.
        switch (score) {
            case Score.Poor:
                messageID = "S_REVIEW_MSG_POOR_" + randomTypeNumber;
                break;
            case Score.Bad:
                messageID = "S_REVIEW_MSG_BAD_" + randomTypeNumber;
                break;
            case Score.Normal:
                messageID = "S_REVIEW_MSG_NORMAL_" + randomTypeNumber;
                break;
            case Score.Good:
                messageID = "S_REVIEW_MSG_GOOD_" + randomTypeNumber;
                break;
            case Score.Excellent:
                messageID = "S_REVIEW_MSG_EXCELLENT_" + randomTypeNumber;
                break;
        }

        return Utils.getString(messageID, itemName);
    }


    // convert to json data
    public override JsonData toJSON() {
        JsonData jsonData = new JsonData();

        jsonData["monsterType"] = new JsonData((int)this.monsterType);
        jsonData["monsterStyle"] = new JsonData(this.monsterStyle);

        // Only red, green and blue are stored; parseJSON rebuilds the colour with alpha 1, so any
        // other alpha is lost on a round trip.
        List<double> monsterDisplayColor = new List<double>();
        monsterDisplayColor.Add(this.monsterDisplayColor.r);
        monsterDisplayColor.Add(this.monsterDisplayColor.g);
        monsterDisplayColor.Add(this.monsterDisplayColor.b);
        jsonData["monsterDisplayColor"] = MyJsonObject.List2JsonArray<double>(monsterDisplayColor);

        jsonData["score"] = new JsonData((int)this.score);
        jsonData["message"] = new JsonData(this.message);
        // The time goes out through Utils.getTimestamp, and parseJSON reads it back as a string in
        // yyyy-MM-dd HH:mm:ss form through Utils.parseTimestamp.
        jsonData["createdTime"] = new JsonData(Utils.getTimestamp(this.createdTime));
        return jsonData;
    }

    // load data from json object
    public override bool parseJSON(JsonData obj) {
        try {
            this.monsterType = (Monster.Type)(obj["monsterType"].AsInt);
            this.monsterStyle = obj["monsterStyle"].AsInt;
            List<double> monsterDisplayColor = MyJsonObject.JsonArray2DoubleList(obj["monsterDisplayColor"]);
            // Needs at least three entries; a shorter array throws, which the catch turns into a
            // logged error and a false return, with the earlier fields already set.
            this.monsterDisplayColor = new Color((float)monsterDisplayColor[0], (float)monsterDisplayColor[1], (float)monsterDisplayColor[2], 1f);
            // The loaded score is cast straight from the number without checkScore, so a stored
            // value outside 1 to 5 is kept as is.
            this.score = (Score)(obj["score"].AsInt);
            this.message = obj["message"].AsString;
            this.createdTime = Utils.parseTimestamp(obj["createdTime"].AsString, "yyyy-MM-dd HH:mm:ss");

            return true;
        }
        catch (System.Exception e) {
            Utils.logError("get exception: " + e);
        }
        return false;
    }


    // review score
    public enum Score {
        /// <summary>
        /// Comparisons in checkScore depend on these values rising from Poor to Excellent.
        /// </summary>
        Unknown = 0,
        Poor = 1,
        Bad = 2,
        Normal = 3,
        Good = 4,
        Excellent = 5,
    }
} // class
