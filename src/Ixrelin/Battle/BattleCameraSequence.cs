/*
 * Runs scripted camera sequences during battle. Start chooses a situation type from the battle
 * step, the level and region sheet records, the enemy count, the previous zone action and the
 * encounter type, then builds a new sequence for the assigned character. Update advances the
 * sequence each frame and copies its Eye, LookAt, Fov, Roll and End into the base camera. When a
 * battle-result sequence ends, it moves on to the next sequence.
 */
using UnityEngine;
using Ixrelin.App;
using Ixrelin.Db;
using Ixrelin.Common;
using Ixrelin.DataSheet;
using Ixrelin.Field;
using Ixrelin.Zone;
using Ixrelin.Talk;

namespace Ixrelin.Battle
{
	//------------------------------------------------------------------------------
	/**
	 * シーケンスカメラ
	 */
	//------------------------------------------------------------------------------
	public class BattleCameraSequence : BattleCameraBase
	{
		/// <summary>
		/// Start always replaces this, so a sequence set through the property before Start is
		/// discarded.
		/// </summary>
		Field.CameraSequence _sequecne;

		Character _charactor;

		bool _stop;

		public Field.CameraSequence Sequence
		{
			set { _sequecne = value; }
		}

		public Character Charactor
		{
			set { _charactor = value; }
		}

		public override void Start()
		{
			LevelSheet.LevelRecord param0 = LevelSheet.Find(Api.GetBattleScene());
			SheetData2.DataRecord param1 = SheetData2.Find(Ixrelin.Db.Api.GetRegionName());

			End = false;

			// Stays BattleResult once the battle step has reached Result; the encounter choices
			// below apply only before that step.
			Field.CameraSequence.SituationType type = Field.CameraSequence.SituationType.BattleResult;
			if (Battle.Api.GetBattleStep() < BattleManager.BattleStep.Result)
			{
				// エンカウント時
				FloatRecordSheet.FloatRecord param3 = param0 != null ? FloatRecordSheet.Find(param0.GetSummary()) : null;

				// param0 is used here through GetSummary only when present; a missing level
				// record takes the normal encounter path below.
				if (param0 == null || param3.GetIntValue() == (int)CameraSequence.SituationType.EncountNormal)
				{
					// EncountManySequenceは最初３体エンカウントされたかどうかによりカメラを複数エンカウントカメラに切り替える
					// またEncountContinueSequenceは直前にバトルしている場合にエンカウントカメラを切り替える
					bool isManyEncount = false;
					int _count = BattleManager.Instance.GetActorCount();
					// The enemy count counts as many at or above the resident threshold, 4 by
					// default.
					if (Field.Api.GetResidentInteger("encountManySequence", 4) <= _count)
					{
						isManyEncount = true;
					}
					// A level rank above 0 takes the boss path, split into one enemy, many
					// enemies, or the plain boss variant.
					if (param0 != null && 0 < param0.GetRank())
					{
						if (_count == 1)
						{
							type = CameraSequence.SituationType.EncountBossOne;
						}
						else if (isManyEncount == true)
						{
							type = CameraSequence.SituationType.EncountBossMany;
						}
						else
						{
							type = CameraSequence.SituationType.EncountBoss;
						}
					}
					else
					{
						// If the previous zone action was a battle, the continue variants are
						// used; otherwise the normal encounter is used, and it is split by count
						// only for DISTURB encounters.
						ActionInfo _action = Zone.Api.GetPrevAction();
						if (_action != null && _action.IsBattle() == true)
						{
							if (_count == 1)
							{
								type = CameraSequence.SituationType.EncountContinueOne;
							}
							else if (isManyEncount == true)
							{
								type = CameraSequence.SituationType.EncountContinueMany;
							}
							else
							{
								type = CameraSequence.SituationType.EncountContinue;
							}
						}
						else
						{
							type = CameraSequence.SituationType.EncountNormal;
							if (BattleManager.Instance.GetEncountType() == BattleManager.EncountType.DISTURB)
							{
								if (_count == 1)
								{
									type = CameraSequence.SituationType.EncountNormalOne;
								}
								else if (isManyEncount == true)
								{
									type = CameraSequence.SituationType.EncountNormalMany;
								}
								else
								{
									type = CameraSequence.SituationType.EncountNormal;
								}
							}
						}
					}
				}
				else if (param1.GetCost() == (int)CameraSequence.SituationType.EncountNormal)
				{
					int _bossCount = 0;

					// Counts the non-empty level tags: zero or one picks the first co-op boss
					// sequence, two the second, and three or more the third.
					for (int i = 0; i < param0.CountTags(); ++i)
					{
						if (string.IsNullOrEmpty(param0.GetTag(i)) == false)
						{
							_bossCount++;
						}
					}

					if (_bossCount <= 1)
					{
						type = CameraSequence.SituationType.CoopEncountBoss1;
					}
					else if (_bossCount == 2)
					{
						type = CameraSequence.SituationType.CoopEncountBoss2;
					}
					else
					{
						type = CameraSequence.SituationType.CoopEncountBoss3;
					}
				}
				else
				{
					// Any other configured value is cast straight to the situation type.
					type = (CameraSequence.SituationType)param3.GetIntValue();
				}
			}

			_sequecne = new Field.CameraSequence(type, _charactor, null);
		}

		public override void Update()
		{
			if (_sequecne != null)
			{
				// While _stop is set, the sequence gets zero time and holds its current pose.
				PreciseTime pt = _stop ? new PreciseTime(0f) : App.Api.GetPreciseTime();
				_sequecne.Update(pt, _charactor, null);
				if(_sequecne.End && _sequecne.GetSituationType() == CameraSequence.SituationType.BattleResult)
				{
					// A finished result sequence is replaced by reference with the next one and
					// advanced once using real time, so the camera does not show a stale frame.
					FieldCameraController.NextCameraSequence(ref _sequecne, _charactor, null);
					_sequecne.Update(Ixrelin.App.Api.GetPreciseTime(), _charactor, null);
				}
				Eye = _sequecne.Eye;
				Aim = _sequecne.LookAt;
				Fov = _sequecne.Fov;
				Roll = _sequecne.Roll;
				End = _sequecne.End;
			}
		}
	}
}
