/*
 * Holds the whole saved game as one static GameData instance and moves it to and from JSON files
 * under the persistent data path. reset builds a fresh game and keeps audio, language, tip,
 * full-version, developer and overall play-time settings unless told to clear all. load replaces
 * the instance from a chosen or newest save file and falls back to reset when no file exists; save
 * writes the current instance as JSON. Several timers keep an anchor DateTime, turn elapsed
 * seconds into whole units (market stock, reward videos, quests, tavern refresh, stamina, daily
 * login) and move the anchor forward by only the consumed time, so the leftover carries over. Most
 * statistic counters copy their value into achievementDic, which getAchievementList joins with
 * achievement definitions from GameManager. init must run after an instance is filled, because it
 * applies the locale, initialises nested monsters and equipment and clears picked-up resources.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using System.IO;
using LitJson;

/// <summary>
/// toJSON and parseJSON override the MyJsonObject members and use the list and dictionary
/// conversion helpers called unqualified below. A usable object comes from reset or from parseJSON,
/// because the constructor leaves every collection without an initializer null and most methods
/// dereference those collections without checking.
/// </summary>
public class GameData : MyJsonObject
{
    /// <summary>
    /// Shared game state. reset and a successful load assign a new object here, a failed parse in
    /// load puts the previous one back, and clearSavedData sets it to null. init calls
    /// GameData.instance.initLocale rather than this.initLocale, so the object being initialised
    /// must already be stored here, which reset and load both do before calling init.
    /// </summary>
    public static GameData instance = null;
    
    /// <summary>
    /// The player as a Monster. reset creates it at level 1 with zero money and exp,
    /// resetAllCustomers restores it along with the customers, and checkAchievements copies its
    /// money into the richman entry.
    /// </summary>
    public Monster playerData;
    
    /// <summary>
    /// Workshop state for weapons. toJSON calls its toJSON without a null check, so it must be set
    /// before any save; reset and parseJSON both assign it.
    /// </summary>
    public ItemMaker weaponMaker;
    /// <summary>
    /// Lowest item level the weapon maker displays. reset puts it back to 1, and it is saved and
    /// loaded next to the maker.
    /// </summary>
    public int weaponMakerDisplayLevelMin = 1;
    
    /// <summary>
    /// Workshop state for armor, assigned by reset and parseJSON and serialized unconditionally
    /// like the weapon maker.
    /// </summary>
    public ItemMaker armorMaker;
    public int armorMakerDisplayLevelMin = 1;
    
    /// <summary>
    /// Workshop state for potions, with the same assignment and serialization rules as the other
    /// two makers.
    /// </summary>
    public ItemMaker potionMaker;
    public int potionMakerDisplayLevelMin = 1;
    
    /// <summary>
    /// Anchor for garbage timing. The field initializer and reset set it to now,
    /// resetGenerateGarbageTime moves it, and getElapsedSecondsFromLastGenerateGarbageTime reads
    /// it. No method in this class turns it into garbage, so the interval is decided by callers.
    /// </summary>
    public System.DateTime lastGenerateGarbageTime = Utils.getNowDate();
    
    /// <summary>
    /// Anchor for market stock. updateMaterialProducts uses up whole 7200-second blocks from it and
    /// keeps the remainder.
    /// </summary>
    public System.DateTime lastGenerateMaterialProductTime = Utils.getNowDate();
    
    /// <summary>
    /// Anchor for free reward videos. updateRewardVideos uses up whole 3600-second blocks and sets
    /// it to now once the count reaches 6.
    /// </summary>
    public System.DateTime lastGenerateRewardVideoTime = Utils.getNowDate();
    
    /// <summary>
    /// Anchor for new quests. getNewQuestCount uses up whole 14400-second blocks and sets it to now
    /// while four quests are held.
    /// </summary>
    public System.DateTime lastGenerateQuestTime = Utils.getNowDate();
    
    /// <summary>
    /// Anchor for tavern refreshes. checkLastRefreshTavernTime regenerates the tavern after 14400
    /// seconds and then advances or resets this value.
    /// </summary>
    public System.DateTime lastRefreshTavernTime = Utils.getNowDate();
    
    /// <summary>
    /// Time of the last login check. checkLastLoginTime compares it with one day to decide whether
    /// the login streak is broken, then sets it to now.
    /// </summary>
    public DateTime lastLoginTime = Utils.getNowDate();
    
    /// <summary>
    /// Anchor for the daily login streak. checkDailyReward moves it forward one day for each call
    /// that finds more than a day has passed.
    /// </summary>
    public DateTime lastSerialLoginTime = Utils.getNowDate();
    
    /// <summary>
    /// Anchor for random events. checkEvent offers a new event only after 7200 seconds, and both
    /// generating and clearing an event set it to now.
    /// </summary>
    public System.DateTime lastGenerateEventTime = Utils.getNowDate();

    /// <summary>
    /// Anchor for stamina regeneration. checkStamina turns each full 180 seconds into one point and
    /// keeps the remainder.
    /// </summary>
    public System.DateTime lastGenerateStaminaTime = Utils.getNowDate();
    
    /// <summary>
    /// Remaining promotion time, which startPromotion sets to 180. isInPromotion is true while it
    /// is above zero. No method in this class decreases it.
    /// </summary>
    public int remainPromotionTime = 0;
    
    /// <summary>
    /// Monster waves left in the promotion; startPromotion sets it to 3.
    /// </summary>
    public int remainPromotionMonsterWaves = 0;
    
    /// <summary>
    /// Index into both Mgl.I18n.GetLocaleArray and the Const.Language enum, so the two orders have
    /// to agree. reset keeps it unless bClearAll is true.
    /// </summary>
    private int languageIndex = 0;
    
    /// <summary>
    /// Gem balance. increaseGem caps it at 999999, decreaseGem never takes it below zero, and
    /// checkAchievements copies it into the jeweler entry.
    /// </summary>
    private int gem = 0;
    
    /// <summary>
    /// Unspent skill points. decreaseSkillPoints stops at zero, but setSkillPoints and parseJSON
    /// store whatever value they are given.
    /// </summary>
    private int skillPoints = 0;
    
    /// <summary>
    /// Sound effect volume, saved with the game and kept by reset unless bClearAll is true.
    /// </summary>
    public float sfxVolume = 0.5f;
    
    /// <summary>
    /// Music volume, kept by reset under the same rule as the sound effect volume.
    /// </summary>
    public float bgmVolume = 0.5f;
    
    /// <summary>
    /// A single land index that is saved, loaded and reset to 0. It is separate from the
    /// unlockedLandIndexs list, and addUnlockedLandIndex does not change it.
    /// </summary>
    public int unlockedLandIndex = 0;
    
    /// <summary>
    /// The X half of the map position. The pair is stored as two floats so it can be written
    /// straight to JSON, is exposed as a Vector2 through getMapCenter and setMapCenter, and reset
    /// puts it back to (-15, 15).
    /// </summary>
    private float mapCenterX = -15f;
    
    private float mapCenterY = 15f;
    
    /// <summary>
    /// Free reward videos still available. It starts at 6 and updateRewardVideos never raises it
    /// above 6.
    /// </summary>
    public int remainRewardVideo = 6;
    
    /// <summary>
    /// Play time of the current game, set to 0 by reset. No method in this class adds to it.
    /// </summary>
    public float elapsedTime = 0f;
    
    /// <summary>
    /// Play time across games. reset keeps it unless bClearAll is true, so it survives starting a
    /// new game.
    /// </summary>
    public float overallElapsedTime = 0f;
    
    /// <summary>
    /// 是否解鎖付費內容
    /// </summary>
    public bool bFullVersion = false;
    
    /// <summary>
    /// 是否開始一個新遊戲
    /// </summary>
    public bool bNewGame = false;
    
    /// <summary>
    /// 是正在開發人員模式
    /// </summary>
    public bool bDeveloperMode = false;
    
    /// <summary>
    /// 是否開啟提示訊息
    /// </summary>
    public bool bShowTip = true;
    
    /// <summary>
    /// 教學進度
    /// </summary>
    public int tutorialState = 1;
    
    /// <summary>
    /// 連續登入的天數
    /// </summary>
    public int serialLoginDays = 0;
    
    /// <summary>
    /// The active event, or null when none is active. checkEvent clears it once it has expired, and
    /// only setEvent or parseJSON store a new one; the event returned by checkEvent is not kept
    /// here.
    /// </summary>
    private GameEvent eventData;

    /// <summary>
    /// Defaults to 1. Saves without this key keep that value because parseJSON reads it only when
    /// present.
    /// </summary>
    public int selectedTeamIndex = 1;
    
    /// <summary>
    /// Stamina points, kept within 0 to 100 by increaseStamina and decreaseStamina. parseJSON
    /// stores the saved number as it is.
    /// </summary>
    public int stamina = 100;
    
    /// <summary>
    /// Open quests. addQuest refuses a fifth one, and getNewQuestCount tells callers how many to
    /// add.
    /// </summary>
    private List<Quest> quests;
    
    /// <summary>
    /// Customer reviews with the newest at index 0. addReview trims the list to 30, and
    /// getAvgReviewScores and the good_rating achievement read it.
    /// </summary>
    private List<Review> reviews;
    
    /// <summary>
    /// Placed and stored shop equipment. Rack types are parsed into Rack objects so they can be
    /// cast in getRacks and isShopItemExisted, and moveEquipmentToTail changes the order.
    /// </summary>
    private List<Equipment> equipments;
    
    /// <summary>
    /// Garbage objects, limited to 10 by addGarbage through isAbleToPutMoreGarbage.
    /// </summary>
    private List<Garbage> garbages;
    
    /// <summary>
    /// Items kept in storage. isAbleToPutStashItem compares the count with depository level times
    /// 10, but addStashItem itself does not check, so callers test first.
    /// </summary>
    private List<Item> stashItems;
    
    /// <summary>
    /// Items lost on the map; the list is stored and restored unchanged.
    /// </summary>
    private List<Item> lostItems;
    
    /// <summary>
    /// Lost gold amounts. removeLostGold drops the first entry with an equal value, so repeated
    /// amounts are removed one at a time.
    /// </summary>
    private List<int> lostGolds;
    
    /// <summary>
    /// Lost material types kept as ints so List2JsonArray can write them; getLostMaterials converts
    /// them back to ItemMaterial.Type.
    /// </summary>
    private List<int> lostMaterials;
    
    /// <summary>
    /// Materials offered for sale, each with its own remaining time. updateMaterialProducts removes
    /// expired entries and adds new ones only up to 3.
    /// </summary>
    private List<MaterialProduct> materialProducts;
    
    /// <summary>
    /// Indexes of unlocked lands. reset adds land 1, and checkAchievements uses the count for the
    /// explorer entry.
    /// </summary>
    private List<int> unlockedLandIndexs;
    
    /// <summary>
    /// Monsters offered in the tavern. generateTavernMonsters replaces all of them with 3 new ones.
    /// </summary>
    private List<Monster> tavernMonsters;
    
    /// <summary>
    /// Hired monsters with the newest at index 0. isAbleToAddCustomer limits the list to 30 entries
    /// without repeats, and team data refers to them by guid.
    /// </summary>
    private List<Monster> customers;
    
    /// <summary>
    /// Monsters that died, newest first, limited to 20 by addDeadCustomer.
    /// </summary>
    private List<Monster> deadCustomers;
    
    /// <summary>
    /// Equipment types the player has seen, each stored as type * 1000 + level in one int.
    /// </summary>
    private List<int> viewedEquipments;
    
    /// <summary>
    /// In-game options by key; getSettingVal returns -1 for a key that was never set.
    /// </summary>
    private Dictionary<string, int> settingDic = new Dictionary<string, int>();
    
    /// <summary>
    /// Player skill levels by skill type; getSkillLevel returns 0 for a missing skill.
    /// </summary>
    private Dictionary<PlayerSkill.Type, int> skillDic;
    
    /// <summary>
    /// Tool levels by tool type. reset gives four tools level 1, and the Depository level sets
    /// storage capacity.
    /// </summary>
    private Dictionary<BossItem.Type, int> toolDic;
    
    /// <summary>
    /// Owned material counts. decreaseMaterial can leave a count at 0 without removing the key, so
    /// the unlock_material achievement, which counts keys, still includes that material.
    /// </summary>
    private Dictionary<ItemMaterial.Type, int> materials;
    
    /// <summary>
    /// Unlocked creature types. Only the keys are checked, and every value this class writes is 1.
    /// </summary>
    private Dictionary<Monster.Type, int> unlockedCreatureTypes;
    
    /// <summary>
    /// Learned weapon prototypes, keyed by the sprite filename for a type and level, with value 1.
    /// </summary>
    private Dictionary<string, int> learnedWeaponPrototypes;
    
    /// <summary>
    /// Learned armor prototypes, keyed like the weapon dictionary.
    /// </summary>
    private Dictionary<string, int> learnedArmorPrototypes;
    
    /// <summary>
    /// Learned potion prototypes, keyed like the weapon dictionary.
    /// </summary>
    private Dictionary<string, int> learnedPotionPrototypes;
    
    /// <summary>
    /// Achievement progress values by achievement key, such as merchant or killer. The counters and
    /// checkAchievements write to it, and getAchievementList reads it.
    /// </summary>
    private Dictionary<string, int> achievementDic;
    
    /// <summary>
    /// Per-achievement condition counters, raised by increaseAchievementCondition and passed to
    /// Achievement.setCondition, with 0 for a key that is missing.
    /// </summary>
    private Dictionary<string, int> achievementCondDic;
    
    /// <summary>
    /// Daily reward claims keyed by the day number as a string ("1" to "7"), with 1 for claimed and
    /// 0 for not claimed.
    /// </summary>
    private Dictionary<string, int> dailyRewardClaimedDic = new Dictionary<string, int>();
    
    /// <summary>
    /// Teams by index, each stored as one comma-joined string of customer guids.
    /// </summary>
    private Dictionary<int, string> teamDic = new Dictionary<int, string>();
    
    /// <summary>
    /// Story scenes already triggered, keyed by the int value of StoryView.Index.
    /// </summary>
    private Dictionary<int, bool> storyDic = new Dictionary<int, bool>();
    
    /// <summary>
    /// Bosses defeated, by monster type; Monster.Type.King counts as the final boss.
    /// </summary>
    private Dictionary<Monster.Type, bool> killBossDic = new Dictionary<Monster.Type, bool>();
    
    /// <summary>
    /// How familiar the player is with each prototype, keyed "Kind_type_level" and capped at 3.
    /// </summary>
    private Dictionary<string, int> prototypeFamiliarDic = new Dictionary<string, int>();

    /// <summary>
    /// Materials seen on each land, by land index, with no repeated type in a list.
    /// </summary>
    private Dictionary<int, List<ItemMaterial.Type>> landRevealedMaterials;
    
    /// <summary>
    /// How many times each tip has been shown, by tip key.
    /// </summary>
    private Dictionary<string, int> tipCountDic;
    
    //
    // Picked-up resoruces
    //
    private int pickedMoney;
    
    /// <summary>
    /// Money and gems gathered on the current trip. clearPickedResource sets both to zero, and
    /// decreasePickedResource keeps 40 percent of each.
    /// </summary>
    private int pickedGems;
    
    /// <summary>
    /// Materials gathered on the current trip. Keys whose amount rounds to 0 after
    /// decreasePickedResource are removed.
    /// </summary>
    private Dictionary<ItemMaterial.Type, int> pickedMaterials;
    
    /// <summary>
    /// Items gathered on the current trip. Both clearPickedResource and decreasePickedResource drop
    /// all of them.
    /// </summary>
    private List<Item> pickedItems;
    
    /// <summary>
    /// Recipes gathered on the current trip, dropped the same way as picked items.
    /// </summary>
    private List<Recipe> pickedRecipes;
    //End of - Picked-up resources
    
    
    //
    // Usefule variable for statistics record
    //
    private int totalSoldWeapons = 0;
    
    /// <summary>
    /// These lifetime counters are only raised by their increase methods, which mostly also copy
    /// the new value into achievementDic under a fixed key.
    /// </summary>
    private int totalSoldArmors = 0;
    
    private int totalSoldPotions = 0;
    
    private int totalInvitedCustomers = 0;
    
    private int totalRecommendItems = 0;
    
    private int totalCatchedThieves = 0;
    
    /// <summary>
    /// The only counter here that adds an amount instead of 1 and has no achievement key.
    /// </summary>
    private int totalEarnedMoney = 0;
    
    private int totalMadeWeapons = 0;
    
    private int totalMadeArmors = 0;
    
    private int totalMadePotions = 0;
    
    private int totalMadeEpicItems = 0;
    
    private int totalEnchantCount = 0;
    
    private int totalRepairCount = 0;
    
    private int totalUpgradeCount = 0;
    
    private int totalAdventures = 0;

    private int totalCollectedGarbages = 0;
    
    /// <summary>
    /// Grows by the amount passed in, not by 1, and is copied into the gold_collector entry.
    /// </summary>
    private int totalCollectedGoldCoins = 0;
    
    private int totalCollectedItems = 0;
    
    private int totalCuttedTrees = 0;
    
    private int totalDugRocks = 0;
    
    private int totalCollectedHerbs = 0;
    
    private int totalKilledEnemies = 0;
    
    /// <summary>
    /// Copied into the headhunter entry both by its increase method and by checkAchievements.
    /// </summary>
    private int totalInvitedTavernMonsters = 0;
    
    
    /// <summary>
    /// Leaves every collection without an initializer null, so reset or parseJSON must fill them
    /// before other methods run.
    /// </summary>
    public GameData() {
        
    }//End of - Constructor
    
    
    /// <summary>
    /// 全新遊戲
    /// </summary>
    /// <param name="bClearAll">清除遊戲暫存資料檔</param>
    public static void reset(bool bClearAll = false) {
        Utils.log("reset game data...");
        
        // Defaults used for the kept settings when bClearAll is true or no instance exists yet;
        // otherwise the current values are copied below.
        bool bOrgFullVersion = false;
        bool bOrgDevMode = false;
        bool bOrgShowTip = true;
        float orgSfxVolume = 0.5f;
        float orgBgmVolume = 0.5f;
        int orgLanguageIndex = 0;
        float orgOverallElapsedTime = 0f;
        
        // Settings are read from the old instance here, before it is replaced, so they can be
        // written back after the new fields are filled.
        if(GameData.instance != null && bClearAll == false) {
            bOrgFullVersion = GameData.instance.bFullVersion;
            bOrgDevMode = GameData.instance.bDeveloperMode;
            bOrgShowTip = GameData.instance.bShowTip;
            orgSfxVolume = GameData.instance.sfxVolume;
            orgBgmVolume = GameData.instance.bgmVolume;
            orgLanguageIndex = GameData.instance.languageIndex;
            orgOverallElapsedTime = GameData.instance.overallElapsedTime;
        }
        
        // The new instance is stored first so every later call in this method works on it. This
        // first init applies the default language and clears picked resources; it is safe while
        // collections are still null because init and the clear helpers skip null members.
        GameData.instance = new GameData();
        GameData.instance.init();
        
        // The player starts at level 1 with no money or experience.
        Monster newPlayerData = Monster.getInstance(Monster.Type.Player, 1, true);
        newPlayerData.money = 0;
        newPlayerData.exp = 0;
        //@Update - 級數分為10級，一百等
        newPlayerData.level = 1;
        GameData.instance.playerData = newPlayerData;
        GameData.instance.weaponMaker = ItemMaker.getInstance(ItemMaker.Type.WeaponMaker);
        GameData.instance.armorMaker = ItemMaker.getInstance(ItemMaker.Type.ArmorMaker);
        GameData.instance.potionMaker = ItemMaker.getInstance(ItemMaker.Type.PotionMaker);
        
        GameData.instance.weaponMakerDisplayLevelMin = 1;
        GameData.instance.armorMakerDisplayLevelMin = 1;
        GameData.instance.potionMakerDisplayLevelMin = 1;
        
        // Every timer starts counting from the moment of the reset.
        GameData.instance.lastGenerateGarbageTime = Utils.getNowDate();
        GameData.instance.lastGenerateMaterialProductTime = Utils.getNowDate();
        GameData.instance.lastGenerateRewardVideoTime = Utils.getNowDate();
        GameData.instance.lastGenerateQuestTime = Utils.getNowDate();
        GameData.instance.lastRefreshTavernTime = Utils.getNowDate();
        GameData.instance.lastLoginTime = Utils.getNowDate();
        GameData.instance.lastSerialLoginTime = Utils.getNowDate();
        GameData.instance.lastGenerateEventTime = Utils.getNowDate();
        GameData.instance.lastGenerateStaminaTime = Utils.getNowDate();
        GameData.instance.gem = 0;
        GameData.instance.skillPoints = 0;
        GameData.instance.remainPromotionTime = 0;
        GameData.instance.remainPromotionMonsterWaves = 0;
        GameData.instance.unlockedLandIndex = 0;
        GameData.instance.mapCenterX = -15f;
        GameData.instance.mapCenterY = 15f;
        GameData.instance.remainRewardVideo = 6;
        GameData.instance.elapsedTime = 0f;
        GameData.instance.tutorialState = 1;
        GameData.instance.serialLoginDays = 0;
        GameData.instance.eventData = null;
        GameData.instance.selectedTeamIndex = 1;
        GameData.instance.stamina = 100;
        
        // All collections are created here, before the helper calls below, because those helpers
        // add to them without null checks.
        GameData.instance.reviews = new List<Review>();
        GameData.instance.tavernMonsters = new List<Monster>();
        GameData.instance.customers = new List<Monster>();
        GameData.instance.deadCustomers = new List<Monster>();
        GameData.instance.equipments = new List<Equipment>();
        GameData.instance.garbages = new List<Garbage>();
        GameData.instance.stashItems = new List<Item>();
        GameData.instance.lostItems = new List<Item>();
        GameData.instance.lostGolds = new List<int>();
        GameData.instance.lostMaterials = new List<int>();
        GameData.instance.unlockedLandIndexs = new List<int>();
        GameData.instance.quests = new List<Quest>();
        GameData.instance.materialProducts = new List<MaterialProduct>();
        GameData.instance.viewedEquipments = new List<int>();
        GameData.instance.settingDic = new Dictionary<string, int>();
        GameData.instance.skillDic = new Dictionary<PlayerSkill.Type, int>();
        GameData.instance.toolDic = new Dictionary<BossItem.Type, int>();
        GameData.instance.materials = new Dictionary<ItemMaterial.Type, int>();
        GameData.instance.unlockedCreatureTypes = new Dictionary<Monster.Type, int>();
        GameData.instance.learnedWeaponPrototypes = new Dictionary<string, int>();
        GameData.instance.learnedArmorPrototypes = new Dictionary<string, int>();
        GameData.instance.learnedPotionPrototypes = new Dictionary<string, int>();
        GameData.instance.landRevealedMaterials = new Dictionary<int, List<ItemMaterial.Type>>();
        GameData.instance.tipCountDic = new Dictionary<string, int>();
        GameData.instance.achievementDic = new Dictionary<string, int>();
        GameData.instance.achievementCondDic = new Dictionary<string, int>();
        GameData.instance.dailyRewardClaimedDic = new Dictionary<string, int>();
        GameData.instance.teamDic = new Dictionary<int, string>();
        GameData.instance.storyDic = new Dictionary<int, bool>();
        GameData.instance.killBossDic = new Dictionary<Monster.Type, bool>();
        GameData.instance.prototypeFamiliarDic = new Dictionary<string, int>();

        // Picked resources start empty; the collections exist from now on, so later Add calls on
        // them succeed.
        GameData.instance.pickedMoney = 0;
        GameData.instance.pickedGems = 0;
        GameData.instance.pickedMaterials = new Dictionary<ItemMaterial.Type, int>();
        GameData.instance.pickedItems = new List<Item>();
        GameData.instance.pickedRecipes = new List<Recipe>();
        
        
        //還原原始配置資料
        GameData.instance.bFullVersion = bOrgFullVersion;
        // These are written back after all the defaults above so the kept settings are not
        // overwritten.
        GameData.instance.bDeveloperMode = bOrgDevMode;
        GameData.instance.bShowTip = bOrgShowTip;
        GameData.instance.sfxVolume = orgSfxVolume;
        GameData.instance.bgmVolume = orgBgmVolume;
        GameData.instance.languageIndex = orgLanguageIndex;
        GameData.instance.overallElapsedTime = orgOverallElapsedTime;
        
        // Three products fill the market limit of 3 that updateMaterialProducts keeps. This must
        // come after playerData is set, because generateMaterialProduct reads the player's level.
        for(int i = 0; i < 3; i++) {
            GameData.instance.generateMaterialProduct();
        }
        
        // increaseToolLevel adds a missing tool at level 1, so each of these four starts at level
        // 1, and the Depository therefore gives a storage capacity of 10.
        GameData.instance.increaseToolLevel(BossItem.Type.Axe);
        GameData.instance.increaseToolLevel(BossItem.Type.Pickaxe);
        GameData.instance.increaseToolLevel(BossItem.Type.Glove);
        GameData.instance.increaseToolLevel(BossItem.Type.Depository);
        
        // The four starting equipment types count as already seen at level 1; for example a type
        // with value 3 would be stored as 3001.
        GameData.instance.setEquipmentTypeAsViewed(Equipment.Type.WeaponRack, 1);
        GameData.instance.setEquipmentTypeAsViewed(Equipment.Type.ArmorRack, 1);
        GameData.instance.setEquipmentTypeAsViewed(Equipment.Type.PotionRack, 1);
        GameData.instance.setEquipmentTypeAsViewed(Equipment.Type.CheckoutCounter, 1);
        
        //Initial unlocked creature types
        GameData.instance.unlockedCreatureTypes.Add(Monster.Type.Orc, 1);
        
        // Casts 1 to 8 to Weapon.Type, so the first eight weapon types are learned at level 1.
        for(int i = 0; i < 8; i++) {
            Weapon.Type type = (Weapon.Type)(1 + i);
            GameData.instance.learnWeaponPrototype(type, 1);
        }
        
        // The first eight armor types are learned at level 1 in the same way.
        for(int i = 0; i < 8; i++) {
            Armor.Type type = (Armor.Type)(1 + i);
            GameData.instance.learnArmorPrototype(type, 1);
        }
        
        // Only these two potion types start learned.
        GameData.instance.learnPotionPrototype(Potion.Type.Red, 1);
        GameData.instance.learnPotionPrototype(Potion.Type.Blue, 1);
        
        // Land 1 is the starting unlocked land in the list; unlockedLandIndex stays 0.
        GameData.instance.addUnlockedLandIndex(1);
        
        // Fills the tavern with its first three monsters.
        GameData.instance.generateTavernMonsters();
        
        
        // Runs after the prototypes above are learned, so the new game starts with weapon_master
        // 8, armor_master 8 and potion_master 2.
        GameData.instance.checkPrototypeAchievements();
        
        
        // The second init applies the locale for the restored languageIndex and initialises the
        // new player and tavern monsters, which did not exist at the first call.
        GameData.instance.init();
        // Stays true until save writes the file; the file written by that save still stores true,
        // because save serializes before it clears the flag.
        GameData.instance.bNewGame = true;
    }//End of - reset
    
    
    /// <summary>
    /// Called after fields are filled by reset or load. It sets the locale from languageIndex, runs
    /// init on the player, tavern monsters, customers, dead customers and equipment while skipping
    /// null lists, and then clears picked-up resources. Because load calls it right after
    /// parseJSON, the picked values read from a save are zero after loading.
    /// </summary>
    public void init() {
        GameData.instance.initLocale();
        
        if(this.playerData != null) {
            this.playerData.init();
        }
        if(this.tavernMonsters != null) {
            foreach(Monster m in this.tavernMonsters) {
                m.init();
            }
        }
        if(this.customers != null) {
            foreach(Monster m in this.customers) {
                m.init();
            }
        }
        if(this.deadCustomers != null) {
            foreach(Monster m in this.deadCustomers) {
                m.init();
            }
        }
        if(this.equipments != null) {
            foreach(Equipment eq in this.equipments) {
                eq.init();
            }
        }
        clearPickedResource();
    }//End of - init
    
    
    /// <summary>
    /// Always sets a full promotion of 180 time units and 3 waves, replacing any promotion already
    /// running.
    /// </summary>
    public void startPromotion() {
        this.remainPromotionTime = 180;
        this.remainPromotionMonsterWaves = 3;
    }//End of - startPromotion
    
    
    /// <summary>
    /// Adds one market product whose material tier follows the player's level in steps of ten.
    /// </summary>
    public void generateMaterialProduct() {
        int playerLevel = this.playerData.level;
        //@Update - 級數分為10級，一百等
        int categoryLevel = playerLevel / 10;
        
        
        // randomInt(100) % 4 picks one of the four base material types.
        ItemMaterial.Type type = ItemMaterial.Type.Unknown;
        int rand = Utils.randomInt(100);
        switch(rand % 4) {
            case 0:
                type = ItemMaterial.Type.Wood_1;
                break;
            case 1:
                type = ItemMaterial.Type.Ore_1;
                break;
            case 2:
                type = ItemMaterial.Type.Herb_1;
                break;
            case 3:
                type = ItemMaterial.Type.CrystalRed;
                break;
        }//End of - switch
        
        int number = 0;
        
        // Types below 400 get a tier offset close to the player's tier. At player level 25,
        // categoryLevel is 2, the range is 1 to 3, clamped to 0..9, and the chosen level is added
        // to the base type's value. The amount comes from randomIntWithin(50, 100).
        if((int)type < 400) {
            //正負一個等級
            int lowRange = categoryLevel - 1;
            int upperRange = categoryLevel + 1;
            if(lowRange < 0) {
                lowRange = 0;
            }
            //@Update - 級數分為10級
            if(upperRange > 9) {
                upperRange = 9;
            }
            
            int level = Utils.randomIntWithin(lowRange, upperRange);
            type = type + level;//生成等級不一定
            
            number = Utils.randomIntWithin(50, 100);//生成數量為50-100
            
        }else {
            //Special category
            int rand2 = Utils.randomInt(21);
            // Other base types get an offset from Utils.randomInt(21). Their amount is
            // randomIntWithin(2, 5) doubled, so it is always even.
            type = type + rand2;
            
            number = Utils.randomIntWithin(2, 5) * 2;//生成數量為2-10偶數
        }
        
        MaterialProduct product = MaterialProduct.getInstance(type, number);
        this.materialProducts.Add(product);
    }//End of - generateMaterialProduct
    
    
    /// <summary>
    /// Removes expired products, then adds one product for each full 7200 seconds since the anchor,
    /// limited to the free places below 3.
    /// </summary>
    public void updateMaterialProducts() {
        //clear all expired materials
        List<MaterialProduct> removeList = new List<MaterialProduct>();
        // Expired products are collected first and removed in a second loop, because removing from
        // a List during a foreach over it throws InvalidOperationException.
        foreach(MaterialProduct p in this.materialProducts) {
            int remain = p.getRemainTime();
            if(remain < 0) {
                removeList.Add(p);
            }
        }
        
        foreach(MaterialProduct p in removeList) {
            this.removeMaterialProduct(p);
        }
        
        // Example: 15000 seconds gives count 2; the anchor moves forward 14400 seconds, so the
        // remaining 600 count toward the next product.
        int elapsedTime = this.getElapsedSecondsFromLastGenerateMaterialProductTime();
        int count = elapsedTime / 7200;
        
        // More than three blocks can never all be used, so the anchor is set to now instead of
        // advanced.
        if(count > 3) {
            this.resetGenerateMaterialProductTime(-1);
        }else {
            int reduceTime = 7200 * count;
            this.resetGenerateMaterialProductTime(reduceTime);
        }
        
        // Example: with 2 products left, availableSpace is 1 and a count of 2 becomes 1. The
        // anchor has already moved by the full count, so the extra block is not kept. The limit is
        // applied only while availableSpace is zero or more.
        int remainSpace = this.materialProducts.Count;
        int availableSpace = 3 - remainSpace;
        
        if(count > availableSpace && (availableSpace >= 0)) {
            count = availableSpace;
        }
        
        for(int i = 0; i < count; i++) {
            this.generateMaterialProduct();
        }
    }//End of - updateMaterialProducts
    
    
    public void clearMaterialProducts() {
        this.materialProducts.Clear();
    }//End of - clearMaterialProducts
    
    
    public void removeMaterialProduct(MaterialProduct p) {
        this.materialProducts.Remove(p);
    }//End of - removeMaterialProduct
    
    
    /// <summary>
    /// Adds one reward video for each full 3600 seconds since the anchor, up to a total of 6.
    /// </summary>
    public void updateRewardVideos() {
        int elapsedTime = this.getElapsedSecondsFromLastGenerateRewardVideoTime();
        int count = elapsedTime / 3600;
        // A negative count means the anchor lies in the future; nothing changes and a warning is
        // logged.
        if(count < 0) {
            Utils.logWarning("the reward video count is less than zero. lastGenerateRewardVideoTime: " + Utils.getTimestamp(this.lastGenerateRewardVideoTime));
            return;
        }
        
        // Example: 7300 seconds gives count 2 and moves the anchor forward 7200. With
        // remainRewardVideo at 5, only 1 is added, bringing it to 6.
        int reduceTime = 3600 * count;
        this.resetGenerateRewardVideoTime(reduceTime);
        
        int remainSpace = 6 - this.remainRewardVideo;
        if(count > remainSpace) {
            count = remainSpace;
        }
        this.remainRewardVideo += count;
        
        // Once the limit is reached, the anchor is set to now, so time spent at the limit does not
        // build up.
        if(this.remainRewardVideo >= 6) {
            this.resetGenerateRewardVideoTime(-1);
        }
    }//End of - updateRewardVideos
    
    
    /// <summary>
    /// 取得客戶討伐單目標數量
    /// </summary>
    public int getNewQuestCount() {
        // Works out how many quests can be added and moves the quest anchor, but does not add any
        // quests itself. The caller adds them with addQuest.
        int elapsedTime = this.getElapsedSecondsFromLastGenerateQuestTime();
        int count = elapsedTime / 14400;
        int reduceTime = 14400 * count;
        this.resetGenerateQuestTime(reduceTime);
        
        // Example: 30000 seconds gives count 2 and moves the anchor 28800; with 3 quests held,
        // only 1 place is free, so 1 is returned.
        int remainSpace = 4 - this.quests.Count;
        if(count > remainSpace) {
            count = remainSpace;
        }
        
        // While four quests are held, the anchor is set to now, so no time builds up toward extra
        // quests.
        if(this.quests.Count >= 4) {
            this.resetGenerateQuestTime(-1);
        }
        
        return count;
    }//End of - getNewQuestCount
    
    
    public Vector2 getMapCenter() {
        return new Vector2(this.mapCenterX, this.mapCenterY);
    }//End of - getMapCenter
    
    
    public void setMapCenter(Vector2 pos) {
        this.mapCenterX = pos.x;
        this.mapCenterY = pos.y;
    }//End of - setMapCenter
    
    
    /// <summary>
    /// 取得可購買的材料清單
    /// </summary>
    public List<MaterialProduct> getMaterialProducts() {
        return this.materialProducts;
    }//End of - getMaterialProducts
    
    
    /// <summary>
    /// The limit of 10 is also the one addGarbage enforces.
    /// </summary>
    public bool isAbleToPutMoreGarbage() {
        return this.garbages.Count < 10;
    }//End of - isAbleToPutMoreGarbage
    
    
    /// <summary>
    /// Capacity follows the Depository tool level; a missing tool has level 0 and therefore
    /// capacity 0.
    /// </summary>
    public int getDepositoryCapacity() {
        int level = this.getToolLevel(BossItem.Type.Depository);
        return GameData.getDepositoryCapacity(level);
    }//End of - getDepositoryCapacity
    
    /// <summary>
    /// Ten places per level, so level 3 gives 30.
    /// </summary>
    public static int getDepositoryCapacity(int level) {
        int base_capacity = 10;
        int result = level * base_capacity;
        return result;
    }//End of - getDepositoryCapacity
    
    /// <summary>
    /// Requires a free place strictly; with capacity 10 and 10 stored items it returns false.
    /// </summary>
    public bool isAbleToPutStashItem() {
        int capacity = this.getDepositoryCapacity();
        int used = this.stashItems.Count;
        
        GameData.log("########## capacity: " + capacity + ", usage: " + used);
        return capacity > used;
    }//End of - isAbleToPutStashItem
    
    
    /// <summary>
    /// No capacity check here, so call isAbleToPutStashItem first.
    /// </summary>
    public void addStashItem(Item it) {
        this.stashItems.Add(it);
    }//End of - addStashItem
    
    
    /// <summary>
    /// 請務必先檢查是否有已存在
    /// </summary>
    public void removeStashItem(Item it) {
        this.stashItems.Remove(it);
    }//End of - removeStashItem
    
    
    public void clearStashItems() {
        this.stashItems.Clear();
    }//End of - clearStashItems
    
    
    public List<Item> getStashItems() {
        return this.stashItems;
    }//End of - getStashItems
    
    
    public void addLostItem(Item it) {
        this.lostItems.Add(it);
    }//End of - addLostItem
    
    public void removeLostItem(Item it) {
        this.lostItems.Remove(it);
    }//End of - removeLostItem
    
    public List<Item> getLostItems() {
        return this.lostItems;
    }//End of - getLostItems
    
    
    /// <summary>
    /// Repeated amounts are allowed and stored as separate entries.
    /// </summary>
    public void addLostGold(int number) {
        this.lostGolds.Add(number);
    }//End of - addLostGold
    
    public void removeLostGold(int number) {
        this.lostGolds.Remove(number);
    }//End of - removeLostGold
    
    public List<int> getLostGolds() {
        return this.lostGolds;
    }//End of - getLostGolds
    
    
    /// <summary>
    /// Stored as the enum's int value so the list can be written as a JSON array of numbers.
    /// </summary>
    public void addLostMaterial(ItemMaterial.Type matType) {
        this.lostMaterials.Add((int)matType);
    }//End of - addLostMaterial
    
    public void removeLostMaterial(ItemMaterial.Type matTyp) {
        this.lostMaterials.Remove((int)matTyp);
    }//End of - removeLostMaterial
    
    /// <summary>
    /// Returns a new converted list, so changes to the result do not reach lostMaterials. Most
    /// other getters in this class return the stored collection itself.
    /// </summary>
    public List<ItemMaterial.Type> getLostMaterials() {
        List<ItemMaterial.Type> result = this.lostMaterials.ConvertAll(x => (ItemMaterial.Type)x);
        return result;
    }//End of - getLostMaterials
    
    
    /// <summary>
    /// Returns false and logs when 10 garbages are already stored; the garbage is then not added.
    /// </summary>
    public bool addGarbage(Garbage g) {
        if(this.isAbleToPutMoreGarbage()) {
            this.garbages.Add(g);
            return true;
        }
        Utils.log("garbages number exceeds the maximum: " + 10);
        return false;
    }//End of - addGarbage
    
    
    public void removeGarbage(Garbage g) {
        this.garbages.Remove(g);
    }//End of - removeGarbage
    
    
    public List<Garbage> getGarbages() {
        return this.garbages;
    }//End of - getGarbages
    
    
    public void clearGarbages() {
        this.garbages.Clear();
    }//End of - clearGarbages
    
    
    /// <summary>
    /// A non-negative argument moves the anchor forward by that many seconds, keeping any time
    /// already built up past them. A negative argument sets the anchor to now. The other reset
    /// helpers below follow the same rule for their own anchors.
    /// </summary>
    public void resetGenerateGarbageTime(int seconds) {
        if(seconds >= 0) {
            TimeSpan ts = TimeSpan.FromSeconds(seconds);
            this.lastGenerateGarbageTime = this.lastGenerateGarbageTime.Add(ts);
        }else {//重置為現在
            this.lastGenerateGarbageTime = Utils.getNowDate();
        }
    }//End of - resetGenerateGarbageTime
    
    
    /// <summary>
    /// Called by updateMaterialProducts with whole 7200-second blocks, or with -1 to restart.
    /// </summary>
    void resetGenerateMaterialProductTime(int seconds) {
        if(seconds >= 0) {
            TimeSpan ts = TimeSpan.FromSeconds(seconds);
            this.lastGenerateMaterialProductTime = this.lastGenerateMaterialProductTime.Add(ts);
        }else {//重置為現在
            this.lastGenerateMaterialProductTime = Utils.getNowDate();
        }
    }//End of - resetGenerateMaterialProductTime
    
    
    /// <summary>
    /// Called by updateRewardVideos with whole hours, or with -1 once the limit is reached.
    /// </summary>
    void resetGenerateRewardVideoTime(int seconds) {
        if(seconds >= 0) {
            TimeSpan ts = TimeSpan.FromSeconds(seconds);
            this.lastGenerateRewardVideoTime = this.lastGenerateRewardVideoTime.Add(ts);
        }else {//重置為現在
            this.lastGenerateRewardVideoTime = Utils.getNowDate();
        }
    }//End of - resetGenerateRewardVideoTime
    
    
    /// <summary>
    /// Called by getNewQuestCount with whole 14400-second blocks, or with -1 while quests are full.
    /// </summary>
    void resetGenerateQuestTime(int seconds) {
        if(seconds >= 0) {
            TimeSpan ts = TimeSpan.FromSeconds(seconds);
            this.lastGenerateQuestTime = this.lastGenerateQuestTime.Add(ts);
        }else {//重置為現在
            this.lastGenerateQuestTime = Utils.getNowDate();
        }
    }//End of - resetGenerateQuestTime
    
    
    /// <summary>
    /// Called by checkLastRefreshTavernTime with 14400, or with -1 after a long gap.
    /// </summary>
    void resetRefreshTavernTime(int seconds) {
        if(seconds >= 0) {
            TimeSpan ts = TimeSpan.FromSeconds(seconds);
            this.lastRefreshTavernTime = this.lastRefreshTavernTime.Add(ts);
        }else {//重置為現在
            this.lastRefreshTavernTime = Utils.getNowDate();
        }
    }//End of - resetRefreshTavernTime
    
    /// <summary>
    /// Without an argument it defaults to -1, which sets the anchor to now.
    /// </summary>
    void resetLastLoginTime(int seconds = -1) {
        if(seconds >= 0) {
            TimeSpan ts = TimeSpan.FromSeconds(seconds);
            this.lastLoginTime = this.lastLoginTime.Add(ts);
        }else {//重置為現在
            this.lastLoginTime = Utils.getNowDate();
        }
    }//End of - resetLastLoginTime
    
    /// <summary>
    /// resetDailyReward and checkDailyReward pass either -1 or 86400 seconds here.
    /// </summary>
    void resetLastSerialLoginTime(int seconds = -1) {
        if(seconds >= 0) {
            TimeSpan ts = TimeSpan.FromSeconds(seconds);
            this.lastSerialLoginTime = this.lastSerialLoginTime.Add(ts);
        }else {//重置為現在
            this.lastSerialLoginTime = Utils.getNowDate();
        }
    }//End of - resetLastSerialLoginTime
    
    
    /// <summary>
    /// checkEvent and clearEvent call this without an argument, so the anchor is set to now.
    /// </summary>
    void resetLastGenerateEventTime(int seconds = -1) {
        if(seconds >= 0) {
            TimeSpan ts = TimeSpan.FromSeconds(seconds);
            this.lastGenerateEventTime = this.lastGenerateEventTime.Add(ts);
        }else {//重置為現在
            this.lastGenerateEventTime = Utils.getNowDate();
        }
    }//End of - resetLastGenerateEventTime
    
    
    /// <summary>
    /// checkStamina passes the consumed seconds, or no argument after a long gap.
    /// </summary>
    void resetLastGenerateStaminaTime(int seconds = -1) {
        if(seconds >= 0) {
            TimeSpan ts = TimeSpan.FromSeconds(seconds);
            this.lastGenerateStaminaTime = this.lastGenerateStaminaTime.Add(ts);
        }else {//重置為現在
            this.lastGenerateStaminaTime = Utils.getNowDate();
        }
    }//End of - resetLastGenerateStaminaTime
    
    
    /// <summary>
    /// More than 86400 seconds since the last check breaks the login streak, because
    /// resetDailyReward sets the days to 0, restarts the streak anchor and clears claims. The login
    /// time is then set to now in every case.
    /// </summary>
    public void checkLastLoginTime() {
        int elapsedTime = this.getElapsedSecondsFromLastLoginTime();
        if(elapsedTime > 86400) {
            this.resetDailyReward();
        }
        this.resetLastLoginTime();
    }//End of - checkLastLoginTime
    
    /// <summary>
    /// Each full 180 seconds gives one stamina point. Example: 1000 seconds gives 5 points and
    /// moves the anchor 900 seconds, keeping 100.
    /// </summary>
    public void checkStamina() {
        int elapsedTime = this.getElapsedLastGenerateStaminaTime();
        int addTimeValue = 180;
        int amount = elapsedTime / addTimeValue;
        if(amount > 0) {
            this.increaseStamina(amount);
            // Over 100 points already fill the 100 limit, so the anchor is set to now instead of
            // keeping the leftover time.
            if(amount > 100) {
                this.resetLastGenerateStaminaTime();
            }else {
                int reduceTime = amount * addTimeValue;
                this.resetLastGenerateStaminaTime(reduceTime);
            }
        }
    }//End of - checkStamina
    
    
    /// <summary>
    /// With the defaults the streak starts at 0 days from now. checkDailyReward passes 1 and 86400
    /// instead, to start day 1 one day after the old anchor. Claims are cleared in both cases.
    /// </summary>
    public void resetDailyReward(int days = 0, int seconds = -1) {
        this.serialLoginDays = days;
        this.resetLastSerialLoginTime(seconds);
        this.dailyRewardClaimedDic.Clear();
    }//End of - resetDailyReward
    
    /// <summary>
    /// Moves the streak forward at most one day per call once more than a day has passed since the
    /// anchor, then reports whether any day reached so far is still unclaimed.
    /// </summary>
    public bool checkDailyReward() {
        bool result = false;
        
        int elapsedTime = this.getElapsedSecondsFromLastSerialLoginTime();
        GameData.log("[check daily reward] elapsedTime: " + elapsedTime);
        int immutableValue = 86400;
        // Only one day is added per call, even if several days have passed since the anchor.
        if(elapsedTime > immutableValue) {
            this.serialLoginDays ++;
            // Going past day 7 starts over at day 1 with all claims cleared.
            if(this.serialLoginDays > 7) {
                this.resetDailyReward(1, immutableValue);
            }else {
                this.resetLastSerialLoginTime(immutableValue);
            }
        }
        
        // Example: serialLoginDays 3 with days 1 and 2 claimed returns true, because day 3 is not
        // claimed. Days above serialLoginDays are never counted.
        for(int i = 0; i < 7; i++) {
            int day = i + 1;
            bool bClaimed = this.getDailyRewardClaimed(day);
            if(!bClaimed && day <= this.serialLoginDays) {
                result = true;
                break;
            }
        }//End of - for loop
        return result;
    }//End of - checkDailyReward
    
    public Dictionary<string, int> getDailyRewardClaimedDic() {
        return this.dailyRewardClaimedDic;
    }//End of - getDailyRewardClaimedDic
    
    
    /// <summary>
    /// Clears an expired event, then offers a new GameEvent when none is active and 7200 seconds
    /// have passed, or whenever bForceGenerate is true.
    /// </summary>
    public GameEvent checkEvent(bool bForceGenerate = false) {
        if(this.eventData != null) {
            // A positive elapsed count since endTime means the end time has passed, so the event
            // is logged as expired and cleared through clearEvent.
            int remainTime = Utils.getElapsedSeconds(this.eventData.endTime);
            if(remainTime > 0) {
                GameData.log("event has expired!");
                this.clearEvent();
            }
        }
        
        // With bForceGenerate, a new event is offered even while one is active and even if the
        // interval has not passed.
        if(this.eventData == null || bForceGenerate) {
            int elapsedTime = this.getElapsedLastGenerateEventTime();
            GameData.log("[check event] elapsedTime: " + elapsedTime);
            int immutableValue = 7200;
            if(elapsedTime > immutableValue || bForceGenerate) {
                this.resetLastGenerateEventTime();
                // The new event is returned but not stored here; eventData stays as it was until
                // the caller passes it to setEvent.
                return GameEvent.getInstance();
            }
        }
        return null;
    }//End of - checkEvent
    
    
    /// <summary>
    /// Also sets the event anchor to now, so the next event that is not forced waits a full 7200
    /// seconds.
    /// </summary>
    public void clearEvent() {
        this.eventData = null;
        this.resetLastGenerateEventTime();
    }//End of - clearEvent
    
    public GameEvent getEvent() {
        return this.eventData;
    }//End of - getEvent
    
    public void setEvent(GameEvent ev) {
        this.eventData = ev;
    }//End of - setEvent
    
    
    /// <summary>
    /// These getters each pass one anchor to Utils.getElapsedSeconds; the timer methods above
    /// divide the result by their interval in seconds.
    /// </summary>
    public int getElapsedSecondsFromLastGenerateGarbageTime() {
        return Utils.getElapsedSeconds(this.lastGenerateGarbageTime);
    }//End of - getElapsedSecondsFromLastGenerateGarbageTime
    
    
    public int getElapsedSecondsFromLastGenerateMaterialProductTime() {
        return Utils.getElapsedSeconds(this.lastGenerateMaterialProductTime);
    }//End of - getElapsedSecondsFromLastGenerateMaterialProductTime
    
    
    public int getElapsedSecondsFromLastGenerateRewardVideoTime() {
        return Utils.getElapsedSeconds(this.lastGenerateRewardVideoTime);
    }//End of - getElapsedSecondsFromLastGenerateRewardVideoTime
    
    
    /// <summary>
    /// 取得由按下刷新鈕到現在為止的時間(秒)差異
    /// </summary>
    public int getElapsedSecondsFromLastGenerateQuestTime() {
        return Utils.getElapsedSeconds(this.lastGenerateQuestTime);
    }//End of - getElapsedSecondsFromLastGenerateQuestTime
    
    
    /// <summary>
    /// 取得由按下刷新鈕到現在為止的時間(秒)差異
    /// </summary>
    public int getElapsedSecondsFromLastRefreshTavernTime() {
        return Utils.getElapsedSeconds(this.lastRefreshTavernTime);
    }//End of - getElapsedSecondsFromLastRefreshTavernTime
    
    
    public int getElapsedSecondsFromLastLoginTime() {
        return Utils.getElapsedSeconds(this.lastLoginTime);
    }//End of - getElapsedSecondsFromLastLoginTime
    
    
    public int getElapsedSecondsFromLastSerialLoginTime() {
        return Utils.getElapsedSeconds(this.lastSerialLoginTime);
    }//End of - getElapsedSecondsFromLastSerialLoginTime
    
    
    public int getElapsedLastGenerateEventTime() {
        return Utils.getElapsedSeconds(this.lastGenerateEventTime);
    }//End of - getElapsedLastGenerateEventTime
    
    
    public int getElapsedLastGenerateStaminaTime() {
        return Utils.getElapsedSeconds(this.lastGenerateStaminaTime);
    }//End of - getElapsedLastGenerateStaminaTime
    
    
    /// <summary>
    /// Depends only on the remaining time; remaining waves are not checked.
    /// </summary>
    public bool isInPromotion() {
        return this.remainPromotionTime > 0;
    }
    
    public void increaseSkillPoints() {
        this.skillPoints ++;
    }//End of - increaseSkillPoints
    
    /// <summary>
    /// Does nothing at zero, so the value never goes negative through this method.
    /// </summary>
    public void decreaseSkillPoints() {
        if(this.skillPoints > 0) {
            this.skillPoints --;
        }
    }//End of - decreaseSkillPoints
    
    public void setSkillPoints(int val) {
        this.skillPoints = val;
    }//End of - setSkillPoints
    
    public int getSkillPoints() {
        return this.skillPoints;
    }//End of - getSkillPoints
    
    
    //
    // Picked-up resources
    //
    public void clearPickedResource() {
        // init calls this for every reset and load, so it runs while the picked collections may
        // still be null; the clear helpers it calls check for that.
        this.pickedMoney = 0;
        this.pickedGems = 0;
        this.clearPickedMaterials();
        this.clearPickedItems();
        this.clearPickedRecipes();
    }//End of - clearPickedResource
    
    public void decreasePickedResource() {
        // Keeps 40 percent of gathered money, gems and materials and drops all gathered items and
        // recipes.
        float factor = 0.4f;
        this.setPickedMoneyWithFactor(factor);
        this.setPickedGemsWithFactor(factor);
        this.setPickedMaterialsWithFactor(factor);
        this.clearPickedItems();
        this.clearPickedRecipes();
    }//End of - decreasePickedResource
    
    public void increasePickedMoney(int val) {
        this.pickedMoney += val;
    }//End of - increasePickedMoney
    
    /// <summary>
    /// Rounded with Mathf.RoundToInt; for example, 7 money becomes RoundToInt(2.8), which is 3.
    /// Values of zero or less are left as they are.
    /// </summary>
    public void setPickedMoneyWithFactor(float factor) {
        if(this.pickedMoney > 0) {
            this.pickedMoney = Mathf.RoundToInt(this.pickedMoney * factor);
        }
    }//End of - setPickedMoneyWithFactor
    
    public int getPickedMoney() {
        return this.pickedMoney;
    }//End of - getPickedMoney
    
    
    public void increasePickedGems(int val) {
        this.pickedGems += val;
    }//End of - increasePickedGems
    
    /// <summary>
    /// Uses the same 40 percent rounding as the money.
    /// </summary>
    public void setPickedGemsWithFactor(float factor) {
        if(this.pickedGems > 0) {
            this.pickedGems = Mathf.RoundToInt(this.pickedGems * factor);
        }
    }//End of - setPickedGemsWithFactor
    
    public int getPickedGems() {
        return this.pickedGems;
    }//End of - getPickedGems
    
    
    /// <summary>
    /// Adds to an existing amount or creates the entry.
    /// </summary>
    public void increasePickedMaterial(ItemMaterial.Type type, int amount) {
        if(this.pickedMaterials.ContainsKey(type)) {
            this.pickedMaterials[type] += amount;
        }else {
            this.pickedMaterials.Add(type, amount);
        }
    }//End of - increasePickedMaterial
    
    
    public Dictionary<ItemMaterial.Type, int> getPickedMaterials() {
        return this.pickedMaterials;
    }//End of - getPickedMaterials
    
    /// <summary>
    /// Checked for null because init can call this on a fresh instance before the dictionary
    /// exists.
    /// </summary>
    public void clearPickedMaterials() {
        if(this.pickedMaterials != null) {
            this.pickedMaterials.Clear();
        }
    }//End of - clearPickedMaterials
    
    /// <summary>
    /// The keys are copied into a list first, because the loop removes or changes entries and a
    /// Dictionary cannot be changed while its own keys are being enumerated.
    /// </summary>
    public void setPickedMaterialsWithFactor(float factor) {
        List<ItemMaterial.Type> keyList = this.pickedMaterials.Keys.ToList();
        for(int i = 0; i < keyList.Count; i++) {
            ItemMaterial.Type type = keyList[i];
            int value = this.pickedMaterials[type];
            
            // Example: 1 unit becomes RoundToInt(0.4), which is 0, so the key is removed; 10 units
            // become 4.
            if(value > 0) {
                value = Mathf.RoundToInt(value * factor);
                
                if(value == 0) {
                    this.pickedMaterials.Remove(type);
                }else {
                    this.pickedMaterials[type] = value;
                }
            }
        }//End of - for loop
    }//End of - setPickedMaterialsWithFactor
    
    
    /// <summary>
    /// Adds without a null check, so the list must already exist, as it does after reset or
    /// parseJSON.
    /// </summary>
    public void addPickedItem(Item item) {
        this.pickedItems.Add(item);
    }//End of - addPickedItem
    
    public List<Item> getPickedItems() {
        return this.pickedItems;
    }//End of - getPickedItems
    
    public void clearPickedItems() {
        if(this.pickedItems != null) {
            this.pickedItems.Clear();
        }
    }//End of - clearPickedItems
    
    
    /// <summary>
    /// Adds without a null check, like addPickedItem.
    /// </summary>
    public void increasePickedRecipe(Recipe rp) {
        this.pickedRecipes.Add(rp);
    }//End of - increasePickedRecipe
    
    public List<Recipe> getPickedRecipes() {
        return this.pickedRecipes;
    }//End of - getPickedRecipes
    
    public void clearPickedRecipes() {
        if(this.pickedRecipes != null) {
            this.pickedRecipes.Clear();
        }
    }//End of - clearPickedRecipes
    //--[End of Picked-up resources]--
    //
    
    
    public static string getSavedGameDirPath() {
        // Every save file lives in this one folder, so getLatestFile compares manual and automatic
        // saves together.
        string path = Application.persistentDataPath + "/SavedGames/";
        return path;
    }//End of - getSavedGameDirPath
    
    
    public static string getManualSaveFilePath() {
        string path = GameData.getSavedGameDirPath() + "Data_ManualSave.gd";
        return path;
    }//End of - getManualSaveFilePath
    
    public static string getAutoSaveFilePath() {
        string path = GameData.getSavedGameDirPath() + "Data_AutoSave.gd";
        return path;
    }//End of - getAutoSaveFilePath
    
    
    /// <summary>
    /// Returns null when the folder does not exist, and an empty array when it holds no files.
    /// </summary>
    public static FileInfo[] getFileList() {
        string path = GameData.getSavedGameDirPath();
        DirectoryInfo dir = new DirectoryInfo(path);
        if(dir != null && dir.Exists) {
            FileInfo[] list = dir.GetFiles();
            
            Utils.log("===============[" + path + "]================");
            foreach(FileInfo fi in list) {
                Utils.log("file name: " + fi.Name + ", createdTime: " + fi.CreationTime);
            }//End of - foreach
            
            return list;
        }else {
            Utils.logWarning("the directory is not existed!");
        }
        return null;
    }//End of - getFileList
    
    
    /// <summary>
    /// Returns the file with the newest creation time, or null when there is no folder or no file.
    /// </summary>
    public static FileInfo getLatestFile() {
        FileInfo[] list = GameData.getFileList();
        if(list != null) {
            FileInfo latestFi = null;
            // Starts at the default DateTime, the earliest possible value, so any real creation
            // time is later.
            System.DateTime latestCreateDate = new DateTime();
            //find the latest created file
            Utils.log("===============================");
            foreach(FileInfo fi in list) {
                // Only a strictly later time replaces the current choice, so among files with the
                // same time the first one listed wins.
                if(latestCreateDate.CompareTo(fi.CreationTime) < 0) {
                    latestFi = fi;
                    latestCreateDate = fi.CreationTime;
                    Utils.log(">>> get a latest file: " + fi.Name);
                }
            }
            return latestFi;
        }//End of - if(list != null)
        
        return null;
    }//End of - getLatestFile
    
    
    /// <summary>
    /// Writes the current instance as JSON, to the automatic save path unless another path is
    /// given. Any exception is logged and not rethrown, so callers cannot tell whether the write
    /// succeeded.
    /// </summary>
    public static void save(string filePath = null) {
        try{
            if(GameData.instance != null) {
                {
                    //create directory
                    string path = GameData.getSavedGameDirPath();
                    // Creates the save folder the first time, before writing into it.
                    DirectoryInfo dir = new DirectoryInfo(path);
                    if(dir != null && !dir.Exists) {
                        dir.Create();
                    }
                }
                
                if(filePath == null) {
                    filePath = GameData.getAutoSaveFilePath();
                }
                
                // Serialized before bNewGame is cleared below, so the written file keeps the
                // flag's earlier value.
                string dataTxt = GameData.instance.toJSON().ToJson();
                Utils.writeFile(filePath, dataTxt);
                
                GameData.instance.bNewGame = false;
            }else {
                Utils.logWarning("there is no instance existed! can't save data...");
            }
            
            
        }catch(Exception e) {
            Utils.logWarning("get an exception: " + e);
        }
    }//End of - save
    
    
    /// <summary>
    /// Forces a reload from the manual save even when an instance exists. If that file is missing,
    /// load falls back to reset, which keeps the current settings.
    /// </summary>
    public static GameData loadManualSavedData() {
        string filePath = GameData.getManualSaveFilePath();
        return GameData.load(filePath, true);
    }//End of - loadManualSavedData
    
    
    /// <summary>
    /// Does nothing unless there is no instance or bForce is true, and returns whatever instance
    /// exists at the end. Without a path it uses the newest file in the save folder.
    /// </summary>
    public static GameData load(string filePath = null, bool bForce = false) {
        if(GameData.instance == null || bForce) {
            try{
                FileInfo latestFile = null;
                if(filePath == null) {
                    latestFile = GameData.getLatestFile();
                    if(latestFile != null) {
                        Utils.log(">>> the latest file: " + latestFile.Name);
                        filePath = latestFile.FullName;
                    }else {
                        Utils.logWarning("cannot find a latest file!");
                    }
                }
                
                // With no file found, filePath is still null; File.Exists returns false for null,
                // so this path also ends in reset.
                if(File.Exists(filePath)) {
                    long fileSize = Utils.getFileSize(filePath);
                    fileSize /= 1024;
                    string dataTxt = Utils.readFile(filePath);
                    
                    JsonData jsonData = LitJson.JsonMapper.ToObject(dataTxt);
                    // The previous instance is kept so it can be put back if parsing fails.
                    GameData prevInstance = GameData.instance;
                    GameData.instance = new GameData();
                    // parseJSON runs on an object already stored in instance, which init needs
                    // because it reaches the locale through GameData.instance.
                    if(GameData.instance.parseJSON(jsonData)) {
                        GameData.instance.init();
                    }else {
                        Utils.logWarning("cannot parse the game data file!");
                        // A failed parse leaves the previous instance in place, which is still
                        // null when no game had been loaded.
                        GameData.instance = prevInstance;
                    }
                }else {
                    Utils.logWarning("cannot find the game data file!");
                    // A missing file starts a new game through reset.
                    GameData.reset();
                }
                
            }catch(Exception e) {
                Utils.logWarning("get an exception: " + e);
            }
        }else {
            Utils.log("the instance already exists!");
        }
        
        return GameData.instance;
    }//End of - load
    
    
    /// <summary>
    /// Deletes every save file and the folder, then sets instance to null so the next load starts
    /// fresh. Exceptions are logged and not rethrown.
    /// </summary>
    public static void clearSavedData() {
        try{
            Utils.log("clear game data...");
            string path = GameData.getSavedGameDirPath();
            DirectoryInfo dir = new DirectoryInfo(path);
            if(dir != null) {
                foreach(FileInfo fi in dir.GetFiles()) {
                    fi.Delete();
                }
                dir.Delete(true);
            }else {
                Utils.logWarning("cannot find the game data file!");
            }
            GameData.instance = null;
        }catch(Exception e) {
            Utils.logWarning("get an exception: " + e);
        }
    }//End of -clearSavedData
    
    
    /// <summary>
    /// Refreshes the tavern once 14400 seconds have passed since the anchor and returns true when
    /// it did.
    /// </summary>
    public bool checkLastRefreshTavernTime() {
        int elapsedTime = this.getElapsedSecondsFromLastRefreshTavernTime();
        
        int immutableValue = 14400;
        int remainTime = immutableValue - elapsedTime;
        // Example: 20000 seconds gives remainTime -5600, so the tavern is refreshed and the anchor
        // moves forward 14400, with 5600 seconds already counted toward the next refresh.
        if(remainTime <= 0) {
            this.generateTavernMonsters();
            
            // After more than two intervals, the anchor is set to now instead, so at most one
            // refresh is made up.
            if(remainTime < -immutableValue) {
                this.resetRefreshTavernTime(-1);
            }else {
                this.resetRefreshTavernTime(immutableValue);
            }
            return true;
        }
        return false;
    }//End of - checkLastRefreshTavernTime
    
    
    /// <summary>
    /// Replaces the whole tavern with 3 new monsters; at most one of them gets the random growth
    /// bonus.
    /// </summary>
    public void generateTavernMonsters() {
        this.tavernMonsters.Clear();
        // Set after the first bonus, which stops later monsters in this batch from rolling.
        bool bRand = false;
        for(int i = 0; i < 3; i++) {
            Monster m = GameManager.createNewMonsterData();
            if(!bRand) {
                //@Modify - 增加機率隨機出現高速的怪物，若已出現則不再出現高速個體
                int rand = Utils.randomInt(100);
                // A roll below 20 gives one random growth increase, and a roll below 5 gives a
                // second, so about 5 percent of rolls give two increases.
                if(rand < 20) {
                    m.increaseRandomGrowAttr();
                    if(rand < 5) {
                        //稀有個體
                        m.increaseRandomGrowAttr();
                    }
                    bRand = true;
                }
            }
            
            // Reapplies the monster's own level after the growth changes.
            m.assignLevel(m.level, true);//@Update - 級數分為10級，一百等
            this.tavernMonsters.Add(m);
        }
    }//End of - generateTavernMonsters
    
    
    public List<Monster> getTavernMonsters() {
        return this.tavernMonsters;
    }//End of - getTavernMonsters
    
    
    /// <summary>
    /// RemoveAt throws for an index outside the list, so callers must pass a valid index.
    /// </summary>
    public void removeTavernMonsterAt(int index) {
        this.tavernMonsters.RemoveAt(index);
    }//End of - removeTavernMonsterAt
    
    
    /// <summary>
    /// 重置所有客戶狀態
    /// </summary>
    public void resetAllCustomers() {
        // Restores every customer and also the player, which is not in the customers list.
        foreach(Monster m in this.customers) {
            m.restoreAttributesAndCondition(true);
        }
        
        this.playerData.restoreAttributesAndCondition(true);
    }//End of - resetAllCustomers
    
    
    /// <summary>
    /// A monster already in the list is refused, and so is any monster once 30 are stored.
    /// </summary>
    public bool isAbleToAddCustomer(Monster m) {
        return !this.customers.Contains(m) && (this.customers.Count < 30);
    }//End of - isAbleToAddCustomer
    
    
    /// <summary>
    /// 取得客戶
    /// </summary>
    public Monster getCustomerById(string guid) {
        // Linear search by guid; returns null when no customer matches.
        foreach(Monster m in this.customers) {
            if(m.guid.CompareTo(guid) == 0) {
                return m;
            }
        }//End of - foreach
        
        return null;
    }//End of - getCustomerById
    
    /// <summary>
    /// 加入新客戶
    /// </summary>
    public bool addCustomer(Monster m) {
        // Only objects for which isMonster(false) is true may become customers.
        if(m != null && m.isMonster(false)) {
            if(this.isAbleToAddCustomer(m)) {
                m.bCustomer = true;
                // New customers go to the front, so the list runs from newest to oldest.
                this.customers.Insert(0, m);
                return true;
            }else {
                Utils.log("the customer number reaches the maximum!");
            }
        }else {
            Utils.logWarning("the monster object is null or not a monster!");
        }
        return false;
    }//End of - addCustomer
    
    
    /// <summary>
    /// Clears bCustomer only when the monster was actually in the list.
    /// </summary>
    public bool removeCustomer(Monster m) {
        if(m != null && m.isMonster(false)) {
            if(this.customers.Remove(m)) {
                m.bCustomer = false;
                return true;
            }else {
                Utils.logWarning("the monster is not in the customer list.");
            }
        }else {
            Utils.logWarning("the monster object is null or not a monster!");
        }
        return false;
    }//End of - removeCustomer
    
    
    public void clearCustomers() {
        this.customers.Clear();
    }//End of - clearCustomers
    
    public void moveCustomerIndexToHead(Monster m) {
        if(m != null) {
            this.customers.Remove(m);
            this.customers.Insert(0, m);
        }else {
            Utils.logWarning("the monster object is null!");
        }
    }//End of - moveCustomerIndexToHead
    
    
    public List<Monster> getCustomers() {
        return this.customers;
    }//End of - getCustomers
    
    
    /// <summary>
    /// Returns a new list, so changes to it do not change customers.
    /// </summary>
    public List<Monster> getFavoriteCustomers() {
        List<Monster> result = new List<Monster>();
        foreach(Monster m in this.customers) {
            if(m.bFavorite) {
                result.Add(m);
            }
        }//End of - foreach
        return result;
    }//End of - getFavoriteCustomers
    
    
    /// <summary>
    /// 取得死亡客戶清單
    /// </summary>
    public List<Monster> getDeadCustomers() {
        return this.deadCustomers;
    }//End of - getDeadCustomers
    
    
    /// <summary>
    /// 加入死亡客戶
    /// </summary>
    public void addDeadCustomer(Monster m) {
        // Ignores null or repeated monsters and logs a warning.
        if(m != null && !this.deadCustomers.Contains(m)) {
            //最多只存放20筆
            int currCount = this.deadCustomers.Count;
            int maxCount = 20;
            // When 20 are stored, the last, oldest one is removed before the new one goes to the
            // front, so the count stays at 20.
            if(currCount >= maxCount) {
                //先移除最後一筆
                this.deadCustomers.RemoveAt(currCount - 1);
            }
            
            this.deadCustomers.Insert(0, m);
        }else {
            Utils.logWarning("the monster is null or already existed!");
        }
    }//End of - addDeadCustomer
    
    /// <summary>
    /// 刪除死亡客戶
    /// </summary>
    public void removeDeadCustomer(Monster m) {
        if(m != null) {
            this.deadCustomers.Remove(m);
        }else {
            Utils.logWarning("the monster object is null!");
        }
    }//End of - removeDeadCustomer
    
    
    /// <summary>
    /// 加入新裝置
    /// </summary>
    public void addEquipment(Equipment eq) {
        this.equipments.Add(eq);
    }//End of - addEquipment
    
    
    /// <summary>
    /// 移動設備到這個清單的最後一個項目
    /// </summary>
    public void moveEquipmentToTail(Equipment eq) {
        // Does nothing for equipment that is not in the list.
        if(this.equipments.Contains(eq)) {
            this.equipments.Remove(eq);
            this.equipments.Add(eq);
        }
    }//End of - moveEquipmentToTail
    
    
    public void removeEquipment(Equipment eq) {
        this.equipments.Remove(eq);
    }//End of - removeEquipment
    
    
    public void clearEquipments() {
        this.equipments.Clear();
    }//End of - clearEquipments
    
    
    /// <summary>
    /// Unknown returns the stored list itself; any other type returns a new filtered list.
    /// </summary>
    public List<Equipment> getEquipments(Equipment.Type targetType = Equipment.Type.Unknown) {
        if(targetType == Equipment.Type.Unknown) {
            return this.equipments;
        }else {
            List<Equipment> result = new List<Equipment>();
            foreach(Equipment eq in this.equipments) {
                if(eq.type == targetType) {
                    result.Add(eq);
                }
            }
            return result;
        }
    }//End of - getEquipments
    
    /// <summary>
    /// 取得收進倉庫的裝置
    /// </summary>
    public List<Equipment> getStashEquipments() {
        List<Equipment> result = new List<Equipment>();
        foreach(Equipment eq in this.equipments) {
            if(eq.bStashed) {
                result.Add(eq);
            }
        }//End of - foreach
        return result;
    }//End of - getStashEquipments
    
    /// <summary>
    /// 取得已放置在店面的裝置
    /// </summary>
    public List<Equipment> getPresentedEquipments() {
        List<Equipment> result = new List<Equipment>();
        foreach(Equipment eq in this.equipments) {
            if(!eq.bStashed) {
                result.Add(eq);
            }
        }//End of - foreach
        return result;
    }//End of - getPresentedEquipments
    
    
    /// <summary>
    /// Only entries for which isRack is true are cast to Rack. Unknown matches every rack type.
    /// </summary>
    public List<Rack> getRacks(Equipment.Type targetType = Equipment.Type.Unknown) {
        List<Rack> result = new List<Rack>();
        foreach(Equipment eq in this.equipments) {
            if(eq.isRack()) {//爭對貨架做搜尋
                if(targetType == Equipment.Type.Unknown || (
                    targetType != Equipment.Type.Unknown && eq.type == targetType)
                    ) {
                    Rack rack = eq as Rack;
                    result.Add(rack);
                }
            }
        }
        return result;
    }//End of - getRacks
    
    
    /// <summary>
    /// With bCheckAvailable, racks without enough capacity are also left out; stored racks are
    /// always left out.
    /// </summary>
    public List<Rack> getPresentedRacks(Equipment.Type targetType = Equipment.Type.Unknown, bool bCheckAvailable = false) {
        List<Rack> result = new List<Rack>();
        List<Rack> presentedRacks = this.getRacks(targetType);
        foreach(Rack rack in presentedRacks) {
            if(!rack.bStashed) {
                if(!bCheckAvailable || bCheckAvailable && rack.isCapacityEnough()) {
                    result.Add(rack);
                }
            }
        }
        return result;
    }//End of - getPresentedRack
    
    
    /// <summary>
    /// Looks in storage first, then in every rack, and stops at the first match.
    /// </summary>
    public bool isShopItemExisted(Item item) {
        bool result = false;
        if(!result) {
            result = this.stashItems.Contains(item);
        }
        if(!result) {
            foreach(Equipment eq in this.equipments) {
                if(eq.isRack()) {
                    Rack rack = (Rack)eq;
                    if(rack.isContainItem(item)) {
                        result = true;
                        break;
                    }
                }
            }//End of - foreach
        }//End of - if
        return result;
    }//End of - isShopItemExisted
    
    
    public List<Item> getShopWeapons() {
        return this.getShopItems(Item.Kind.Weapon);
    }//End of - getShopWeapons
    
    
    public List<Item> getShopArmors() {
        return this.getShopItems(Item.Kind.Armor);
    }//End of - getShopArmors
    
    
    public List<Item> getShopPotions() {
        return this.getShopItems(Item.Kind.Potion);
    }//End of - getShopPotions
    
    
    /// <summary>
    /// Collects items from all racks of the matching rack type, whether placed or stored. Any other
    /// kind leaves eqType Unknown, which getRacks treats as every rack.
    /// </summary>
    public List<Item> getShopItems(Item.Kind kind) {
        List<Item> result = new List<Item>();
        Equipment.Type eqType = Equipment.Type.Unknown;
        switch(kind) {
            case Item.Kind.Weapon:
                eqType = Equipment.Type.WeaponRack;
                break;
            case Item.Kind.Armor:
                eqType = Equipment.Type.ArmorRack;
                break;
            case Item.Kind.Potion:
                eqType = Equipment.Type.PotionRack;
                break;
        }
        // Items are added in rack order, following the order of the equipment list.
        List<Rack> racks = this.getRacks(eqType);
        
        foreach(Rack rack in racks) {
            result.AddRange(rack.getItems());
        }
        
        return result;
    }//End of - getShopItems
    
    
    /// <summary>
    /// Joins weapons, armors and potions from the racks with the stored items, then applies each
    /// requested filter in turn on the joined list.
    /// </summary>
    public List<Item> getAllShopItems(bool bSkipDisappear, Item refItem = null, bool bSkipPotion = false) {
        List<Item> result = new List<Item>();
        
        List<Item> weapons = this.getShopItems(Item.Kind.Weapon);
        List<Item> armors = this.getShopItems(Item.Kind.Armor);
        List<Item> potions = this.getShopItems(Item.Kind.Potion);
        List<Item> stashItems = this.getStashItems();
        
        result.AddRange(weapons);
        result.AddRange(armors);
        result.AddRange(potions);
        result.AddRange(stashItems);
        
// Drops items whose bDisappear flag is set.
if(bSkipDisappear) {
    List<Item> tmpResult = new List<Item>();
    foreach(Item it in result) {
        if(!it.bDisappear) {
            tmpResult.Add(it);
        }
    }
    result = tmpResult;
}//End of - if(bSkipDisappear)
        
// Keeps only items with the same kind, level and type value as refItem, so refItem itself passes
// when it is among them.
if(refItem != null) {
    List<Item> tmpResult = new List<Item>();
    Item.Kind refKind = refItem.kind;
    int refTypeVal = Item.getType(refItem);
    int refLvlVal = refItem.level;
    foreach(Item it in result) {
        if(it.kind == refKind
        && it.level == refLvlVal
        ) {
            int tmpTypeVal = Item.getType(it);
            if(tmpTypeVal == refTypeVal) {
                tmpResult.Add(it);
            }
        }
    }
    result = tmpResult;
}//End of - if(refItem != null)
        
// Drops potions last, after the other filters.
if(bSkipPotion) {
    List<Item> tmpResult = new List<Item>();
    foreach(Item it in result) {
        if(it.kind != Item.Kind.Potion) {
            tmpResult.Add(it);
        }
    }
    result = tmpResult;
}//End of - if(bSkipPotion)
        
        return result;
    }//End of - getAllShopItems
    
    
    /// <summary>
    /// 移除商品
    /// </summary>
    public void removeShopItem(Item item) {
        // An item on a rack is removed from that rack and loses its rack reference; any other item
        // is treated as stored and removed from storage.
        if(item != null) {
            if(item.rack != null) {
                item.rack.removeItem(item);
                item.rack = null;
            }else {
                this.removeStashItem(item);
            }
        }else {
            GameData.logWarning("item is null!");
        }
    }//End of - removeShopItem
    
    
    /// <summary>
    /// 取得GEM數值
    /// </summary>
    public int getGem() {
        return this.gem;
    }//End of - getGem
    
    
    /// <summary>
    /// 增加GEM數值
    /// </summary>
    public void increaseGem(int val) {
        // The total is capped at 999999 after adding.
        this.gem += val;
        if(this.gem > 999999) {
            this.gem = 999999;
        }
    }//End of - increaseGem
    
    
    /// <summary>
    /// 減少GEM數值
    /// </summary>
    public bool decreaseGem(int val) {
        // Refuses and leaves the balance unchanged when there are not enough gems.
        if(this.gem >= val) {
            this.gem -= val;
            return true;
        }
        return false;
    }//End of - decreaseGem
    
    
    /// <summary>
    /// Capped at 100, so extra regenerated points are lost.
    /// </summary>
    public void increaseStamina(int val) {
        this.stamina += val;
        if(this.stamina > 100) {
            this.stamina = 100;
        }
    }//End of - increaseStamina
    
    /// <summary>
    /// Refuses and leaves stamina unchanged when there is not enough.
    /// </summary>
    public bool decreaseStamina(int val) {
        if(this.stamina >= val) {
            this.stamina -= val;
            return true;
        }
        return false;
    }//End of - decreaseStamina
    
    
    public List<Review> getReviews() {
        return this.reviews;
    }//End of - getReviews
    
    
    /// <summary>
    /// Each score is cast to int before summing. Example: scores 3, 4 and 5 give 12 / 3 = 4.0. An
    /// empty list returns 0.
    /// </summary>
    public float getAvgReviewScores() {
        if(this.reviews.Count > 0) {
            int size = this.reviews.Count;
            int sum = 0;
            foreach(Review r in this.reviews) {
                sum += (int)r.score;
            }//End of - foreach
            float avg = (float)sum / (float)size;
            return avg;
        }
        return 0;
    }//End of - getAvgReviewScores
    
    
    /// <summary>
    /// Inserted at the front; a 31st review pushes the one at index 30, the oldest, out.
    /// </summary>
    public void addReview(Review r) {
        this.reviews.Insert(0, r);
        //不能大於30筆
        int maxCount = 30;
        if(this.reviews.Count > maxCount) {
            this.reviews.RemoveAt(maxCount);
        }
    }//End of - addReview
    
    
    public void clearReviews() {
        this.reviews.Clear();
    }//End of - clearReviews
    
    
    public List<Monster.Type> getUnlockedCreatureTypes() {
        return Utils.getKeyList(this.unlockedCreatureTypes);
    }//End of - getUnlockedCreatureTypes
    
    
    /// <summary>
    /// Keeps only types that Monster.isMonsterType accepts from the unlocked list.
    /// </summary>
    public List<Monster.Type> getUnlockedMonsterTypes() {
        List<Monster.Type> allCreatureTypes = Utils.getKeyList(this.unlockedCreatureTypes);
        List<Monster.Type> result = new List<Monster.Type>();
        foreach(Monster.Type mType in allCreatureTypes) {
            if(Monster.isMonsterType(mType)) {
                result.Add(mType);
            }
        }
        return result;
    }//End of - getUnlockedMonsterTypes
    
    
    /// <summary>
    /// Returns true only the first time a type is unlocked.
    /// </summary>
    public bool unlockCreatureType(Monster.Type mType) {
        if(!this.unlockedCreatureTypes.ContainsKey(mType)) {
            this.unlockedCreatureTypes.Add(mType, 1);
            return true;
        }
        return false;
    }//End of - unlockCreatureType
    
    
    public bool isUnlockedCreatureType(Monster.Type mType) {
        return this.unlockedCreatureTypes.ContainsKey(mType);
    }//End of - isUnlockedCreatureType
    
    
    //
    // 已學習過的武器清單
    //
    public Dictionary<string, int> getLearnedWeaponPrototypes() {
        return this.learnedWeaponPrototypes;
    }//End of - getLearnedWeaponPrototypes
    
    /// <summary>
    /// Returns a new list of the stored sprite-filename keys.
    /// </summary>
    public List<string> getLearnedWeaponPrototypeList() {
        return this.learnedWeaponPrototypes.Keys.ToList();
    }//End of - getLearnedWeaponPrototypeList
    
    /// <summary>
    /// 取得未製造過的武器清單
    /// </summary>
    /// <param name="level">武器等級</param>
    /// <returns></returns>
    public List<Weapon.Type> getUnlearnedWeaponPrototypeList(int level) {
        // Checks the eight weapon type values 1 to 8 at the given level and returns those not yet
        // learned.
        List<Weapon.Type> result = new List<Weapon.Type>();
        
        for(int i = 0; i < 8; i++) {
            Weapon.Type type = (Weapon.Type)(1 + i);
            bool bMade = this.isLearnedWeaponPrototype(type, level);
            
            if(!bMade) {
                result.Add(type);
            }
        }
        
        return result;
    }//End of - getUnlearnedWeaponPrototypeList
    
    /// <summary>
    /// A type and level count as learned when their sprite filename is a key, so two pairs that
    /// give the same filename share one entry.
    /// </summary>
    public bool isLearnedWeaponPrototype(Weapon.Type type, int level) {
        string filename = Weapon.getSpriteFilenameByTypeAndLevel(type, level);
        return this.learnedWeaponPrototypes.ContainsKey(filename);
    }//End of - isLearntWeaponPrototype
    
    /// <summary>
    /// Learning again has no effect; the value stays 1.
    /// </summary>
    public void learnWeaponPrototype(Weapon.Type type, int level) {
        string filename = Weapon.getSpriteFilenameByTypeAndLevel(type, level);
        if(!this.learnedWeaponPrototypes.ContainsKey(filename)) {
            this.learnedWeaponPrototypes.Add(filename, 1);
        }else {
            
        }
    }//End of - learnWeaponPrototypes
    
    public void clearWeaponPrototypes() {
        this.learnedWeaponPrototypes.Clear();
    }//End of - clearWeaponPrototypes
    //--[End of - Learned weapon list]--
    
    //
    // 已學習過的防具清單
    //
    public Dictionary<string, int> getLearnedArmorPrototypes() {
        return this.learnedArmorPrototypes;
    }//End of - getLearnedArmorPrototypes
    
    public List<string> getLearnedArmorPrototypeList() {
        return this.learnedArmorPrototypes.Keys.ToList();
    }//End of - getLearnedArmorPrototypeList
    
    /// <summary>
    /// 取得未製造過的防具清單
    /// </summary>
    /// <param name="level">防具等級</param>
    /// <returns></returns>
    public List<Armor.Type> getUnlearnedArmorPrototypeList(int level) {
        List<Armor.Type> result = new List<Armor.Type>();
        
        for(int i = 0; i < 8; i++) {
            Armor.Type type = (Armor.Type)(1 + i);
            bool bMade = this.isLearnedArmorPrototype(type, level);
            
            if(!bMade) {
                result.Add(type);
            }
        }
        
        return result;
    }//End of - getUnlearnedArmorPrototypeList
    
    public bool isLearnedArmorPrototype(Armor.Type type, int level) {
        string filename = Armor.getSpriteFilenameByTypeAndLevel(type, level);
        return this.learnedArmorPrototypes.ContainsKey(filename);
    }//End of - isLearntArmorPrototype
    
    public void learnArmorPrototype(Armor.Type type, int level) {
        string filename = Armor.getSpriteFilenameByTypeAndLevel(type, level);
        if(!this.learnedArmorPrototypes.ContainsKey(filename)) {
            this.learnedArmorPrototypes.Add(filename, 1);
        }else {
            
        }
    }//End of - learnArmorPrototypes
    
    public void clearArmorPrototypes() {
        this.learnedArmorPrototypes.Clear();
    }//End of - clearArmorPrototypes
    //--[End of - Learned armor list]--
    
    
    //
    // Skills 
    //
    public void clearSkillData() {
        this.skillDic.Clear();
    }//End of - clearSkillData
    
    public Dictionary<PlayerSkill.Type, int> getSkillData() {
        return this.skillDic;
    }//End of - getSkillData
    
    /// <summary>
    /// Replaces the stored dictionary with the one passed in; null is refused with a warning.
    /// </summary>
    public void setSkillData(Dictionary<PlayerSkill.Type, int> aDic) {
        if(aDic != null) {
            this.skillDic = aDic;
        }else {
            GameData.logWarning("the data is null!");
        }
    }//End of - setSkillData
    
    /// <summary>
    /// 取得技能等級
    /// </summary>
    public int getSkillLevel(PlayerSkill.Type skillType) {
        // Returns 0 for an unknown skill or a missing dictionary.
        if(this.skillDic != null && this.skillDic.ContainsKey(skillType)) {
            return this.skillDic[skillType];
        }
        return 0;
    }//End of - getSkillLevel
    
    
    /// <summary>
    /// 設定遊戲內選項
    /// </summary>
    public void setSettingVal(string key, int val) {
        // The indexer adds or overwrites the value.
        if(this.settingDic != null) {
            this.settingDic[key] = val;
        }
    }//End of - setSettingVal
    
    /// <summary>
    /// 取得遊戲內選項
    /// </summary>
    public int getSettingVal(string key) {
        // -1 means not set, so a stored -1 cannot be told apart from a missing key.
        if(this.settingDic != null && this.settingDic.ContainsKey(key)) {
            return this.settingDic[key];
        }
        return -1;
    }//End of - getSettingVal
    
    //
    // Tool data
    //
    public Dictionary<BossItem.Type, int> getToolData() {
        return this.toolDic;
    }//End of - getToolData
    
    public int getToolLevel(BossItem.Type type) {
        if(this.toolDic.ContainsKey(type)) {
            return this.toolDic[type];
        }
        return 0;
    }//End of - getToolLevel
    
    
    /// <summary>
    /// A missing tool is added at level 1; otherwise the level goes up by 1. The new level is
    /// returned.
    /// </summary>
    public int increaseToolLevel(BossItem.Type type) {
        if(this.toolDic.ContainsKey(type)) {
            this.toolDic[type] ++;
        }else {
            this.toolDic[type] = 1;
        }
        return this.toolDic[type];
    }//End of - increaseToolLevel
    
    /// <summary>
    /// Stores any level, including 0 or negative values.
    /// </summary>
    public void setToolLevel(BossItem.Type type, int level) {
        this.toolDic[type] = level;
    }//End of - setToolLevel
    
    //
    // 已學習過的藥劑清單
    //
    public Dictionary<string, int> getLearnedPotionPrototypes() {
        return this.learnedPotionPrototypes;
    }//End of - getLearnedPotionPrototypes
    
    public List<string> getLearnedPotionPrototypeList() {
        return this.learnedPotionPrototypes.Keys.ToList();
    }//End of - getLearnedPotionPrototypeList
    
    
    public bool isLearnedPotionPrototype(Potion.Type type, int level) {
        string filename = Potion.getSpriteFilenameByTypeAndLevel(type, level);
        return this.learnedPotionPrototypes.ContainsKey(filename);
    }//End of - isLearntPotionPrototype
    
    /// <summary>
    /// 取得未製造過的藥劑清單
    /// </summary>
    /// <param name="level">藥劑等級</param>
    /// <returns></returns>
    public List<Potion.Type> getUnlearnedPotionPrototypeList(int level) {
        List<Potion.Type> result = new List<Potion.Type>();
        
        // Potions use 18 type values (1 to 18), against 8 for weapons and armor.
        for(int i = 0; i < 18; i++) {
            Potion.Type type = (Potion.Type)(1 + i);
            bool bMade = this.isLearnedPotionPrototype(type, level);
            
            if(!bMade) {
                result.Add(type);
            }
        }
        
        return result;
    }//End of - getUnlearnedPotionPrototypeList
    
    public void learnPotionPrototype(Potion.Type type, int level) {
        string filename = Potion.getSpriteFilenameByTypeAndLevel(type, level);
        if(!this.learnedPotionPrototypes.ContainsKey(filename)) {
            this.learnedPotionPrototypes.Add(filename, 1);
        }else {
            
        }
    }//End of - learnPotionPrototypes
    
    public void clearPotionPrototypes() {
        this.learnedPotionPrototypes.Clear();
    }//End of - removeAllPotionPrototype
    
    
    //
    // 材料
    //
    /// <summary>
    /// 取得材料清單
    /// </summary>
    public Dictionary<ItemMaterial.Type, int> getMaterials() {
        return this.materials;
    }//End of - getMaterials
    
    public void clearMaterials() {
        this.materials.Clear();
    }//End of - clearMaterials
    
    /// <summary>
    /// 取得材料數量
    /// </summary>
    public int getMaterialNumber(ItemMaterial.Type type) {
        if(this.materials.ContainsKey(type)) {
            return this.materials[type];
        }
        return 0;
    }//End of - getMaterialNumber
    
    /// <summary>
    /// 增加材料數量
    /// </summary>
    public void increaseMaterial(ItemMaterial.Type type, int amount) {
        // Adds to an existing count or creates the entry.
        if(this.materials.ContainsKey(type)) {
            this.materials[type] += amount;
        }else {
            this.materials.Add(type, amount);
        }
    }//End of - increaseMaterial
    
    /// <summary>
    /// 減少材料數量
    /// </summary>
    public bool decreaseMaterial(ItemMaterial.Type type, int amount) {
        // Refuses when the material is missing or the count is too small; the count can reach 0
        // but the key stays.
        if(this.materials.ContainsKey(type)) {
            int currVal = this.materials[type];
            if(currVal >= amount) {
                this.materials[type] -= amount;
                return true;
            }
        }
        return false;
    }//End of - decreaseMaterial
    
    public void logMaterials() {
        Utils.log("=====================[log materials]======================");
        foreach(ItemMaterial.Type type in this.materials.Keys) {
            int value = this.materials[type];
            Utils.log("[" + type + "] = " + value);
        }//End of - foreach
    }//End of - logMaterials
    //--[End of - 材料]--
    
    
    //
    // 每樣地圖上可撿到的材料清單
    //
    public void addLandRevealedMaterial(int landIndex, ItemMaterial.Type matType) {
        // Creates an empty list for a land seen for the first time, then adds the type only if it
        // is not already there.
        List<ItemMaterial.Type> typeList = null;
        if(this.landRevealedMaterials.ContainsKey(landIndex)) {
            typeList = this.landRevealedMaterials[landIndex];
        }else {
            typeList = new List<ItemMaterial.Type>();
            this.landRevealedMaterials[landIndex] = typeList;
            Utils.log("create new material list....");
        }
        
        if(typeList != null && !typeList.Contains(matType)) {
            typeList.Add(matType);
        }else {
            
        }
    }//End of - addLandRevealedMaterial
    
    /// <summary>
    /// Returns the stored list, or null for a land with no entry.
    /// </summary>
    public List<ItemMaterial.Type> getRevealedMaterials(int landIndex) {
        if(this.landRevealedMaterials.ContainsKey(landIndex)) {
            return this.landRevealedMaterials[landIndex];
        }
        return null;
    }//End of - getRevealedMaterials
    
    
    //
    // Unlocked land indexs
    //
    public void addUnlockedLandIndex(int index) {
        // Does not check for repeats; callers that care test isUnlockedLandIndex first, since the
        // count feeds the explorer achievement.
        this.unlockedLandIndexs.Add(index);
    }//End of - addUnlockedLandIndex
    
    
    public List<int> getUnlockedLandIndexs() {
        return this.unlockedLandIndexs;
    }//End of - getUnlockedLandIndexs
    
    
    public bool isUnlockedLandIndex(int index) {
        return this.unlockedLandIndexs.Contains(index);
    }//End of - isUnlockedLandIndex
    
    
    public void clearUnlockedLandIndex() {
        this.unlockedLandIndexs.Clear();
    }//End of - clearUnlockedLandIndex
    
    
    /// <summary>
    /// Stores type * 1000 + level as one int; type value 3 at level 2 becomes 3002, so levels must
    /// stay below 1000 for values to stay distinct.
    /// </summary>
    public void setEquipmentTypeAsViewed(Equipment.Type type, int level) {
        if(!this.isEquipmentTypeViewed(type, level)) {
            int val = (int)type * 1000 + level;
            this.viewedEquipments.Add(val);
        }
    }//End of - setEquipmentTypeAsViewed
    
    
    public bool isEquipmentTypeViewed(Equipment.Type type, int level) {
        int val = (int)type * 1000 + level;
        return this.viewedEquipments.Contains(val);
    }//End of - isEquipmentTypeViewed
    
    
    public List<Quest> getQuests() {
        return this.quests;
    }//End of - getQuests
    
    /// <summary>
    /// Refuses a fifth quest and returns false.
    /// </summary>
    public bool addQuest(Quest q) {
        if(this.quests.Count < 4) {
            this.quests.Add(q);
            return true;
        }
        return false;
    }//End of - addQuest
    
    public void removeQuest(Quest q) {
        this.quests.Remove(q);
    }//End of - removeQuest
    
    public void clearQuests() {
        this.quests.Clear();
    }//End of - clearQuests
    
    
    /// <summary>
    /// Sets money, exp and gems each to 10000 plus Utils.randomInt(77777).
    /// </summary>
    public void testing_setRandomValue() {
        this.playerData.money = Utils.randomInt(77777) + 10000;
        this.playerData.exp = Utils.randomInt(77777) + 10000;
        this.gem = Utils.randomInt(77777) + 10000;
    }//End of - testing_setRandomValue
    
    
    //
    // Achievement
    //
    public List<Achievement> getAchievementList() {
        // Builds the achievement list from GameManager's basic data and fills in stored progress.
        // Returns null when the data is missing or not an array.
        JsonData achievementData = Singleton<GameManager>.Instance.getAchievementBasicDatas();
        if(achievementData != null && achievementData.IsArray) {
            List<JsonData> jsonList = achievementData.AsArray;
            List<Achievement> result = new List<Achievement>();
            
            foreach(JsonData jData in jsonList) {
                Achievement a = new Achievement();
                a.key = jData["key"].AsString;
                // Each definition must provide at least three goal and three reward values, and
                // the goal and reward arrays must hold three places.
                List<JsonData> goalJList = jData["goal"].AsArray;
                for(int i = 0; i < 3; i++) {
                    a.goalArray[i] = goalJList[i].AsInt;
                }
                goalJList = jData["reward"].AsArray;
                for(int i = 0; i < 3; i++) {
                    a.rewardArray[i] = goalJList[i].AsInt;
                }
                
                // A missing condition or value becomes 0, so achievements that were never raised
                // still appear.
                if(this.achievementCondDic.ContainsKey(a.key)) {
                    int cond = this.achievementCondDic[a.key];
                    a.setCondition(cond);
                }else {
                    a.setCondition(0);
                }
                
                if(this.achievementDic.ContainsKey(a.key)) {
                    int value = this.achievementDic[a.key];
                    a.setValue(value);
                }else {
                    a.setValue(0);
                }
                
                result.Add(a);
            }//End of - foreach
            
            return result;
        }//End of - if(achievementData != null)
        return null;
    }//End of - getAchievementList
    
    public void clearAchievementConditions() {
        this.achievementCondDic.Clear();
    }//End of - clearAchievementConditions
    
    /// <summary>
    /// Adds to the value, starting from 0 for a new key.
    /// </summary>
    public void increaseAchievementValue(string key, int value) {
        if(!this.achievementDic.ContainsKey(key)) {
            this.achievementDic[key] = 0;
        }
        this.achievementDic[key] += value;
    }//End of - increaseAchievementValue
    
    
    /// <summary>
    /// Adds 1 to the condition count, starting from 0 for a new key.
    /// </summary>
    public void increaseAchievementCondition(string key) {
        if(!this.achievementCondDic.ContainsKey(key)) {
            this.achievementCondDic[key] = 0;
        }
        this.achievementCondDic[key] ++;
    }//End of - increaseAchievementCondition
    
    
    /// <summary>
    /// Counts the sale under its kind and writes the sum of all three sale counters to merchant.
    /// Other kinds change no counter but still rewrite merchant.
    /// </summary>
    public void increaseTotalSoldItems(Item item) {
        if(item != null) {
            switch(item.kind) {
                case Item.Kind.Weapon:
                    this.totalSoldWeapons ++;
                    break;
                case Item.Kind.Armor:
                    this.totalSoldArmors ++;
                    break;
                case Item.Kind.Potion:
                    this.totalSoldPotions ++;
                    break;
            }
            
            this.achievementDic["merchant"] = this.totalSoldWeapons + this.totalSoldArmors + this.totalSoldPotions;
        }else {
            GameData.logWarning("the item is null!");
        }
    }//End of - increaseTotalSoldItems
    
    //@Update - 每種提示最多出現幾次, key為Const2.SharedPrefs_...
    public int increaseTipCount(string key) {
        // Returns the count after adding 1, so the first call returns 1.
        if(!this.tipCountDic.ContainsKey(key)) {
            this.tipCountDic[key] = 0;
        }
        this.tipCountDic[key] ++;
        return this.tipCountDic[key];
    }//End of - increaseTipCount
    
    public int getTipCount(string key) {
        if(this.tipCountDic.ContainsKey(key)) {
            return this.tipCountDic[key];
        }
        return 0;
    }//End of - getTipCount
    
    public void clearTipCount() {
        this.tipCountDic.Clear();
    }//End of - clearTipCount
    
    
    //@Update - 設定指定day是否已取走了獎勵
    public void setDailyRewardClaimed(int day, bool bClaimed) {
        // Day keys are strings, so day 3 is stored under "3".
        string key = day.ToString();
        this.dailyRewardClaimedDic[key] = bClaimed ? 1 : 0;
    }//End of - setDailyRewardClaimed
    
    /// <summary>
    /// True only for a stored 1; a missing day counts as not claimed.
    /// </summary>
    public bool getDailyRewardClaimed(int day) {
        string key = day.ToString();
        if(this.dailyRewardClaimedDic.ContainsKey(key)) {
            int val = this.dailyRewardClaimedDic[key];
            return (val == 1) ? true : false;
        }
        return false;
    }//End of - getDailyRewardClaimed
    
    
    //
    // 隊伍
    //
    public void setTeamData(int index, List<string> monsterIds) {
        // A null list leaves the saved team unchanged.
        if(monsterIds == null) {
            return;
        }
        // Ids are joined with commas, so ["a","b"] becomes "a,b". Ids must not contain commas, or
        // they split into several ids later.
        string data = string.Empty;
        int count = 0;
        foreach(string id in monsterIds) {
            if(count > 0) {
                data += ",";
            }
            data += id;
            count ++;
        }//End of - foreach
        this.teamDic[index] = data;
    }//End of - setTeamData
    
    public List<string> getTeamData(int index) {
        List<string> result = new List<string>();
        if(this.teamDic.ContainsKey(index)) {
            string data = this.teamDic[index];
            if(data != null) {
                // An empty stored string splits into one empty id.
                string[] ids = data.Split(',');
                foreach(string id in ids) {
                    result.Add(id);
                }
            }
        }
        return result;
    }//End of - getTeamData
    
    /// <summary>
    /// Ids that no longer match a customer are skipped with a warning, so the result can be shorter
    /// than the saved team.
    /// </summary>
    public List<Monster> getTeamMonsterList(int index) {
        List<Monster> result = new List<Monster>();
        List<string> ids = this.getTeamData(index);
        foreach(string id in ids) {
            Monster m = GameData.instance.getCustomerById(id);
            if(m != null) {
                result.Add(m);
            }else {
                GameData.logWarning("cannot get the monster data by id: " + id);
            }
        }//End of - foreach
        return result;
    }//End of - getTeamMonsterList
    
    
    //
    // 劇情
    //
    public void clearStoryTrigged() {
        this.storyDic.Clear();
    }//End of - clearStoryTrigged
    
    /// <summary>
    /// Returns false for a scene that was never triggered.
    /// </summary>
    public bool isStoryTriggered(StoryView.Index index) {
        int key = (int)index;
        if(this.storyDic.ContainsKey(key)) {
            return this.storyDic[key];
        }
        return false;
    }//End of - isStoryTriggered
    
    /// <summary>
    /// Marks a scene; nothing in this class sets it back to false except clearStoryTrigged.
    /// </summary>
    public void setStoryTriggered(StoryView.Index index) {
        int key = (int)index;
        this.storyDic[key] = true;
    }//End of - setStoryTriggered
    
    
    //
    // 擊敗的頭目
    //
    public Dictionary<Monster.Type, bool> getKillBossDic() {
        return this.killBossDic;
    }//End of - getKillBossDic
    
    public void clearKillBossDic() {
        this.killBossDic.Clear();
    }//End of - clearKillBossDic
    
    /// <summary>
    /// The final boss is Monster.Type.King.
    /// </summary>
    public bool isFinalBossKilled() {
        return this.isBossKilled(Monster.Type.King);
    }//End of - isFinalBossKilled
    
    public bool isBossKilled(Monster.Type mType) {
        if(this.killBossDic.ContainsKey(mType)) {
            return this.killBossDic[mType];
        }
        return false;
    }//End of - isBossKilled
    
    public void setBossKilled(Monster.Type mType) {
        this.killBossDic[mType] = true;
    }//End of - setBossKilled
    
    
    //
    // 原型熟練度
    //
    public void clearPrototypeFamiliarDic() {
        this.prototypeFamiliarDic.Clear();
    }//End of - clearPrototypeFamiliarDic
    
    /// <summary>
    /// Builds a key such as "Weapon_3_2" from the kind name, type and level. A new key starts at 1
    /// and each later call adds 1, up to 3.
    /// </summary>
    public void increasePrototypeFamiliar(Item.Kind kind, int type, int level) {
        string key = kind.ToString() + "_" + type + "_" + level;
        if(this.prototypeFamiliarDic.ContainsKey(key)) {
            int value = this.prototypeFamiliarDic[key];
            if(value < 3) {
                this.prototypeFamiliarDic[key] = value + 1;
            }
        }else {
            this.prototypeFamiliarDic.Add(key, 1);
        }
    }//End of - increasePrototypeFamiliar
    
    /// <summary>
    /// Returns 0 for a prototype that was never used.
    /// </summary>
    public int getPrototypeFamiliar(Item.Kind kind, int type, int level) {
        string key = kind.ToString() + "_" + type + "_" + level;
        if(this.prototypeFamiliarDic.ContainsKey(key)) {
            return this.prototypeFamiliarDic[key];
        }
        return 0;
    }//End of - getPrototypeFamiliar
    
    
    //
    // 統計數值
    //
    public int getTotalSoldWeapons() {
        return this.totalSoldWeapons;
    }//End of - getTotalSoldWeapons
    
    public int getTotalSoldArmors() {
        return this.totalSoldArmors;
    }//End of - getTotalSoldArmors
    
    public int getTotalSoldPotions() {
        return this.totalSoldPotions;
    }//End of - getTotalSoldPotions
    
    /// <summary>
    /// Each counter below adds 1 and then overwrites its achievement entry with the new total.
    /// </summary>
    public void increaseTotalInvitedCustomers() {
        this.totalInvitedCustomers ++;
        this.achievementDic["speecher"] = this.totalInvitedCustomers;
    }//End of - increaseTotalInvitedCustomers
    
    public void increaseTotalRecommendItems() {
        this.totalRecommendItems ++;
        this.achievementDic["salesman"] = this.totalRecommendItems;
    }//End of - increaseTotalRecommendItems
    
    public void increaseTotalCatchedThieves() {
        this.totalCatchedThieves ++;
        this.achievementDic["thief_catcher"] = this.totalCatchedThieves;
    }//End of - increaseTotalCatchedThieves
    
    /// <summary>
    /// Adds the amount with no achievement entry and no cap.
    /// </summary>
    public void increaseTotalEarnedMoney(int number) {
        this.totalEarnedMoney += number;
    }//End of - increaseTotalEarnedMoney
    
    public int getTotalEarnedMoney() {
        return this.totalEarnedMoney;
    }//End of - getTotalEarnedMoney
    
    public void increaseTotalMadeWeapons() {
        this.totalMadeWeapons ++;
        this.achievementDic["weapon_maker"] = this.totalMadeWeapons;
    }//End of - increaseTotalMadeWeapons
    
    public void increaseTotalMadeArmors() {
        this.totalMadeArmors ++;
        this.achievementDic["armor_maker"] = this.totalMadeArmors;
    }//End of - increaseTotalMadeArmors
    
    public void increaseTotalMadePotions() {
        this.totalMadePotions ++;
        this.achievementDic["potion_maker"] = this.totalMadePotions;
    }//End of - increaseTotalMadePotions
    
    public void increaseTotalMadeEpicItems() {
        this.totalMadeEpicItems ++;
        this.achievementDic["epic_item_maker"] = this.totalMadeEpicItems;
    }//End of - increaseTotalMadeEpicItems
    
    public void increaseTotalEnchantCount() {
        this.totalEnchantCount ++;
        this.achievementDic["enchanter"] = this.totalEnchantCount;
    }//End of - increaseTotalEnchantCount
    
    public void increaseTotalRepairCount() {
        this.totalRepairCount ++;
        this.achievementDic["repairer"] = this.totalRepairCount;
    }//End of - increaseTotalRepairCount
    
    public void increaseTotalUpgradeCount() {
        this.totalUpgradeCount ++;
        this.achievementDic["upgrader"] = this.totalUpgradeCount;
    }//End of - increaseTotalUpgradeCount
    
    public void increaseTotalAdventures() {
        this.totalAdventures ++;
        this.achievementDic["adventurer"] = this.totalAdventures;
    }//End of - increaseTotalAdventures
    
    public void increaseTotalCollectedGarbages() {
        this.totalCollectedGarbages ++;
        this.achievementDic["scavenger"] = this.totalCollectedGarbages;
    }//End of - increaseTotalCollectedGarbages
    
    public void increaseTotalCollectedGoldCoins(int value) {
        this.totalCollectedGoldCoins += value;
        this.achievementDic["gold_collector"] = this.totalCollectedGoldCoins;
    }//End of - increaseTotalCollectedGoldCoins
    
    public void increaseTotalCollectedItems() {
        this.totalCollectedItems ++;
        this.achievementDic["item_collector"] = this.totalCollectedItems;
    }//End of - increaseTotalCollectedItems
    
    public void increaseTotalCuttedTrees() {
        this.totalCuttedTrees ++;
        this.achievementDic["woodcutter"] = this.totalCuttedTrees;
    }//End of - increaseTotalCuttedTrees
    
    public void increaseTotalDugRocks() {
        this.totalDugRocks ++;
        this.achievementDic["miner"] = this.totalDugRocks;
    }//End of - increaseTotalDugRocks
    
    public void increaseTotalCollectedHerbs() {
        this.totalCollectedHerbs ++;
        this.achievementDic["gatherer"] = this.totalCollectedHerbs;
    }//End of - increaseTotalCollectedHerbs
    
    public void increaseTotalKilledEnemies() {
        this.totalKilledEnemies ++;
        this.achievementDic["killer"] = this.totalKilledEnemies;
    }//End of - increaseTotalKilledEnemies
    
    public void increaseTotalInvitedTavernMonsters() {
        this.totalInvitedTavernMonsters ++;
        this.achievementDic["headhunter"] = this.totalInvitedTavernMonsters;
    }//End of - increaseTotalInvitedTavernMonsters
    //--[End of - 統計數值]--
    
    
    //
    // 開發者模式
    //
    public void unlockAllCreatureTypes() {
        // Adds every creature type Monster.getAllCreatureTypes returns and leaves existing entries
        // unchanged.
        List<Monster.Type> creatureTypes = Monster.getAllCreatureTypes();
        foreach(Monster.Type cType in creatureTypes) {
            if(!this.unlockedCreatureTypes.ContainsKey(cType)) {
                this.unlockedCreatureTypes.Add(cType, 1);
            }
        }
    }//End of - unlockAllCreatureTypes
    
    /// <summary>
    /// Cast directly, so the index has to be a valid Const.Language value.
    /// </summary>
    public Const.Language getLanguage() {
        Const.Language result = (Const.Language)this.languageIndex;
        return result;
    }//End of - getLanguage
    
    /// <summary>
    /// The locale is reapplied only when the language actually changes.
    /// </summary>
    public void setLanguage(Const.Language lang) {
        int newIndex = (int)lang;
        if(this.languageIndex != newIndex) {
            this.languageIndex = newIndex;
            this.initLocale();
        }else {
            Utils.log("same language, no need to change...");
        }
    }//End of - setLanguage
    
    
    /// <summary>
    /// True for any language other than English, and false while there is no instance.
    /// </summary>
    public static bool isAsiaLanguage {
        get {
            return (GameData.instance != null && GameData.instance.getLanguage() != Const.Language.English);
        }
    }//End of - isAisaLanguage
    
    
    public static bool isEnglish {
        get {
            return (GameData.instance != null && GameData.instance.getLanguage() == Const.Language.English);
        }
    }//End of - isEnglish
    
    public static bool isChinese {
        get {
            return (GameData.instance != null && GameData.instance.getLanguage() == Const.Language.TraditionalChinese);
        }
    }//End of - isChinese
    
    /// <summary>
    /// Chooses the locale at languageIndex in the supported list; an index past the end leaves the
    /// current locale and logs a warning.
    /// </summary>
    public void initLocale() {
        string[] nativeMaps = Mgl.I18n.GetLocaleArray();
        if(this.languageIndex < nativeMaps.Count()) {
            string targetLang = nativeMaps[this.languageIndex];
            Utils.initLocale(targetLang);
        }else {
            Utils.logWarning("the language index is not in support locales array!");
        }
    }//End of - initLocale
    //------[End of - 開發者模式]------
    
    
    //
    // 解卻付費解鎖內容
    //
    public void upgradeToFullVersion() {
        // Nothing in this class sets the flag back to false, and reset keeps it unless bClearAll
        // is true.
        this.bFullVersion = true;
    }//End of - upgradeToFullVersion
    
    
    #region Implements of the MyJsonObject
    /// <summary>
    /// Writes every field that parseJSON reads, under the same key names. playerData and eventData
    /// are written only when present, and the three makers must not be null.
    /// </summary>
    public override JsonData toJSON() {
        JsonData dataObj = new JsonData();
        dataObj.SetJsonType(JsonType.Object);
        
        //怪物玩家
        if(this.playerData != null) {
            dataObj["playerData"] = this.playerData.toJSON();
        }
        
        //製作武器工房
        dataObj["weaponMaker"] = this.weaponMaker.toJSON();
        // Levels and flags are written as plain JSON numbers and booleans.
        dataObj["weaponMakerDisplayLevelMin"] = new JsonData(this.weaponMakerDisplayLevelMin);
        
        //製作防具工房
        dataObj["armorMaker"] = this.armorMaker.toJSON();
        dataObj["armorMakerDisplayLevelMin"] = new JsonData(this.armorMakerDisplayLevelMin);
        
        dataObj["potionMaker"] = this.potionMaker.toJSON();
        dataObj["potionMakerDisplayLevelMin"] = new JsonData(this.potionMakerDisplayLevelMin);
        
        //是否付費版
        dataObj["bFullVersion"] = new JsonData(this.bFullVersion);
        //是否為新遊戲
        dataObj["bNewGame"] = new JsonData(this.bNewGame);
        
        //如果正在開發人員模式中
        dataObj["bDeveloperMode"] = new JsonData(this.bDeveloperMode);
        
        //垃圾產生時間
        dataObj["lastGenerateGarbageTime"] = new JsonData(Utils.getTimestamp(this.lastGenerateGarbageTime));
        
        //材料產生時間
        dataObj["lastGenerateMaterialProductTime"] = new JsonData(Utils.getTimestamp(this.lastGenerateMaterialProductTime));
        
        //免費獎勵產生時間
        dataObj["lastGenerateRewardVideoTime"] = new JsonData(Utils.getTimestamp(this.lastGenerateRewardVideoTime));
        
        //討伐單產生時間
        dataObj["lastGenerateQuestTime"] = new JsonData(Utils.getTimestamp(this.lastGenerateQuestTime));
        
        //酒吧怪物生成時間
        dataObj["lastRefreshTavernTime"] = new JsonData(Utils.getTimestamp(this.lastRefreshTavernTime));
        
        //上一次登入遊戲時間
        dataObj["lastLoginTime"] = new JsonData(Utils.getTimestamp(this.lastLoginTime));
        
        //上一次連續登入的時間，以天為單位
        dataObj["lastSerialLoginTime"] = new JsonData(Utils.getTimestamp(this.lastSerialLoginTime));
        
        //上一次的活動時間
        dataObj["lastGenerateEventTime"] = new JsonData(Utils.getTimestamp(this.lastGenerateEventTime));
        
        //上一次的體力生成時間...
        dataObj["lastGenerateStaminaTime"] = new JsonData(Utils.getTimestamp(this.lastGenerateStaminaTime));
        
        //升職剩餘時間
        dataObj["remainPromotionTime"] = new JsonData(this.remainPromotionTime);
        
        //升職剩餘怪物數量
        dataObj["remainPromotionMonsterWaves"] = new JsonData(this.remainPromotionMonsterWaves);
        
        //語言類型
        dataObj["languageIndex"] = new JsonData(this.languageIndex);
        
        //取得GEM
        dataObj["gem"] = new JsonData(this.gem);
        
        // Numbers and floats here are read back with AsInt and AsFloat in parseJSON.
        dataObj["skillPoints"] = new JsonData(this.skillPoints);
        
        dataObj["sfxVolume"] = new JsonData(this.sfxVolume);
        dataObj["bgmVolume"] = new JsonData(this.bgmVolume);
        
        dataObj["unlockedLandIndex"] = new JsonData(this.unlockedLandIndex);
        dataObj["mapCenterX"] = new JsonData(this.mapCenterX);
        dataObj["mapCenterY"] = new JsonData(this.mapCenterY);
        
        dataObj["remainRewardVideo"] = new JsonData(this.remainRewardVideo);
        
        dataObj["elapsedTime"] = new JsonData(this.elapsedTime);
        dataObj["overallElapsedTime"] = new JsonData(this.overallElapsedTime);
        
        dataObj["tutorialState"] = new JsonData(this.tutorialState);
        
        dataObj["bShowTip"] = new JsonData(this.bShowTip);
        
        //@Update - 連續登入天數
        dataObj["serialLoginDays"] = new JsonData(this.serialLoginDays);
        
        // Written only while an event is active; parseJSON creates an event only when this key is
        // present.
        if(this.eventData != null) {
            dataObj["eventData"] = this.eventData.toJSON();
        }
        
        dataObj["selectedTeamIndex"] = new JsonData(this.selectedTeamIndex);
        
        dataObj["stamina"] = new JsonData(this.stamina);
        
        #region List data
        // Lists go through List2JsonArray, which parseJSON reverses with JsonArray2List,
        // JsonArray2IntList or GameManager's item parser.
        dataObj["quests"] = List2JsonArray(this.quests);
        
        dataObj["reviews"] = List2JsonArray(this.reviews);
        
        dataObj["equipments"] = List2JsonArray(this.equipments);
        
        dataObj["garbages"] = List2JsonArray(this.garbages);
        
        dataObj["stashItems"] = List2JsonArray(this.stashItems);
        
        dataObj["lostItems"] = List2JsonArray(this.lostItems);
        
        dataObj["lostGolds"] = List2JsonArray(this.lostGolds);
        
        dataObj["lostMaterials"] = List2JsonArray(this.lostMaterials);
        
        dataObj["materialProducts"] = List2JsonArray(this.materialProducts);
        
        dataObj["unlockedLandIndexs"] = List2JsonArray(this.unlockedLandIndexs);
        
        dataObj["tavernMonsters"] = List2JsonArray(this.tavernMonsters);
        
        dataObj["customers"] = List2JsonArray(this.customers);
        
        dataObj["deadCustomers"] = List2JsonArray(this.deadCustomers);
        
        dataObj["viewedEquipments"] = List2JsonArray(this.viewedEquipments);
        #endregion
        
        #region Dictionary
        // Dictionaries go through Dic2JsonObject, and parseJSON reverses each with JsonObject2Dic
        // using the same key and value types.
        dataObj["settingDic"] = Dic2JsonObject<string, int>(this.settingDic);
        
        dataObj["skillDic"] = Dic2JsonObject<PlayerSkill.Type, int>(this.skillDic);
        
        dataObj["toolDic"] = Dic2JsonObject<BossItem.Type, int>(this.toolDic);
        
        dataObj["materials"] = Dic2JsonObject<ItemMaterial.Type, int>(this.materials);
        
        dataObj["unlockedCreatureTypes"] = Dic2JsonObject<Monster.Type, int>(this.unlockedCreatureTypes);
        
        dataObj["learnedWeaponPrototypes"] = Dic2JsonObject<string, int>(this.learnedWeaponPrototypes);
        
        dataObj["learnedArmorPrototypes"] = Dic2JsonObject<string, int>(this.learnedArmorPrototypes);
        
        dataObj["learnedPotionPrototypes"] = Dic2JsonObject<string, int>(this.learnedPotionPrototypes);
        
        dataObj["achievementDic"] = Dic2JsonObject<string, int>(this.achievementDic);
        
        dataObj["achievementCondDic"] = Dic2JsonObject<string, int>(this.achievementCondDic);
        
        dataObj["tipCountDic"] = Dic2JsonObject<string, int>(this.tipCountDic);
        
        dataObj["dailyRewardClaimedDic"] = Dic2JsonObject<string, int>(this.dailyRewardClaimedDic);
        
        dataObj["teamDic"] = Dic2JsonObject<int, string>(this.teamDic);
        
        dataObj["storyDic"] = Dic2JsonObject<int, bool>(this.storyDic);
        
        dataObj["killBossDic"] = Dic2JsonObject<Monster.Type, bool>(this.killBossDic);
        
        dataObj["prototypeFamiliarDic"] = Dic2JsonObject<string, int>(this.prototypeFamiliarDic);
        
        
        // JSON object keys are strings, so each land index is written as text, for example "2",
        // and parseJSON turns it back with int.TryParse.
        JsonData landRevealedMaterialsJsonObj = new JsonData();
        landRevealedMaterialsJsonObj.SetJsonType(JsonType.Object);
        foreach(int lIndex in this.landRevealedMaterials.Keys) {
            List<ItemMaterial.Type> revealedMatList = this.landRevealedMaterials[lIndex];
            JsonData jsonList = List2JsonArray(revealedMatList);
            landRevealedMaterialsJsonObj[lIndex.ToString()] = jsonList;
        }
        dataObj["landRevealedMaterials"] = landRevealedMaterialsJsonObj;
        #endregion
        
        //@Modify - 採集到的資源，行軍中死亡後會清空內容
        //採集金錢數
        dataObj["pickedMoney"] = new JsonData(this.pickedMoney);
        //採集寶石數(金子
        dataObj["pickedGems"] = new JsonData(this.pickedGems);
        //採集材料數(材料地圖
        dataObj["pickedMaterials"] = Dic2JsonObject<ItemMaterial.Type, int>(this.pickedMaterials);
        //採集商品(寶箱
        dataObj["pickedItems"] = List2JsonArray(this.pickedItems);
        //採集配方(配方地圖
        dataObj["pickedRecipes"] = List2JsonArray(this.pickedRecipes);
        
        //
        // 統計數值
        //
        dataObj["totalSoldWeapons"] = new JsonData(this.totalSoldWeapons);
        // Every lifetime counter is saved, including totalEarnedMoney, which has no achievement
        // entry.
        dataObj["totalSoldArmors"] = new JsonData(this.totalSoldArmors);
        dataObj["totalSoldPotions"] = new JsonData(this.totalSoldPotions);
        dataObj["totalInvitedCustomers"] = new JsonData(this.totalInvitedCustomers);
        dataObj["totalRecommendItems"] = new JsonData(this.totalRecommendItems);
        dataObj["totalCatchedThieves"] = new JsonData(this.totalCatchedThieves);
        dataObj["totalEarnedMoney"] = new JsonData(this.totalEarnedMoney);
        dataObj["totalMadeWeapons"] = new JsonData(this.totalMadeWeapons);
        dataObj["totalMadeArmors"] = new JsonData(this.totalMadeArmors);
        dataObj["totalMadePotions"] = new JsonData(this.totalMadePotions);
        dataObj["totalMadeEpicItems"] = new JsonData(this.totalMadeEpicItems);
        dataObj["totalEnchantCount"] = new JsonData(this.totalEnchantCount);
        dataObj["totalRepairCount"] = new JsonData(this.totalRepairCount);
        dataObj["totalUpgradeCount"] = new JsonData(this.totalUpgradeCount);
        dataObj["totalAdventures"] = new JsonData(this.totalAdventures);
        dataObj["totalCollectedGarbages"] = new JsonData(this.totalCollectedGarbages);
        dataObj["totalCollectedGoldCoins"] = new JsonData(this.totalCollectedGoldCoins);
        dataObj["totalCollectedItems"] = new JsonData(this.totalCollectedItems);
        dataObj["totalCuttedTrees"] = new JsonData(this.totalCuttedTrees);
        dataObj["totalDugRocks"] = new JsonData(this.totalDugRocks);
        dataObj["totalCollectedHerbs"] = new JsonData(this.totalCollectedHerbs);
        dataObj["totalKilledEnemies"] = new JsonData(this.totalKilledEnemies);
        dataObj["totalInvitedTavernMonsters"] = new JsonData(this.totalInvitedTavernMonsters);
        
        return dataObj;
    }//End of - toJSON
    
    
    /// <summary>
    /// Fills this object from a saved JSON object and returns false after logging any exception.
    /// Keys read without a ContainsKey check are expected in every save; keys read with one may be
    /// missing and then keep the field's initial value.
    /// </summary>
    public override bool parseJSON(JsonData jsonData) {
        try{
            // The root must be a JSON object; anything else ends in the catch below.
            IDictionary<string, JsonData> jsonObj = jsonData.AsObject;
            
            // New objects are created for the player and makers, and each parses its own part of
            // the data.
            this.playerData = new Monster();
            this.playerData.parseJSON(jsonObj["playerData"]);
            
            this.weaponMaker = new ItemMaker();
            this.weaponMaker.parseJSON(jsonObj["weaponMaker"]);
            this.weaponMakerDisplayLevelMin = jsonObj["weaponMakerDisplayLevelMin"].AsInt;
            
            this.armorMaker = new ItemMaker();
            this.armorMaker.parseJSON(jsonObj["armorMaker"]);
            this.armorMakerDisplayLevelMin = jsonObj["armorMakerDisplayLevelMin"].AsInt;
            
            this.potionMaker = new ItemMaker();
            this.potionMaker.parseJSON(jsonObj["potionMaker"]);
            this.potionMakerDisplayLevelMin = jsonObj["potionMakerDisplayLevelMin"].AsInt;
            
            this.bFullVersion = jsonObj["bFullVersion"].AsBool;
            
            this.bNewGame = jsonObj["bNewGame"].AsBool;

            this.bDeveloperMode = jsonObj["bDeveloperMode"].AsBool;
            
            // Timestamps are read with the pattern yyyy-MM-dd HH:mm:ss, so the strings written by
            // Utils.getTimestamp in toJSON have to follow it.
            this.lastGenerateGarbageTime = Utils.parseTimestamp(jsonObj["lastGenerateGarbageTime"].ToString(), "yyyy-MM-dd HH:mm:ss");
            this.lastGenerateMaterialProductTime = Utils.parseTimestamp(jsonObj["lastGenerateMaterialProductTime"].ToString(), "yyyy-MM-dd HH:mm:ss");
            this.lastGenerateRewardVideoTime = Utils.parseTimestamp(jsonObj["lastGenerateRewardVideoTime"].ToString(), "yyyy-MM-dd HH:mm:ss");
            this.lastGenerateQuestTime = Utils.parseTimestamp(jsonObj["lastGenerateQuestTime"].ToString(), "yyyy-MM-dd HH:mm:ss");
            this.lastRefreshTavernTime = Utils.parseTimestamp(jsonObj["lastRefreshTavernTime"].ToString(), "yyyy-MM-dd HH:mm:ss");
            
            // These later timers are optional; when missing they keep the current time set by the
            // field initializers.
            if(jsonObj.ContainsKey("lastLoginTime")) {
                this.lastLoginTime = Utils.parseTimestamp(jsonObj["lastLoginTime"].ToString(), "yyyy-MM-dd HH:mm:ss");
            }
            
            if(jsonObj.ContainsKey("lastSerialLoginTime")) {
                this.lastSerialLoginTime = Utils.parseTimestamp(jsonObj["lastSerialLoginTime"].ToString(), "yyyy-MM-dd HH:mm:ss");
            }
            
            if(jsonObj.ContainsKey("lastGenerateEventTime")) {
                this.lastGenerateEventTime = Utils.parseTimestamp(jsonObj["lastGenerateEventTime"].ToString(), "yyyy-MM-dd HH:mm:ss");
            }
            
            if(jsonObj.ContainsKey("lastGenerateStaminaTime")) {
                this.lastGenerateStaminaTime = Utils.parseTimestamp(jsonObj["lastGenerateStaminaTime"].ToString(), "yyyy-MM-dd HH:mm:ss");
            }
            
            // Promotion, language, currency, volume, map and timing values are all required here.
            this.remainPromotionTime = jsonObj["remainPromotionTime"].AsInt;
            this.remainPromotionMonsterWaves = jsonObj["remainPromotionMonsterWaves"].AsInt;
            
            this.languageIndex = jsonObj["languageIndex"].AsInt;
            
            this.gem = jsonObj["gem"].AsInt;
            this.skillPoints = jsonObj["skillPoints"].AsInt;
            
            this.sfxVolume = jsonObj["sfxVolume"].AsFloat;
            this.bgmVolume = jsonObj["bgmVolume"].AsFloat;
            
            this.unlockedLandIndex = jsonObj["unlockedLandIndex"].AsInt;
            this.mapCenterX = jsonObj["mapCenterX"].AsFloat;
            this.mapCenterY = jsonObj["mapCenterY"].AsFloat;
            
            this.remainRewardVideo = jsonObj["remainRewardVideo"].AsInt;
            
            this.elapsedTime = jsonObj["elapsedTime"].AsFloat;
            this.overallElapsedTime = jsonObj["overallElapsedTime"].AsFloat;
            
            this.tutorialState = jsonObj["tutorialState"].AsInt;
            
            this.bShowTip = jsonObj["bShowTip"].AsBool;
            
            //@Update - 連續登入天數
            if(jsonObj.ContainsKey("serialLoginDays")) {
                this.serialLoginDays = jsonObj["serialLoginDays"].AsInt;
            }
            
            // An event is rebuilt only when the save contains one; otherwise eventData stays null.
            if(jsonObj.ContainsKey("eventData")) {
                this.eventData = new GameEvent();
                this.eventData.parseJSON(jsonObj["eventData"]);
            }
            
            if(jsonObj.ContainsKey("selectedTeamIndex")) {
                this.selectedTeamIndex = jsonObj["selectedTeamIndex"].AsInt;
            }
            
            // Missing in some saves; the default of 100 is then kept.
            if(jsonObj.ContainsKey("stamina")) { 
                this.stamina = jsonObj["stamina"].AsInt;
            }
            
            
            // Quests, reviews and garbage are required arrays.
            this.quests = JsonArray2List<Quest>(jsonObj["quests"]);
            
            this.reviews = JsonArray2List<Review>(jsonObj["reviews"]);
            
            this.garbages = JsonArray2List<Garbage>(jsonObj["garbages"]);
            
            
            if(jsonObj.ContainsKey("stashItems")) {
                // Storage items are parsed by GameManager because items come in several kinds; a
                // missing key or a null result gives an empty list.
                this.stashItems = Singleton<GameManager>.Instance.parseItemListJson(jsonObj["stashItems"].AsArray);
            }
            
            if(this.stashItems == null) {
                this.stashItems = new List<Item>();
            }
            
            // Lost items use the same item parser but are required.
            this.lostItems = Singleton<GameManager>.Instance.parseItemListJson(jsonObj["lostItems"].AsArray);
            
            this.lostGolds = JsonArray2IntList(jsonObj["lostGolds"]);
            
            this.lostMaterials = JsonArray2IntList(jsonObj["lostMaterials"]);
            
            this.materialProducts = JsonArray2List<MaterialProduct>(jsonObj["materialProducts"]);
            
            this.unlockedLandIndexs = JsonArray2IntList(jsonObj["unlockedLandIndexs"]);
            
            this.tavernMonsters = JsonArray2List<Monster>(jsonObj["tavernMonsters"]);
            
            this.customers = JsonArray2List<Monster>(jsonObj["customers"]);
            
            this.deadCustomers = JsonArray2List<Monster>(jsonObj["deadCustomers"]);
            
            this.viewedEquipments = JsonArray2IntList(jsonObj["viewedEquipments"]);
            
            // Missing options keep the empty dictionary from the field initializer.
            if(jsonObj.ContainsKey("settingDic")) {
                this.settingDic = JsonObject2Dic(jsonObj["settingDic"]);
            }
            
            // Enum-keyed dictionaries are parsed with their key type given explicitly.
            this.skillDic = JsonObject2Dic<PlayerSkill.Type, int>(jsonObj["skillDic"]);
            
            this.toolDic = JsonObject2Dic<BossItem.Type, int>(jsonObj["toolDic"]);
            
            this.materials = JsonObject2Dic<ItemMaterial.Type, int>(jsonObj["materials"]);
            
            this.unlockedCreatureTypes = JsonObject2Dic<Monster.Type, int>(jsonObj["unlockedCreatureTypes"]);
            
            this.learnedWeaponPrototypes = JsonObject2Dic(jsonObj["learnedWeaponPrototypes"]);
            
            this.learnedArmorPrototypes = JsonObject2Dic(jsonObj["learnedArmorPrototypes"]);
            
            this.learnedPotionPrototypes = JsonObject2Dic(jsonObj["learnedPotionPrototypes"]);
            
            this.achievementDic = JsonObject2Dic(jsonObj["achievementDic"]);
            
            this.achievementCondDic = JsonObject2Dic(jsonObj["achievementCondDic"]);
            
            this.tipCountDic = JsonObject2Dic(jsonObj["tipCountDic"]);
            
            if(jsonObj.ContainsKey("dailyRewardClaimedDic")) {
                this.dailyRewardClaimedDic = JsonObject2Dic(jsonObj["dailyRewardClaimedDic"]);
            }
            
            if(jsonObj.ContainsKey("teamDic")) {
                this.teamDic = JsonObject2Dic<int, string>(jsonObj["teamDic"]);
            }
            
            if(jsonObj.ContainsKey("storyDic")) {
                this.storyDic = JsonObject2Dic<int, bool>(jsonObj["storyDic"]);
            }
            
            if(jsonObj.ContainsKey("killBossDic")) {
                this.killBossDic = JsonObject2Dic<Monster.Type, bool>(jsonObj["killBossDic"]);
            }
            
            if(jsonObj.ContainsKey("prototypeFamiliarDic")) {
                this.prototypeFamiliarDic = JsonObject2Dic(jsonObj["prototypeFamiliarDic"]);
            }
            
            //Parse Equipment list
            this.equipments = new List<Equipment>();
            // Equipment is rebuilt one entry at a time because rack types need the Rack subclass;
            // entries without a type key or that are not objects are skipped.
            if(jsonObj.ContainsKey("equipments")) {
                JsonData equipmentsJObj = jsonObj["equipments"];
                if(equipmentsJObj.IsArray) {
                    List<JsonData> jList = equipmentsJObj.AsArray;
                    foreach(JsonData jData in jList) {
                        if(jData.IsObject) {
                            IDictionary<string, JsonData> jObj = jData.AsObject;
                            //需先取得設備類型
                            if(jObj.ContainsKey("type")) {
                                // The type is read before parsing so the right class can be
                                // created.
                                Equipment.Type eqType = (Equipment.Type)jObj["type"].AsInt;
                                
                                // The three rack types become Rack objects, which getRacks and
                                // isShopItemExisted later cast back to Rack; all other types stay
                                // plain Equipment.
                                if(eqType == Equipment.Type.WeaponRack
                                || eqType == Equipment.Type.ArmorRack
                                || eqType == Equipment.Type.PotionRack
                                ) {
                                    Rack rack = new Rack();
                                    rack.parseJSON(jData);
                                    this.equipments.Add(rack);
                                }else {
                                    Equipment eq = new Equipment();
                                    eq.parseJSON(jData);
                                    this.equipments.Add(eq);
                                }
                            }//End of - if 取得設備類型
                        }
                    }//End of - foreach(JsonData jData in list)
                }//End of - if(equipmentsJObj.IsArray)
            }//End of - if(jsonObj.ContainsKey("equipments"))
            
            //Parse landRevealedMaterials
            this.landRevealedMaterials = new Dictionary<int, List<ItemMaterial.Type>>();
            // Starts from an empty dictionary, so a save without this key has no revealed
            // materials.
            if(jsonObj.ContainsKey("landRevealedMaterials")) {
                JsonData jsonData2 = jsonObj["landRevealedMaterials"];
                if(jsonData2.IsObject) {
                    IDictionary<string, JsonData> jObj = jsonData2.AsObject;
                    foreach(string strKey in jObj.Keys) {
                        int intKey = 0;
                        // Keys that are not whole numbers are skipped.
                        if(int.TryParse(strKey, out intKey)) {
                            JsonData revealedListJson = jObj[strKey];
                            List<ItemMaterial.Type> revealedList = JsonArray2EnumList<ItemMaterial.Type>(revealedListJson);
                            this.landRevealedMaterials.Add(intKey, revealedList);
                        }
                    }//End of - foreach(string strKey in jObj.Keys)
                }//End of - if(jsonData2.IsObject)
            }//End of - if(jsonObj.ContainsKey("landRevealedMaterials"))
            
            //@Modify - 取得採集到的資源
            this.pickedMoney = jsonObj["pickedMoney"].AsInt;
            // Picked resources are read here, but load then calls init, which clears them.
            this.pickedGems = jsonObj["pickedGems"].AsInt;
            this.pickedMaterials = JsonObject2Dic<ItemMaterial.Type, int>(jsonObj["pickedMaterials"]);
            this.pickedItems = Singleton<GameManager>.Instance.parseItemListJson(jsonObj["pickedItems"].AsArray);
            this.pickedRecipes = JsonArray2List<Recipe>(jsonObj["pickedRecipes"]);
            
            
            //
            // 统计数值
            //
            this.totalSoldWeapons = jsonObj["totalSoldWeapons"].AsInt;
            this.totalSoldArmors = jsonObj["totalSoldArmors"].AsInt;
            this.totalSoldPotions = jsonObj["totalSoldPotions"].AsInt;
            // This counter and totalInvitedTavernMonsters are optional; the others are required.
            if(jsonObj.ContainsKey("totalInvitedCustomers")) {
                this.totalInvitedCustomers = jsonObj["totalInvitedCustomers"].AsInt;
            }
            this.totalRecommendItems = jsonObj["totalRecommendItems"].AsInt;
            this.totalCatchedThieves = jsonObj["totalCatchedThieves"].AsInt;
            this.totalEarnedMoney = jsonObj["totalEarnedMoney"].AsInt;
            this.totalMadeWeapons = jsonObj["totalMadeWeapons"].AsInt;
            this.totalMadeArmors = jsonObj["totalMadeArmors"].AsInt;
            this.totalMadePotions = jsonObj["totalMadePotions"].AsInt;
            this.totalMadeEpicItems = jsonObj["totalMadeEpicItems"].AsInt;
            this.totalEnchantCount = jsonObj["totalEnchantCount"].AsInt;
            this.totalRepairCount = jsonObj["totalRepairCount"].AsInt;
            this.totalUpgradeCount = jsonObj["totalUpgradeCount"].AsInt;
            this.totalAdventures = jsonObj["totalAdventures"].AsInt;
            this.totalCollectedGarbages = jsonObj["totalCollectedGarbages"].AsInt;
            this.totalCollectedGoldCoins = jsonObj["totalCollectedGoldCoins"].AsInt;
            this.totalCollectedItems = jsonObj["totalCollectedItems"].AsInt;
            this.totalCuttedTrees = jsonObj["totalCuttedTrees"].AsInt;
            this.totalDugRocks = jsonObj["totalDugRocks"].AsInt;
            this.totalCollectedHerbs = jsonObj["totalCollectedHerbs"].AsInt;
            this.totalKilledEnemies = jsonObj["totalKilledEnemies"].AsInt;
            if(jsonObj.ContainsKey("totalInvitedTavernMonsters")) {
                this.totalInvitedTavernMonsters = jsonObj["totalInvitedTavernMonsters"].AsInt;
            }
            
            
            // Reached only when every required read succeeded.
            return true;
        }catch(Exception e) {
            // Any failure makes the method return false, and load then puts the previous instance
            // back.
            Utils.logError("get exception: " + e);
        }
        
        return false;
    }//End of - parseJSON
    #endregion
    
    
    /// <summary>
    /// True when at least one achievement has reached its goal and has not been claimed. It relies
    /// on getAchievementList returning a list.
    /// </summary>
    public bool isHaveReachedAchievement() {
        List<Achievement> aList = this.getAchievementList();
        foreach(Achievement a in aList) {
            if(a.isReachGoal() && !a.isWon()) {
                return true;
            }
        }//End of - foreach
        return false;
    }//End of - isHaveReachedAchievement
    
    
    /// <summary>
    /// Counts learned prototypes across all types and levels and stores the counts in
    /// weapon_master, armor_master and potion_master.
    /// </summary>
    public void checkPrototypeAchievements() {
        //Weapon master
        int count = 0;
        // Weapons check 8 types at levels 1 to 10, so the count is at most 80; armor below has the
        // same limits.
        for(int i = 0; i < 8; i++) {
            for(int lv = 0; lv < 10; lv++) {
                Weapon.Type type = (Weapon.Type)(1 + i);
                int level = lv + 1;
                if(this.isLearnedWeaponPrototype(type, level)) {
                    count ++;
                }
            }//End of - for loop
        }
        this.achievementDic["weapon_master"] = count;
        
        //Armor master
        count = 0;
        for(int i = 0; i < 8; i++) {
            for(int lv = 0; lv < 10; lv++) {
                Armor.Type type = (Armor.Type)(1 + i);
                int level = lv + 1;
                if(this.isLearnedArmorPrototype(type, level)) {
                    count ++;
                }
            }//End of - for loop
        }
        this.achievementDic["armor_master"] = count;
        
        //Potion master
        count = 0;
        // Potions check 18 types at levels 1 to 5, so the count is at most 90.
        for(int i = 0; i < 18; i++) {
            for(int lv = 0; lv < 5; lv++) {
                Potion.Type type = (Potion.Type)(1 + i);
                int level = lv + 1;
                if(this.isLearnedPotionPrototype(type, level)) {
                    count ++;
                }
            }//End of - for loop
        }
        this.achievementDic["potion_master"] = count;
    }//End of - checkPrototypeAchievements
    
    
    /// <summary>
    /// Copies current totals into achievementDic. These entries hold present values rather than
    /// running totals, so they can also go down, for example richman after spending.
    /// </summary>
    public void checkAchievements() {
        //Explorer, 探險家 (解鎖全地圖)
        if(this.unlockedLandIndexs != null) {
            // Skipped while the land list is null, leaving the old explorer value.
            this.achievementDic["explorer"] = this.unlockedLandIndexs.Count;
        }
        
        //Richman, 大富翁
        this.achievementDic["richman"] = this.playerData.money;
        
        //Jeweler, 寶石商
        this.achievementDic["jeweler"] = this.gem;
        
        //GoodRating, 好評如潮 (平均顧客評價)
        if(this.reviews.Count > 15) {
            // Updated only with more than 15 reviews, as the rounded average times ten. Example:
            // 20 reviews summing to 86 give 4.3, stored as 43. With fewer reviews the old value
            // stays.
            this.achievementDic["good_rating"] = Mathf.RoundToInt(this.getAvgReviewScores() * 10);
        }
        
        //UnlockCreature, 博物學家(解鎖的怪物數)
        this.achievementDic["unlock_creature"] = this.unlockedCreatureTypes.Count;
        
        //UnlockMaterial, 礦物專家(解鎖的材料數)
        this.achievementDic["unlock_material"] = this.materials.Count;
        
        //Headhunter, 人才發掘
        this.achievementDic["headhunter"] = this.totalInvitedTavernMonsters;
    }//End of - checkAchievements
    //--[End of - Achievement handling]--
}//End of - class
