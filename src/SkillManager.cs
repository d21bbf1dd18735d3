/*
 * Turns battle model events into on-screen feedback: it spawns skill effect prefabs, floating
 * damage numbers and SP drop pickups at stored positions, and plays sound effects. Start reads the
 * BattleStatus model, then subscribes handlers to the character's normal attack and skill and to
 * each enemy's normal attack. Those handlers call DoSkill, createDamegeEffect, createDropSP and
 * GetTargetPosition. Enemy positions live in a name-keyed dictionary filled through
 * AddEnemyPosition, and handlers look them up by the keys that attack results and the character's
 * target carry, so those keys must be registered first. Update also reacts to the S and RightArrow
 * keys.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Maiden.Skill;
using static Maiden.Skill.SkillEffect;
using Maiden.Status;
using static Maiden.Status.BattleStatus.BattleCalculation;

public class SkillManager : MonoBehaviour
{
	public GameObject ObjEnemyPosBase;
	/// <summary>
	/// Its position is where effects aimed at the player character appear.
	/// </summary>
	public GameObject ObjCharcterPosBase;
	/// <summary>
	/// Handed to every spawned DropSP together with objBattleStatus.
	/// </summary>
	public GameObject objSPGauge;
	/// <summary>
	/// Must carry a BattleStatus component, because Start reads its model.
	/// </summary>
	public GameObject objBattleStatus;

	/// <summary>
	/// Maps enemy names, the same keys used by AttackResults and character.target, to world
	/// positions for effects. It is filled by AddEnemyPosition and emptied by RemoveEnemyPosition.
	/// </summary>
	Dictionary<string,Vector3> EnemyEffectPositions = new Dictionary<string, Vector3>();

	/// <summary>
	/// Read from a component on this same GameObject; DoSkill looks up prefabs through it.
	/// </summary>
	SkillEffectResourcePackage skillEffects;
	Maiden.Status.BattleStatus modelBattleStatus;

	// Use this for initialization
	void Start ()
	{
		skillEffects=this.GetComponent<SkillEffectResourcePackage>();
		// SetSkillEvents reads this model, so it must be assigned before that call.
		modelBattleStatus = objBattleStatus.GetComponent<BattleStatus>().model;

		SetSkillEvents();
	}
	
	// Update is called once per frame
	void Update ()
	{

		if (Input.GetKey(KeyCode.S)) 
		{
			// Holding S repeats this every frame. With no enemy position registered, First throws
			// InvalidOperationException.
			DoSkill("AngelSong",100,EnemyEffectPositions.Values.ToArray().First());
			createDamegeEffect(10,EnemyEffectPositions.Values.ToArray().First());
			createDamegeEffect(10,ObjCharcterPosBase.transform.position);
		}
		else if(Input.GetKey(KeyCode.RightArrow))
		{
			// Raises SP by one for each frame the key is held.
			modelBattleStatus.character.sp += 1;
		}
	}

	public void DoSkill(string name,int DamegeValue , Vector3 position)
	{
		// The prefab key is "SkillEffect_" plus name, so "AngelSong" looks up
		// "SkillEffect_AngelSong".
		GameObject skill=(GameObject)((GameObject)Instantiate(skillEffects.GetResource("SkillEffect_"+name)));
		// The instance's SkillType decides whether the requested position or the prefab's own
		// position is used.
		position=SkillPosition(skill,position);
        skill.transform.position = position;
	}

	/// <summary>
	/// ME and ALL return the effect's current position, which right after Instantiate is the
	/// prefab's own position, so the caller's pos is dropped. NONE, ONE, ALL_EACH and any other
	/// value return pos unchanged. Without a SkillType component, reading skilltype throws.
	/// </summary>
	public Vector3 SkillPosition (GameObject Skill,Vector3 pos)
	{
		SkillType.kSkillType skillType=Skill.GetComponent<SkillType>().skilltype;
		switch(skillType)
		{
		case SkillType.kSkillType.NONE:
			break;
		case SkillType.kSkillType.ME:
			pos = Skill.transform.position;
			break;
		case SkillType.kSkillType.ONE:
			break;
		case SkillType.kSkillType.ALL_EACH:
			break;
		case SkillType.kSkillType.ALL:
			pos =Skill.transform.position;
			Debug.Log(Skill.transform.position);
			break;
		default:
			break;
		}
		return pos;
	}

	public void callbackSkillEnd()
	{
	}



	/// <summary>
	/// Loads the Skills/DamageEffect prefab from Resources on every call, parents it to this object
	/// with unit scale, and shows Damage in yellow.
	/// </summary>
	public void createDamegeEffect(int Damage,Vector3 position)
	{
		GameObject DamageEffectEntity = Resources.Load("Skills/DamageEffect" ) as GameObject;
		GameObject DamageEffect = Instantiate(DamageEffectEntity) as GameObject;
		DamageEffect.transform.parent = this.transform;
		DamageEffect.transform.localScale = Vector3.one;
		// The x and y jitter come from two separate insideUnitCircle samples, each component in
		// -1..1, so each axis moves up to 10 units. For example, a base of (100, 50, 0) lands with
		// x in 90..110 and y in 40..60, and z is kept.
		DamageEffect.transform.position = new Vector3(position.x+UnityEngine.Random.insideUnitCircle.x*10,position.y+UnityEngine.Random.insideUnitCircle.y*10,position.z);
		DamageEffect.GetComponent<NumbersRenderer>().FontColor="yellow";
		DamageEffect.GetComponent<NumbersRenderer>().Number=	Damage;
	}

	/// <summary>
	/// Spawns an SP pickup only when the effect targets enemy or all_enemies; effects aimed at the
	/// character drop nothing.
	/// </summary>
	public void createDropSP( SkillEffectExecuter executer ,Vector3 position )
	{
		if( executer.effect.type.target==Maiden.Status.BattleStatus.ChildType.all_enemies || executer.effect.type.target==Maiden.Status.BattleStatus.ChildType.enemy )
		{
			GameObject DropSPEntity = Resources.Load("Skills/DropSP" ) as GameObject;
			GameObject DropSPObject = Instantiate(DropSPEntity) as GameObject;

			DropSPObject.transform.parent = this.transform;
			DropSPObject.transform.position = position;
			DropSPObject.transform.localScale = Vector3.one;
			// DropSP may sit on a child of the prefab, hence GetComponentInChildren; it receives
			// the battle status and SP gauge objects.
			DropSPObject.transform.GetComponentInChildren<DropSP> ().setStatuse(objBattleStatus, objSPGauge);
		}
	}


	/// <summary>
	/// Subscribes with +=, so calling this twice would add duplicate handlers and double every
	/// effect. Enemies are taken from enemies at call time, so an enemy added to the model later
	/// gets no handlers.
	/// </summary>
	void SetSkillEvents()
	{
		// The skill's view and name are only logged.
		modelBattleStatus.character.normal_attack_skill.OnSkillRun += (SkillExecuter executer) =>
		{
			string view=executer.skill.view;
			string name=executer.skill.name;
			
			Debug.Log(view);
			Debug.Log(name);
		};
		
		modelBattleStatus.character.normal_attack_skill.OnSkillEffectDo += (SkillEffectExecuter executer) =>
		{
			Debug.Log("効果発動:" + executer.effect.ToString());
			Debug.Log(executer.result.GetType());
			// A single-target result gets its position from the effect's target type through
			// GetTargetPosition. The multi-target branch below uses per-enemy keys instead.
			if (executer.result is AttackResult)
			{
				var r = (AttackResult)executer.result;
				Debug.Log(string.Format("効果 {0}: {1}!! hit={2} cri={3}", r.succeed, r.effective_damage, r.hit, r.critical));
				
				if (r.succeed)
				{
					Vector3 position=GetTargetPosition(executer);
					
					createDamegeEffect(r.effective_damage,position);
					createDropSP(executer,position);
					GameManager.thisInstance.soundManager.PlaySE("se_battle_nomal_damege",false);
				}
			}
			else if (executer.result is AttackResults)
			{

				var rs = (AttackResults)executer.result;
				// Each key must have been registered through AddEnemyPosition, or the lookup
				// throws KeyNotFoundException and the remaining enemies are skipped.
				foreach (var kv in rs)
				{
					var r = kv.Value;
					Debug.Log(string.Format("効果 敵{0} {1}: {2}!! hit={3} cri={4}", kv.Key, r.succeed, r.effective_damage, r.hit, r.critical));
					
					if (r.succeed)
					{
						Vector3 position=EnemyEffectPositions[kv.Key];
						
						createDamegeEffect(r.effective_damage,position);
						createDropSP(executer,position);
						GameManager.thisInstance.soundManager.PlaySE("se_battle_nomal_damege",false);
					}
				}
			}
			else 
			if (executer.result is Maiden.Skill.SkillEffect.SkillEffectResult)
			{
				var r = (SkillEffectResult)executer.result;
				Debug.Log(string.Format("効果 {0}: {1} += {2}", r.succeed, r.key, r.changed_value));
			}
			else if (executer.result is SkillEffectMultiResult)
			{
				var r = (SkillEffectMultiResult)executer.result;
				Debug.Log(string.Format("効果 {0}: {1} +=", r.succeed, r.key));
				foreach (var kv in r.changed_values)
					Debug.Log(string.Format(" 敵{0}: {1}", kv.Key, kv.Value));
			}
		};

		//アビリティ
		modelBattleStatus.character.skill.OnSkillRun += (SkillExecuter executer) =>
		{

			string view=executer.skill.view;
			string name=executer.skill.name;
			Debug.Log(view);
			Debug.Log(name);

			// Finds the manager by the GameObject name "SkillManager" rather than using this
			// instance, so an object with that exact name and this component must exist in the
			// scene.
			var skillManager=GameObject.Find("SkillManager").GetComponent<SkillManager>();
			// All-enemy skills play one effect per registered enemy position; other skills play
			// one effect at the position of the character's current target.
			if ( executer.skill.HasAllEnemiesTarget() )
			{
				foreach( Vector3 vec in EnemyEffectPositions.Values.ToArray() )
				{
					skillManager.DoSkill(executer.skill.view, 100, vec);
				}
			}
			else
			{
				skillManager.DoSkill(executer.skill.view, 100,EnemyEffectPositions[modelBattleStatus.character.target]);
			}

			// The sound key is "SE_Skill_" plus the skill's view; for example, view "AngelSong"
			// gives "SE_Skill_AngelSong".
			GameManager.thisInstance.soundManager.PlaySE("SE_Skill_"+executer.skill.view,false);
					
		};
		
		modelBattleStatus.character.skill.OnSkillEffectDo += (SkillEffectExecuter executer) =>
		{
			Debug.Log("効果発動:" + executer.effect.ToString());
			if (executer.result is AttackResult)
			{
				var r = (AttackResult)executer.result;
				Debug.Log(string.Format("効果 {0}: {1}!! hit={2} cri={3}", r.succeed, r.effective_damage, r.hit, r.critical));

				// Unlike the normal attack handler, this one plays no damage sound.
				if (r.succeed)
				{
					Vector3 position=GetTargetPosition(executer);
					
					createDamegeEffect(r.effective_damage,position);
					createDropSP(executer,position);
				}
			}
			else if (executer.result is AttackResults)
			{
				var rs = (AttackResults)executer.result;
				foreach (var kv in rs)
				{
					var r = kv.Value;
					Debug.Log(string.Format("効果 敵{0} {1}: {2}!! hit={3} cri={4}", kv.Key, r.succeed, r.effective_damage, r.hit, r.critical));
					
					if (r.succeed)
					{
						Vector3 position=EnemyEffectPositions[kv.Key];
						
						createDamegeEffect(r.effective_damage,position);
						createDropSP(executer,position);
					}
				}
			}else 
			if (executer.result is Maiden.Skill.SkillEffect.SkillEffectResult)
			{
				var r = (Maiden.Skill.SkillEffect.SkillEffectResult)executer.result;
				Debug.Log(string.Format("効果 {0}: {1} += {2}", r.succeed, r.key, r.changed_value));

				// Stat changes aimed at the character show the changed value as a blue number
				// placed exactly at the character position, without the random jitter that
				// createDamegeEffect adds.
				if(executer.effect.type.target==Maiden.Status.BattleStatus.ChildType.character)
				{
					GameObject DamageEffectEntity = Resources.Load("Skills/DamageEffect" ) as GameObject;
					GameObject DamageEffect = Instantiate(DamageEffectEntity) as GameObject;

					DamageEffect.transform.parent = this.transform;
					DamageEffect.transform.localScale = Vector3.one;
					DamageEffect.transform.position = ObjCharcterPosBase.transform.position;
					DamageEffect.GetComponent<NumbersRenderer>().FontColor="blue";
					DamageEffect.GetComponent<NumbersRenderer>().Number=	r.changed_value;
				}
				
			}
			else if (executer.result is SkillEffectMultiResult)
			{
				var r = (SkillEffectMultiResult)executer.result;
				Debug.Log(string.Format("効果 {0}: {1} +=", r.succeed, r.key));
				foreach (var kv in r.changed_values)
					Debug.Log(string.Format(" 敵{0}: {1}", kv.Key, kv.Value));
			}
		};
		
		// Runs once an effect has finished and only logs the same result kinds as the Do handler.
		modelBattleStatus.character.skill.OnSkillEffectDone += (SkillEffectExecuter executer) =>
		{
			Debug.Log("効果発動完了:" + executer.effect.ToString());
			if (executer.result is AttackResult)
			{
				var r = (AttackResult)executer.result;
				Debug.Log(string.Format("効果 {0}: {1}!! hit={2} cri={3}", r.succeed, r.effective_damage, r.hit, r.critical));
			}
			else if (executer.result is AttackResults)
			{
				var rs = (AttackResults)executer.result;
				foreach (var kv in rs)
				{
					var r = kv.Value;
					Debug.Log(string.Format("効果 敵{0} {1}: {2}!! hit={3} cri={4}", kv.Key, r.succeed, r.effective_damage, r.hit, r.critical));
				}
			}else 
			if (executer.result is Maiden.Skill.SkillEffect.SkillEffectResult)
			{
				var r = (Maiden.Skill.SkillEffect.SkillEffectResult)executer.result;
				Debug.Log(string.Format("効果 {0}: {1} += {2}", r.succeed, r.key, r.changed_value));
			}
			else if (executer.result is SkillEffectMultiResult)
			{
				var r = (SkillEffectMultiResult)executer.result;
				Debug.Log(string.Format("効果 {0}: {1} +=", r.succeed, r.key));
				foreach (var kv in r.changed_values)
					Debug.Log(string.Format(" 敵{0}: {1}", kv.Key, kv.Value));
			}
		};

		foreach (var enemy in modelBattleStatus.enemies.Values)
		{
			enemy.normal_attack_skill.OnSkillRun += (SkillExecuter executer) =>
			{
					string view=executer.skill.view;
					string name=executer.skill.name;
					
					Debug.Log(view);
					Debug.Log(name);
			};
			
			enemy.normal_attack_skill.OnSkillEffectDo += (SkillEffectExecuter executer) =>
			{
					Debug.Log("効果発動:" + executer.effect.ToString());
					if (executer.result is AttackResult)
					{
						var r = (AttackResult)executer.result;
						Debug.Log(string.Format("効果 {0}: {1}!! hit={2} cri={3}", r.succeed, r.effective_damage, r.hit, r.critical));
						
						if (r.succeed)
						{
							// GetTargetPosition gives the player character's position when the
							// enemy's attack targets the character.
							Vector3 position=GetTargetPosition(executer);
						
							createDamegeEffect(r.effective_damage,position);
							createDropSP(executer,position);
							GameManager.thisInstance.soundManager.PlaySE("se_battle_nomal_damege",false);
						}
					}
					else if (executer.result is Maiden.Skill.SkillEffect.SkillEffectResult)
					{
						var r = (SkillEffectResult)executer.result;
						Debug.Log(string.Format("効果 {0}: {1} += {2}", r.succeed, r.key, r.changed_value));
					}
					else if (executer.result is Maiden.Skill.SkillEffect.SkillEffectMultiResult)
					{
						var r = (SkillEffectMultiResult)executer.result;
						Debug.Log(string.Format("効果 {0}: {1} +=", r.succeed, r.key));
						foreach (var kv in r.changed_values)
							Debug.Log(string.Format(" 敵{0}: {1}", kv.Key, kv.Value));
					}
			};
			
			enemy.normal_attack_skill.OnSkillEffectDone += (SkillEffectExecuter executer) =>
			{
					Debug.Log("効果発動完了:" + executer.effect.ToString());
					if (executer.result is AttackResult)
					{
						var r = (AttackResult)executer.result;
						Debug.Log(string.Format("効果 {0}: {1}!! hit={2} cri={3}", r.succeed, r.effective_damage, r.hit, r.critical));
					}
					else if (executer.result is Maiden.Skill.SkillEffect.SkillEffectResult)
					{
						var r = (SkillEffectResult)executer.result;
						Debug.Log(string.Format("効果 {0}: {1} += {2}", r.succeed, r.key, r.changed_value));
					}
					else if (executer.result is Maiden.Skill.SkillEffect.SkillEffectMultiResult)
					{
						var r = (SkillEffectMultiResult)executer.result;
						Debug.Log(string.Format("効果 {0}: {1} +=", r.succeed, r.key));
						foreach (var kv in r.changed_values)
							Debug.Log(string.Format(" 敵{0}: {1}", kv.Key, kv.Value));
					}
			};
		}
	}

	/// <summary>
	/// Overwrites any position already stored under the same name.
	/// </summary>
	public void AddEnemyPosition(string name,Vector3 position)
	{
		EnemyEffectPositions[name]=position;
	}
	/// <summary>
	/// Removing a name that was never added does nothing.
	/// </summary>
	public void RemoveEnemyPosition(string name)
	{
		EnemyEffectPositions.Remove(name);
	}

	/// <summary>
	/// A character target maps to the player character's position, and an enemy target maps to the
	/// position of the character's current target. Any other target type, such as all_enemies,
	/// yields Vector3.zero.
	/// </summary>
	public Vector3 GetTargetPosition(SkillEffectExecuter executer)
	{
		switch(executer.effect.type.target)
		{
		case Maiden.Status.BattleStatus.ChildType.character:
			return ObjCharcterPosBase.transform.position;
		case Maiden.Status.BattleStatus.ChildType.enemy:
			return EnemyEffectPositions[modelBattleStatus.character.target];
		default:
			return Vector3.zero;
		}
	}
}
