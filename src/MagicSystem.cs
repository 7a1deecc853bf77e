/*
 * Carries out battle spells. Each public perform method takes a caster, a Magic record and an
 * extra multiplier, asks the scene for targets, spawns visual objects and then applies damage,
 * healing, resurrection or summoning. Most amounts are the caster's random intelligence roll times
 * the magic's effectFactor, its level factor, a resistance factor where one applies, and the extra
 * multiplier, rounded to an int. Several spells apply their effect later, in a tween completion or
 * bullet hit callback, so those values are read at impact time. Chain spells run as coroutines
 * that wait between jumps. effectLayer is cached in Start, so methods that parent objects to it
 * need Start to have run first.
 */
using UnityEngine;

using DigitalRuby.ThunderAndLightning;

using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class MagicSystem : MonoBehaviour {

	const bool SHOW_DEBUG_LOG = false;

	public AdventureScene scene;

    public LightningBoltPrefabScriptBase lightningBoltPrefab;

	/// <summary>
	/// Parent for spawned effect objects, taken from the scene in Start and null before then.
	/// </summary>
	Transform effectLayer;

	// Use this for initialization
	void Start () {
		this.effectLayer = this.scene.getEffectLayer ();
	}

	/// <summary>
	/// Hands the offset to MyObject.initSortingOrder and returns its result. Returns -1 with a
	/// warning when the object has no MyObject component.
	/// </summary>
	public int setSortingOrder(GameObject obj, int offset = 0) {
		MyObject my = obj.GetComponent<MyObject> ();
		if (my != null) {
			return my.initSortingOrder(offset);
		} else {
			Utils.logWarning("there is no MyObject component exited.");
			return -1;
		}	
	}

	/// <summary>
	/// Fires arrows at up to targetNumber random attackable hostiles. Each arrow flies for 0.5 s
	/// and deals physical damage only when it lands, using the target's AC at that moment and a
	/// fresh intelligence roll per arrow.
	/// </summary>
	public void performArrowRain(MonsterSprite caster, Magic magic, float extraEffectFactor = 1.0f) {

		List<MonsterSprite> targetList = this.scene.getHostileTargetsWithin(caster, magic.range, false);
		if (targetList != null) {
			int max = magic.targetNumber;
			float levelFactor = magic.getLevelFactor();

			bool playSound = true;
			int count = 0;
			// The prefab is loaded on every cast. If it is missing, the spell does nothing.
			GameObject prefab = Resources.Load ("Prefabs/bullet_arrow", typeof(GameObject)) as GameObject;
			if (prefab != null) {
				// Shuffling makes the subset chosen at random when more targets are in range than
				// targetNumber allows.
				Utils.shuffle<MonsterSprite>(targetList);
				foreach (MonsterSprite target in targetList) {

					if (target.isAttackable()) {
						GameObject obj = UnityEngine.Object.Instantiate (prefab);
						obj.name = "icicle animation";
						obj.transform.SetParent (this.effectLayer);
						obj.transform.rotation = Quaternion.Euler (0, 0, 135);
						Vector2 toPos = target.getHitPos ();
						// The arrow starts 5 units left of and 5 units above the hit point, so it
						// falls diagonally. A hit point of (2, 1) gives a start of (-3, 6).
						Vector2 fromPos = toPos;
						fromPos.x -= 5.0f;
						fromPos.y += 5.0f;
						obj.transform.position = fromPos;
						// Ten above the target's sorting order, so the arrow draws over it.
						Utils.setSortingOrder (obj, target.getSortingOrder () + 10);

						// The end point is pulled back 0.15 along the same diagonal, so (2, 1)
						// becomes (1.85, 1.15).
						float pixel = 0.15f;
						toPos.x -= 1 * pixel;
						toPos.y += 1 * pixel;


						Bullet bullet = obj.GetComponent<Bullet>();
						// The target is stored on the Bullet so the completion callback reads it
						// back from the component.
						bullet.target = target;

						float time = 0.5f;
						obj.transform.DOMove (toPos, time).SetEase (Ease.Linear).OnComplete( () => {
							Bullet b = obj.GetComponent<Bullet>();
							MonsterSprite t = b.target;
							int physicalResist = Monster.calculatePhysicalResist(t.dataobj.getActualAC());
							float resistFactor = Monster.getResistFactor(physicalResist);

							// Example: 40 points, effectFactor 0.5, levelFactor 1.2, resistFactor
							// 0.8 and extra 1 give 40 × 0.6 × 0.8 = 19.2, which rounds to 19.
							float factor = magic.effectFactor * levelFactor;
							int points = caster.dataobj.getRandomIntelligencePoints();
							int dmg = Mathf.RoundToInt(points * factor * resistFactor * extraEffectFactor);
							t.hurt(dmg, caster);
							UnityEngine.Object.Destroy (obj, 0.1f);	
						});

						// Only the first arrow of a cast plays the sound.
						if (playSound) {
							SoundManager.play("bullet_arrow", caster.transform.position);
							playSound = false;
						}

						// count advances only for attackable targets, so unattackable ones don't
						// use up the targetNumber quota.
						count++;
						if (count >= max) {
							break;
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// Drops one meteor on a random attackable hostile. On landing it spawns an explosion and deals
	/// fire damage to that target and its allies within 1.0 units.
	/// </summary>
	public void performMeteor(MonsterSprite caster, Magic magic, float extraEffectFactor = 1.0f) {
		MonsterSprite target = this.scene.getARandomAttackableHostileTargetWithin (caster, magic.range, null);
        if (target != null)
        {
			Vector2 toPos = target.getFootPos();

            Vector2 fromPos = toPos;
            fromPos.x -= 5.0f;
            fromPos.y += 5.0f;

			GameObject obj = Utils.createSpriteGameObject("meteor", null);
			obj.name = "Meteor";
			obj.transform.SetParent(this.scene.getEffectLayer());
            obj.transform.position = fromPos;

			Vector2 size = Utils.getBoundarySize (obj);
			// Offsets the landing point by the meteor sprite's size. A 2 × 1.5 sprite moves the
			// end point 0.4 left and 0.33 up.
			toPos.x -= (size.x/2 - 0.6f);
			toPos.y += (size.y/2 -0.42f);
			Utils.setSortingOrder (obj, target.getSortingOrder()+ 10);

            float time = 0.5f;
            obj.transform.DOMove (toPos, time).SetEase (Ease.Linear).OnComplete( () => {

                GameObject exploObj =  Utils.createAnimationGameObject ("anim_explosion_1", "explosion-anim", "anim_atlas");
				exploObj.name = "Explosion";
                exploObj.transform.SetParent (obj.transform.parent);
                exploObj.transform.localScale = new Vector2(0.7f, 0.7f);
				// The explosion's vertical position comes from both sprite heights. Landing y 3,
				// meteor height 1.5 and explosion height 1 give 3 − 0.75 + 0.6 = 2.85.
				Vector2 exploPos = toPos;
				exploPos.y -= (size.y/2);
				Vector2 exploBoundarySize = Utils.getBoundarySize(exploObj);
				exploPos.y += (exploBoundarySize.y/2 + 0.1f);
				exploObj.transform.position = exploPos;
				Utils.setSortingOrder (exploObj, target.getSortingOrder() + 10);
                exploObj.AddComponent<AnimationAutoDestroy>();


				// The splash set is the struck target's allies within 1.0 units, with the target
				// itself appended to the list.
				List<MonsterSprite> monsterList = this.scene.getFriendlyTargetsWithin(target, 1.0f, true);
				monsterList.Add(target);
				// Here the level factor and each intelligence roll are read at impact, not when
				// the spell is cast.
				float levelFactor = magic.getLevelFactor ();
				foreach (MonsterSprite monster in monsterList) {
					if (monster.isAttackable()) {
						float resistFactor = Monster.getResistFactor (monster.dataobj.r_fireResist);
						float factor = magic.effectFactor * levelFactor;
						int points = caster.dataobj.getRandomIntelligencePoints();
						int dmg = Mathf.RoundToInt(points * factor * resistFactor * extraEffectFactor);
						monster.hurt(dmg, caster);
					}
				}

                UnityEngine.Object.Destroy (obj, 0.1f);
            });

			SoundManager.play("meteor", caster.transform.position);
       }
	}


    /// <summary>
    /// Deals ice damage right away to up to targetNumber random attackable hostiles. The icicle
    /// animation only marks the hit and carries no callback.
    /// </summary>
    public void performIcicle(MonsterSprite caster, Magic magic, float extraEffectFactor = 1.0f)
    {
        List<MonsterSprite> targetList = scene.getHostileTargetsWithin(caster, magic.range, false);
        if (targetList != null)
        {
            int max = magic.targetNumber;
            float levelFactor = magic.getLevelFactor();

            bool playSound = true;
            int count = 0;
            GameObject prefab = Resources.Load ("Prefabs/anim_icicle_prefab", typeof(GameObject)) as GameObject;
            if (prefab != null) {
                Utils.shuffle(targetList);
                foreach (MonsterSprite target in targetList)
                {
                    if (target.isAttackable())
                    {
                        float resistFactor = Monster.getResistFactor(target.dataobj.r_iceResist);

                        float factor = magic.effectFactor * levelFactor;
                        int points = caster.dataobj.getRandomIntelligencePoints();
                        int dmg = Mathf.RoundToInt(points * factor * resistFactor * extraEffectFactor);
                        target.hurt(dmg, caster);

                            GameObject animationObject =  UnityEngine.Object.Instantiate(prefab) as GameObject;
                            animationObject.name = "icicle animation";
                            animationObject.transform.SetParent(this.effectLayer);

							Vector2 size = Utils.getBoundarySize(animationObject);
							Vector2 toPos = target.getFootPos ();
							// Lifts the animation by half its height minus 0.1 above the foot
							// point. A height of 1 puts its centre 0.4 above the feet.
							toPos.y += (size.y / 2 - 0.1f);
							animationObject.transform.position = toPos;

							Utils.setSortingOrder (animationObject, target.getSortingOrder() + 10);

                        if (playSound)
                        {
							SoundManager.play("icicle", caster.transform.position);
                            playSound = false;
                        }

                        count++;
                        if (count >= max)
                        {
                            break;
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Draws a bolt between two world points through the ThunderAndLightning prefab.
	/// </summary>
	public void playLightningAnim(Vector2 fromPos, Vector2 toPos) {
		this.lightningBoltPrefab.Trigger(fromPos, toPos);
	}

	/// <summary>
	/// Runs as a coroutine because the jumps are spaced out in time.
	/// </summary>
	public void performChainLightning(MonsterSprite caster, Magic magic, float extraEffectFactor = 1.0f) {

		StartCoroutine(processChainLightning(caster, magic, extraEffectFactor));
	}

    /// <summary>
    /// The first jump goes from the caster's hand to a random attackable hostile. Each later jump
    /// goes from the last hit position to a random attackable ally of the previous target, skipping
    /// targets already hit. The chain stops early when no target is found. Damage falls off by jump
    /// index: with effectFactor 0.2, jumps 0 to 3 use 1.0, 0.8, 0.6 and 0.4 times levelFactor.
    /// </summary>
    IEnumerator processChainLightning(MonsterSprite caster, Magic magic, float extraEffectFactor = 1.0f)
    {
        int max = magic.targetNumber;
        float levelFactor = magic.getLevelFactor();
        MonsterSprite prevTarget = null;
        MonsterSprite target = null;
		Vector2 fromPos = Vector2.zero;
		Vector2 toPos = Vector2.zero;
		List<MonsterSprite> chosenList = new List<MonsterSprite>();
        for (int i = 0; i < max; i++) {
            if (i == 0) {
                prevTarget = caster;
                target = this.scene.getARandomAttackableHostileTargetWithin(caster, magic.range, null);
            } else {
                prevTarget = target;
                target = this.scene.getARandomAttackableFriendlyTargetWithin(prevTarget, magic.range, chosenList);
            }
            if (target != null)
            {
				// Recording each hit target keeps later jumps from returning to it.
				chosenList.Add(target);
                float resistFactor = Monster.getResistFactor(target.dataobj.r_lightningResist);
                float factor = (1 - i * magic.effectFactor) * levelFactor;
                int points = caster.dataobj.getRandomIntelligencePoints();
                int dmg = Mathf.RoundToInt(points * factor * resistFactor * extraEffectFactor);
                target.hurt(dmg, caster);

				if (i == 0) {
					fromPos = caster.getHandPos();
				} else {
					fromPos = toPos;
				}
				toPos = target.getHitPos ();
				this.playLightningAnim (fromPos, toPos);

				SoundManager.play("attack_lightning", caster.transform.position);

				// The 0.1 s pause staggers the bolts. The scene queries on the next jump see the
				// world as it is after the pause.
				yield return new WaitForSeconds (0.1f);
			} else {
                break;
            }
        }
        yield return null;
    }

	/// <summary>
	/// Shoots a Swarm bullet at each attackable hostile in shuffled order. Poison damage is applied
	/// in the bullet's hit callback.
	/// </summary>
	public void performSwarm(MonsterSprite caster, Magic magic, float extraEffectFactor = 1.0f) {
		List<MonsterSprite> targetList = this.scene.getHostileTargetsWithin (caster, magic.range, false);
		if (targetList != null) {
			int max = magic.targetNumber;
			float levelFactor = magic.getLevelFactor ();

			bool playSound = true;
			int count = 0;
			GameObject prefab = Resources.Load("Prefabs/anim_icicle_prefab", typeof(GameObject)) as GameObject;
			if (prefab != null) {
				Utils.shuffle<MonsterSprite>(targetList);
				foreach (MonsterSprite tmp in targetList) {
					// A per-iteration copy, so each hit callback keeps its own target instead of
					// sharing the loop variable.
					MonsterSprite target = tmp;

					if (target.isAttackable ()) {
						// playSound is passed only for the first bullet and cleared after it.
						Bullet b = caster.shootBullet(Bullet.Type.Swarm, target, null, playSound);
						playSound = false;
						b.onHitCB = delegate(Bullet _b) {
							// At hit time the callback checks that the captured target is alive.
							// It then damages the bullet's target using the captured target's
							// poison resistance.
							if (target.isAlive()) {								
								MonsterSprite tg = _b.target;
								float resistFactor = Monster.getResistFactor (target.dataobj.r_poisonResist);
								float factor = magic.effectFactor * levelFactor;
								int points = caster.dataobj.getRandomIntelligencePoints();
								int dmg = Mathf.RoundToInt(points * factor * resistFactor * extraEffectFactor);
								tg.hurt(dmg, caster);
											
							}
						};

	
					}	

					// Unlike arrow rain, count advances for every listed target, so non-attackable
					// entries still use up the quota.
					count++;
					if (count >= max) {
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Sends one healing bolt to a random living ally. Healing has no resistance factor and is
	/// applied on hit only if the target is still alive.
	/// </summary>
	public void performHeal(MonsterSprite caster, Magic magic, float extraEffectFactor = 1.0f) {

		MonsterSprite target = this.scene.getARandomAliveFriendlyTargetWithin (caster, magic.range, null);
		if (target != null) {
			Bullet bullet = caster.shootBullet (Bullet.Type.HealingBolt, target);
			if (bullet != null) {
				bullet.onHitCB = delegate(Bullet _b) {
					if(target.isAlive()){
						float levelFactor = magic.getLevelFactor ();
						float factor = magic.effectFactor * levelFactor;
						int points = caster.dataobj.getRandomIntelligencePoints();
						int increment = Mathf.RoundToInt(points * factor * extraEffectFactor);
						// The health bar and particle effect appear only when increaseHp reports
						// success.
						if(target.increaseHp(increment)) {
							target.showHealthBar(true);

							Vector2 pos = target.getBodyPos();
							Utils.createParticleEffectGameObject("particle_healing_effect", pos, this.effectLayer);
						}
					}
				};
			}
		}
	}

	public void performCureChain(MonsterSprite caster, Magic magic, float extraEffectFactor = 1.0f) {
		StartCoroutine (processCureChain (caster, magic, extraEffectFactor));
	}

	/// <summary>
	/// Launches up to targetNumber healing beams 0.3 s apart, each from the previous beam's end
	/// point to a new living ally near the previous target. Each beam heals on arrival, with the
	/// same falloff as chain lightning. The sound plays once for the whole chain.
	/// </summary>
	IEnumerator processCureChain(MonsterSprite caster, Magic magic, float extraEffectFactor = 1.0f) {
		int max = magic.targetNumber;
		float levelFactor = magic.getLevelFactor();
		MonsterSprite prevTarget = null;
		MonsterSprite target = null;
		Vector2 fromPos = Vector2.zero;
		Vector2 toPos = Vector2.zero;
		List<MonsterSprite> chosenList = new List<MonsterSprite>();

		SoundManager.play("healing_beam", caster.transform.position);
		for (int i = 0; i < max; i++) {	
			// The caster is re-added on every pass, so the exclusion list can hold it more than
			// once. The list is used only for exclusion.
			chosenList.Add(caster); // exclude myself
			if (i == 0) {
				prevTarget = caster;
			} else {
				prevTarget = target;
			}
			target = this.scene.getARandomAliveFriendlyTargetWithin(prevTarget, magic.range, chosenList);
			if (target != null)
			{
				chosenList.Add(target);
				if (i == 0) {
					fromPos = caster.getHandPos();
				} else {
					fromPos = toPos;
				}
				toPos = target.getHitPos ();
				// The beam is a particle object driven by its Bullet component. The settings below
				// make it slower, keep it from fading on hit and tie it to the caster.
				GameObject obj = Utils.createParticleEffectGameObject("particle_healing_beam", fromPos, this.effectLayer);
				Bullet bullet = obj.GetComponent<Bullet>();
				bullet.speed = 1.5f;
				bullet.bDoFadeOutWhenHit = false;
				bullet.master = caster;
				bullet.target = target;

				int jump = i;
				bullet.onHitCB = delegate (Bullet _b) {
					MonsterSprite tg = _b.target;
					if (tg.isAlive()) {
						// The falloff uses the jump index copied when this beam was launched.
						float factor = (1 - jump * magic.effectFactor) * levelFactor;
						int points = caster.dataobj.getRandomIntelligencePoints();
						int increment = Mathf.RoundToInt(points * factor * extraEffectFactor);
						if (tg.increaseHp(increment))
						{
							tg.showHealthBar(true);
							Vector2 pos = tg.getBodyPos();
							Utils.createParticleEffectGameObject("particle_healing_effect", pos, this.effectLayer);
						}
					}
				};
				
				// Only starts the flight. The coroutine moves on to the next jump after the wait
				// whether or not this beam has arrived.
				bullet.move(fromPos, toPos);

				yield return new WaitForSeconds (0.3f);
			
			} else {
				break;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Gives one random living ally a RestoreHp effect lasting effectTime, with the increment
	/// computed once at cast. A blinking leaf sprite is attached to that ally.
	/// </summary>
	public void performRejuvenation(MonsterSprite caster, Magic magic, float extraEffectFactor = 1.0f) {
        MonsterSprite target = this.scene.getARandomAliveFriendlyTargetWithin(caster, magic.range, null);
        if (target != null)
        {
            int time = magic.effectTime;
            float levelFactor = magic.getLevelFactor();
            float factor = magic.effectFactor * levelFactor;
            int points = caster.dataobj.getRandomIntelligencePoints();
            int increment = Mathf.RoundToInt(points * factor * extraEffectFactor);
            target.affectEffect(Effect.Type.RestoreHp, time, increment);

			GameObject leaf = Utils.createSpriteGameObject("effect_leaf", null);
			leaf.name = "magic leaf";
			leaf.transform.SetParent(target.transform);
			leaf.transform.position = target.getBodyPos();
            leaf.transform.localScale = new Vector2(0.4f, 0.4f);
			// 32767 is the largest value of Unity's 16-bit sorting order, so the leaf draws above
			// everything else in its layer.
			Utils.setSortingOrder(leaf, 32767);
            Utils.blinkFadeOut(leaf, 2.0f, 10);

			SoundManager.play("rejuvenation", caster.transform.position);
        }
	}

    /// <summary>
    /// Revives the first dead ally found in range. HP and MP are set to a fraction of their maxima.
    /// </summary>
    public void performResurrect(MonsterSprite caster, Magic magic, float extraEffectFactor = 1.0f)
    {
        float levelFactor = magic.getLevelFactor();
        // resurrect only 1 dead coworker
        List<MonsterSprite> monsterList = this.scene.getFriendlyTargetsWithin(caster, magic.range, true);
        foreach (MonsterSprite monster in monsterList)
        {
            if (!monster.isAlive())
            {
                // resurrect is called with zeros. The HP and MP values below then overwrite the
                // monster's fields directly.
                monster.resurrect(0, 0);
                int levelRange = caster.dataobj.level * 5;
                int points = caster.dataobj.getRandomIntelligencePoints();
                // Example: caster level 10 gives levelRange 50, and 40 points give diff 0.8. With
                // effectFactor 0.5 and levelFactor 1, factor is 0.4, so a maxHp of 200 gives 80
                // HP.
                float diff = (float)points / (float)levelRange;

                float factor = magic.effectFactor * levelFactor * diff * extraEffectFactor;
                // The cap keeps a revived monster from exceeding its max HP and MP.
                if (factor > 1.0f)
                {
                    factor = 1.0f;
                }

                monster.dataobj.hp = Mathf.RoundToInt(monster.dataobj.maxHp * factor);
                monster.dataobj.mp = Mathf.RoundToInt(monster.dataobj.maxMp * factor);

                break;
            }
        }
    }

	/// <summary>
	/// The four summon methods differ only in the creature type they pass on.
	/// </summary>
	public void performSummonBat(MonsterSprite caster, Magic magic, float extraEffectFactor = 1.0f) {
		this.createSummonedCreature(caster, magic, Monster.Type.Bat, extraEffectFactor);
	}

    public void performSummonImp(MonsterSprite caster, Magic magic, float extraEffectFactor = 1.0f)
    {
		this.createSummonedCreature(caster, magic, Monster.Type.Imp, extraEffectFactor);
    }

    public void performSummonHellhound(MonsterSprite caster, Magic magic, float extraEffectFactor = 1.0f)
    {
        this.createSummonedCreature(caster, magic, Monster.Type.Hellhound, extraEffectFactor);
    }

    public void performSummonDragon(MonsterSprite caster, Magic magic, float extraEffectFactor = 1.0f)
    {
        this.createSummonedCreature(caster, magic, Monster.Type.Dragon, extraEffectFactor);
    }

    /// <summary>
    /// Creates targetNumber creatures, each with its own intelligence roll. Because levelRange is
    /// level × 5, level cancels out and ac reduces to points × effectFactor × levelFactor × extra /
    /// 5. For example, 40 points with factors 1, 1.5 and 1 give ac 12. ac never falls below 1.
    /// </summary>
    void createSummonedCreature(MonsterSprite caster, Magic magic, Monster.Type type, float extraEffectFactor = 1.0f)
    {
        int level = caster.dataobj.level;
        int levelRange = level * 5;
        float levelFactor = magic.getLevelFactorForSummon();
        int targetNum = magic.targetNumber;
        int effectTime = magic.effectTime;
        float effectFactor = magic.effectFactor;

        for (int i = 0; i < targetNum; i++)
        {            
            int points = caster.dataobj.getRandomIntelligencePoints();
            float diff = (float)points / (float)levelRange;
            int ac = Mathf.RoundToInt(level * diff * effectFactor * levelFactor * extraEffectFactor);
            if (ac < 1)
            {
                ac = 1;
            }

            SummonedCreature obj = this.scene.createSummonedCreature(caster, type, ac, effectTime);
            // Only the first creature's smoke animation is played with doMove set. Every creature
            // is activated after its animation starts.
            bool doMove = (i == 0) ? true : false;
            obj.playSmokeAnimation(doMove);
            obj.activate();
        }
    }
}
