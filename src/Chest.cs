/*
 * Spawns a chest in an adventure scene, rolls its quality when none is given, fills it with hidden
 * loot and reveals the loot when the chest is opened. getInstance sets only the scene and quality,
 * so initContent must run next: it rolls the quality, generates the contents and swaps the sprite
 * and open animation to match. generateContents fills the shared contents list through the
 * generate helpers, and setupContents then parks each piece, hidden, at the chest. A click sends
 * the player to the chest, getOpenPos gives a spot beside it, and open reveals the contents, makes
 * them jump out and fades the chest away.
 */
using System.Collections.Generic;
using UnityEngine;

public class Chest : MyObject {
    public enum Quality {
        Unknown = 0,
        Normal = 1,
        Magic,
        Rare,
        Epic,
    };
    /// <summary>
    /// Percentages compared against Utils.randomInt(100) or passed to Utils.chance: decideQuality
    /// reads the epic and magic values, and generateContents reads the recipe and gem values.
    /// </summary>
    public const int QUALITY_EPIC_CHANCE = 10;
    public const int QUALITY_RARE_CHANCE = 20;
    public const int QUALITY_MAGIC_CHANCE = 30;
    public const int CONTAIN_RECIPE_CHANCE = 40;
    public const int CONTAIN_RECIPE_CHANCE_PER_QUALITY = 10;
    public const int CONTAIN_GEM_CHANCE = 15;

    /// <summary>
    /// Left at Unknown, initContent rolls a quality; any other value set through getInstance is
    /// kept.
    /// </summary>
    public Quality quality = Quality.Unknown;

    /// <summary>
    /// Set by getInstance. The generate helpers read its land for levels and hand it to each loot
    /// object, so it must be non-null before initContent runs.
    /// </summary>
    protected AdventureScene scene = null;

    /// <summary>
    /// Guards open, so the sound, reveal and fade-out happen once.
    /// </summary>
    protected bool bOpened = false;

    /// <summary>
    /// Loot built by generateContents, placed and hidden by setupContents, and revealed by
    /// showContents.
    /// </summary>
    protected List<GameObject> contents = new List<GameObject>();
    /// <summary>
    /// Passed to jumpRandomly for every content piece; subclasses can change it.
    /// </summary>
    protected float contentJumpPower = 1f;
    /// <summary>
    /// Returns null when the prefab can't be loaded. Only the scene and quality are set here, so
    /// the caller still has to run initContent.
    /// </summary>
    public static Chest getInstance(AdventureScene aScene, Quality aQuality) {
        GameObject prefab = Resources.Load("Prefabs/Chest", typeof(GameObject)) as GameObject;
        if (prefab != null) {
            GameObject go = MonoBehaviour.Instantiate(prefab) as GameObject;
            go.name = "Chest";
            Chest chest = go.GetComponent<Chest>();
            chest.scene = aScene;
            chest.quality = aQuality;
            return chest;
        }
        return null;
    }
    public virtual void initContent() {
        // Quality is rolled before generateContents because the loot table is chosen by quality.
        if (quality == Quality.Unknown) {
            decideQuality();            
        } 
        generateContents();
        // The letter suffix picks the matching art, e.g. Rare gives sprite chest_c_1 and clip
        // open_chest_c. An unmatched quality logs a warning and keeps the Normal art "a".
        string qStr = "a";
        switch (quality) {
            case Quality.Normal:
                qStr = "a";
                break;
            case Quality.Magic:
                qStr = "b";
                break;
            case Quality.Rare:
                qStr = "c";
                break;
            case Quality.Epic:
                qStr = "d";
                break;
            default:
                logWarning("cannot find matched quality... " + quality);
                break;
        }
        string spriteName = "chest_" + qStr + "_1";
        changeSprite(spriteName);
        string filename = "open_chest_" + qStr;
        changeAnimator(filename);        
    }
    
    #region Chest

    bool changeSprite(string spriteName) {
        
        // Returns false and logs an error when the sheet has no sprite of that name, leaving the
        // current sprite in place.
        Sprite newSprite = Utils.getSpriteFromSheet(spriteName);
        if (newSprite != null) {
            Utils.changeSprite(this, newSprite);
            return true;
        }
        logError("cannot find the sprite...");
        return false;
    }

    void changeAnimator(string filename) {
        Animator animator = GetComponent<Animator>();
        // Wraps the shared chest controller in an override so each chest can play its own open
        // clip without changing the shared asset. The controller must be set on the override
        // before its clip slot can be replaced.
        RuntimeAnimatorController rac = Resources.Load("Animations/AnimController/chest-anim", typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
        AnimatorOverrideController aoc = new AnimatorOverrideController();
        aoc.runtimeAnimatorController = rac;     // set the anim. controller for the override controller
        AnimationClip openChestAnim = Resources.Load("Animations/" + filename, typeof(AnimationClip)) as AnimationClip;
        aoc["open_chest_a"] = openChestAnim;  //specify the clip to replace with the custom one
        animator.runtimeAnimatorController = aoc;   //assign the override instead of the original controller
    }

    void decideQuality() {
        // Cumulative bands: rolls below 10 give Epic, 10–29 Rare, 30–59 Magic and the rest Normal;
        // e.g. a roll of 45 gives Magic.
        int rnd = Utils.randomInt(100);
        if (rnd < QUALITY_EPIC_CHANCE) {
            quality = Quality.Epic;
        } else if (rnd < QUALITY_MAGIC_CHANCE) {
            quality = Quality.Rare;
        } else if (rnd < (QUALITY_MAGIC_CHANCE + 30)) {
            quality = Quality.Magic;
        } else {
            quality = Quality.Normal;
        }
    }
    #endregion

    #region Events
    protected override void OnMouseUpAsButton() {
        log(">>>>>>>>>> did click chest...");
        base.OnMouseUpAsButton();
        if (scene != null) {
            // Clicks that land on GUI are ignored, so pressing a control over the chest doesn't
            // also send the player walking.
            if (!Utils.isClickingGUI()) {
                scene.makePlayerGoToTarget(gameObject);
            }
        }
    }
    #endregion

    #region Actions

    public virtual Vector2 getOpenPos(bool bFromLeft) {
        // From the collider position, y drops by half the height less 0.1, and x moves half the
        // width plus a 0.15 margin toward the chosen side; e.g. a 1×1 collider opened from the
        // left gives an offset of (-0.65, -0.4).
        Vector2 rPos = Utils.getColliderPosition(this);
        Vector2 rSize = Utils.getColliderSize(this);
        float w = rSize.x;
        float h = rSize.y;
        rPos.y -= (h / 2 - 0.1f);

        float margin = 0.15f;
        if (bFromLeft) {
            rPos.x -= (w / 2 + margin);
        } else {
            rPos.x += (w / 2 + margin);
        }
        return rPos;
    }
	
    public virtual void open()
    {
        if (!bOpened) {
            bOpened = true;
			SoundManager.play("open_chest");
            // A chest without an Animator skips this step and still opens.
            if (GetComponent<Animator>() != null) {
                GetComponent<Animator>().enabled = true;
            }
                
            showContents();

			// Touch is turned off so the fading chest can't be clicked again.
			disableTouch();

            // The chest starts fading only after 0.5 s. The null checks cover a chest destroyed
            // before the delay ends, since Unity compares destroyed objects equal to null.
            Utils.delayProcess(0.5f, delegate () {
                if (this != null && gameObject != null) {
                    Fade.OutAndDestroy(gameObject, 0.5f);
                }
            });
        }
    }
    #endregion

    #region Contents

    void generateContents() {
        // One roll picks the material mix for Normal and Magic chests, and for Rare and Epic
        // whether the item gets the lower or higher quality; e.g. a roll of 70 in a Rare chest
        // gives a Magic item.
        int rnd = Utils.randomInt(100);
		// Base stack size: materials vary it by a third (8 to 16) and gold by its full size, so
		// Rare's 6 gold becomes 0 to 12.
		int count = 12;
        switch (quality) {
            case Quality.Normal:
                if (rnd < 33) {
                    generateWoods(count);
                } else if (rnd < 66) {
                    generateOres(count);
                } else {
                    generateHerbs(count);
                }
                // Recipe odds rise with quality: 40, 50, 60 and 70 percent.
                if (Utils.chance(CONTAIN_RECIPE_CHANCE)) {        // decide if it contains
                    generateRecipe();
                }
                break;
            case Quality.Magic:
                if (rnd < 33) {
                    generateWoods(count);
                    generateOres(count);
                } else if (rnd < 66) {
                    generateOres(count);
                    generateHerbs(count);
                } else {
                    generateHerbs(count);
                    generateWoods(count);
                }
                if (Utils.chance(50)) {        // decide if it contains
                    generateRecipe();
                }
                break;
            case Quality.Rare:
				generateWoods(count);
				generateOres(count);
                generateHerbs(count);
                generateGolds(count/2);
				Item.Quality itemQuality = rnd < 50 ? Item.Quality.Normal: Item.Quality.Magic;
				genrateItem(itemQuality);
                if (Utils.chance(60)) {        // decide if it contains
                    generateRecipe();
                }
                if (Utils.chance(CONTAIN_GEM_CHANCE)) {        // decide if it contains
                    generateGems(1);
                }
                break;
            case Quality.Epic:
				generateWoods(count);
				generateOres(count);
                generateHerbs(count);
                generateGolds(count);
				itemQuality = rnd < 50 ? Item.Quality.Rare: Item.Quality.Epic;
				genrateItem(itemQuality);
                if (Utils.chance(70)) {        // decide if it contains
                    generateRecipe();
                }
                if (Utils.chance(CONTAIN_GEM_CHANCE)) {        // decide if it contains
                    generateGems(1);
                }
                break;
        }
        // A quality with no case, such as Unknown, adds nothing, and setupContents then gets an
        // empty list.
        setupContents();
    }

    /// <summary>
    /// Setups the contents. 把生成的 contents 放到箱子所在的 Layer 上，并 hide 掉.
    /// </summary>
    protected virtual void setupContents() {
        // Contents move to the chest's parent rather than under the chest, so they survive when
        // open fades and destroys the chest.
        foreach (GameObject content in contents) {
            MyObject myObj = content.GetComponent<MyObject>();
            myObj.transform.SetParent(transform.parent);
            Vector3 pos = transform.position;
            pos.z = 0;
            myObj.transform.position = pos;
            myObj.initSortingOrder(0);
            myObj.setVisible(false);
        }        
    }

    /// <summary>
    /// So arrange how to show all the contents when chest is opened
    /// </summary>
    protected virtual void showContents() {
        foreach (GameObject content in contents) {
            // Pieces destroyed between generation and opening are skipped.
            if (content.gameObject != null) {
                MyObject myObj = content.GetComponent<MyObject>();
                myObj.setVisible(true);
                myObj.jumpRandomly(contentJumpPower);
            }
        }
    }

    #region Generate specific contents

    protected void generateGolds(int count, bool bRandom = true) {
        // With delta equal to count, the range runs from 0 to twice count, so a chest may hold no
        // gold.
        if (bRandom) {
            int delta = count;
            int count1 = count - delta;
            int count2 = count + delta;
            count = Utils.randomIntWithin(count1, count2);
        }
        // Gold value follows the land's lowest monster level.
        Land land = scene.getLand();
        for (int n = 0; n < count; n++) {
            Gold gold = Gold.getInstanceByLv(land.minMonsterLv, 1f);
            gold.adventureScene = scene;
            // Loot is created with triggering off; CollectableObject.afterJump turns it on when
            // bAutoSetTriggerFlag is set.
            gold.setTriggerFlag(false);
            contents.Add(gold.gameObject);
        }        
    }

    protected void generateGems(int count) {
        for (int n = 0; n < count; n++) {
            Gem gem = Gem.getInstance();
            gem.adventureScene = scene;
            contents.Add(gem.gameObject);
        }
    }

    /// <summary>
    /// Wood, ore and herb differ only in the base type 100, 200 or 300, to which generateMaterials
    /// adds a level tier.
    /// </summary>
    protected void generateWoods(int count, bool bRandom = true) {
        generateMaterials(count, 100, bRandom);
    }

    protected void generateOres(int count, bool bRandom = true) {
        generateMaterials(count, 200, bRandom);
    }

    protected void generateHerbs(int count, bool bRandom = true) {
        generateMaterials(count, 300, bRandom);
    }

	protected void generateMaterials(int count, int baseType, bool bRandom = true) {
        if (bRandom) {
            // e.g. count 12 gives delta 4 and a count drawn between 8 and 16.
            int delta = count / 3;
            int count1 = count - delta;
            int count2 = count + delta;
            count = Utils.randomIntWithin(count1, count2);
        }
		Land land = scene.getLand();
		// Tiers are monster levels divided by 10 and capped at 9, e.g. levels 35 to 120 give tiers
		// 3 to 9. Each piece rolls its own tier in that range and adds it to baseType, so an ore
		// of tier 3 is type 203.
		int minLv = land.minMonsterLv/ 10;
		int maxLv = land.maxMonsterLv / 10;	// avoid go too high to 10
		if (minLv > 9) {
			minLv = 9;
		}
		if (maxLv > 9) {
			maxLv = 9;
		}

        for (int n = 0; n < count; n++) {
			int rnd =  Utils.randomIntWithin(minLv, maxLv);
			int materialTypeInt = rnd + baseType;
			ItemMaterial material = ItemMaterial.getInstance((ItemMaterial.Type)materialTypeInt);
            // A type with no material is logged and skipped, so the chest gets fewer pieces than
            // counted.
            if (material != null) {
                material.adventureScene = scene;
                material.setTriggerFlag(false);
                contents.Add(material.gameObject);
			} else {
				logWarning("cannot generate the material: " + baseType);
			}
        }
    }


	protected void genrateItem(Item.Quality itemQuality) {
		Land land = scene.getLand();
		int rnd = Utils.randomInt(100);
		// Item level is the lowest monster level over 10 plus one, e.g. 35 gives level 4.
		int itemLv = land.minMonsterLv/10 + 1;
		Item item = null;
		// Rare and higher qualities split evenly between weapon and armor. Lower ones split three
		// ways, and potions take their own level (lowest monster level over 20 plus one) with
		// Unknown quality.
		if (itemQuality >= Item.Quality.Rare) {
			// rare item
			if (rnd < 50) {
				// weapon
				item = Weapon.getInstance(Weapon.Type.Unknown, itemLv, itemQuality);
			} else {
				item = Armor.getInstance(Armor.Type.Unknown, itemLv, itemQuality);
			}
		} else {
			// normal item
			if (rnd < 33) {
				// weapon
				item = Weapon.getInstance(Weapon.Type.Unknown, itemLv, itemQuality);
			} else if (rnd < 66) {
				// Armor
				item = Armor.getInstance(Armor.Type.Unknown, itemLv, itemQuality);
			} else {
				itemLv = land.minMonsterLv/20 + 1;
				item = Potion.getInstance(Potion.Type.Unknown, itemLv, Item.Quality.Unknown);
			}
		}
		// The item is wrapped in a CollectableItem so it can lie on the ground and be picked up.
		CollectableItem cItem = CollectableItem.getInstance(item);
		cItem.adventureScene = scene;
		cItem.setTriggerFlag(false);
		contents.Add(cItem.gameObject);
	}
    protected void generateRecipe() {
        Land land = scene.getLand();
        int paperLv = 1;
        int rnd = Utils.randomInt(100);
        RecipeObject recipeObj = null;
        string debugStr = string.Empty;
		// Recipe level comes from the midpoint of the land's monster levels, e.g. 30 and 50 give
		// 40.
		int landLv = (land.minMonsterLv + land.maxMonsterLv)/2;
        if (rnd < 33) {
            // weapon
            debugStr = "weapon";
			paperLv = landLv / 10;
            // e.g. landLv 40 tries level 5 and then 6; once capped at 10, both tries use 10.
            for (int n = 0; n < 2; n++) {       // 如果该等级已习得所有, 就往上升一个等级再试试 (但最多只能生成 10 级的配方 => 20: 1 chance, 21 or higher)
                paperLv++;
                if (paperLv > 10) {
                    paperLv = 10;
                }
                List<Weapon.Type> list = GameData.instance.getUnlearnedWeaponPrototypeList(paperLv);
                if (list != null && list.Count > 0) {
                    int wRnd = Utils.randomInt(list.Count);
                    Weapon.Type type = list[wRnd];
                    recipeObj = RecipeObject.getInstance(Item.Kind.Weapon, (int)type, paperLv);
                }
                if (recipeObj != null) {
                    break;
                }
            }
        } else if (rnd < 66) {
            // armor
            debugStr = "armor";
			paperLv = landLv / 10;
            for (int n = 0; n < 2; n++) {       // 如果该等级已习得所有, 就往上升一个等级再试试 (但最多只能生成 10 级的配方 => 20: 1 chance, 21 or higher)
                paperLv++;
                if (paperLv > 10) {
                    paperLv = 10;
                }
                List<Armor.Type> list = GameData.instance.getUnlearnedArmorPrototypeList(paperLv);
                if (list != null && list.Count > 0) {
                    int wRnd = Utils.randomInt(list.Count);
                    Armor.Type type = list[wRnd];
                    recipeObj = RecipeObject.getInstance(Item.Kind.Armor, (int)type, paperLv);
                }
                if (recipeObj != null) {
                    break;
                }
            }
        } else {
            // potion
            debugStr = "potion";
			// Potions try a single level, landLv/20 + 1 capped at 5, with no retry; e.g. landLv 40
			// gives level 3.
			paperLv = landLv / 20 + 1;
            if (paperLv > 5) {                                  // 最多只能生成 5 级的配方 => 10
                paperLv = 5;
            }
            List<Potion.Type> list = GameData.instance.getUnlearnedPotionPrototypeList(paperLv);
            if (list != null && list.Count > 0) {
                int wRnd = Utils.randomInt(list.Count);
                Potion.Type type = list[wRnd];
                recipeObj = RecipeObject.getInstance(Item.Kind.Potion, (int)type, paperLv);
            }
        }
        // When nothing is unlearned at the tried levels, no recipe is added and only a log line is
        // written.
        if (recipeObj != null) {
            recipeObj.adventureScene = scene;
            recipeObj.setTriggerFlag(false);
            contents.Add(recipeObj.gameObject);
            log("the chest contains a lv " + paperLv + " " + debugStr + " recipe.");
        } else {
            log("try to generate a lv " + paperLv + " " + debugStr + " recipe, but it doesn't have a suitable one...");
        }
    }

    #endregion // contents :: Generate specific contents

    #endregion // contents

}
