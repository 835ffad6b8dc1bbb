/*
 * Moves a character one map block at a time by jumping or running, and adds walking sounds and
 * idle transitions. DoJumpStart takes the head of jumpQueue and checks it with MapEngine. It then
 * picks a WalkType from the target block, the next block and the current block, snaps targets to
 * the grid, starts the matching animation and sound, and records where the move starts. DoJumping
 * moves the character toward the target until it matches it, then DoJumpEnd returns to idle once
 * the queue is empty. LateUpdate runs MoveUpdate after the frame's animation has posed the
 * skeleton.
 */
using UnityEngine;
using System.Linq;
using Talmeria.Up;

namespace Talmeria.Pizza
{
public class CharWalker : CharBase
{
	/// <summary>
	/// The move style chosen in DoJumpStart decides how DoJumping measures progress. JUMP follows
	/// the animation's normalized time, while RUN and WALK divide the elapsed time by a fixed
	/// duration.
	/// </summary>
	protected enum WalkType
	{
		JUMP,
		WALK,
		RUN,
	}

	/// <summary>
	/// Base durations for one WALK or RUN move, scaled by ability.jumpTimeWeight in DoJumping.
	/// </summary>
	private const float WALK_TIME = 0.4f;
	private const float RUN_TIME  = 0.17f;

	protected Transform spineRoot;

	protected WalkType curWalkType = WalkType.WALK;
	protected bool isWalking = false;
	/// <summary>
	/// Key returned by Sound.PlayLoop, kept so the same loop can be checked and stopped later.
	/// </summary>
	protected string walkLoopKey = string.Empty;

	public override string GetJumpUpName()
	{
		return "Running_Jump";
	}

	public override string GetStandingJumpName()
	{
		return "Standing_Jump";
	}

	public override float GetRotateSpeed()
	{
		return 350.0f;
	}

	protected override void OnStart()
	{
		base.OnStart();

		spineRoot = Util.FindChild(transform, "Root_jnt");

		isWalking = false;
	}

	protected override void OnUpdate()
	{
		// A dead walker skips all movement, input and timers and only checks whether its physics
		// should be disabled.
		if ( isDeath )
		{
			CheckDisablePhysic();
			return;
		}

		RotateUpdate();
		UpdatePizza();

		if (Singleton<GameMain>.Instance.IsWaitForStart)
		{
			return;
		}

		if (!Singleton<UIRoot>.Instance.IsGameTouchBlock)
		{
			UpdateTouchClassic();
		}

		// Fires after more than 5 seconds without lastForwardTime being updated, then moves
		// lastForwardTime so the next call comes 2.5 seconds later. For example, with
		// lastForwardTime 4.9 the call fires once Time.time passes 9.9, and the next one comes
		// once it passes 12.4.
		if (lastForwardTime + 5.0f < Time.time && !Singleton<GameMain>.Instance.IsWaitForStart)
		{
			Singleton<MapEngine>.Instance.AddTimeOutNPC(1);
			lastForwardTime = Time.time - 2.5f;
		}

		UdpateTalk();

		// accJumpTime is reset to 0 in DoJumpStart, so for RUN and WALK it measures the time spent
		// in the current move.
		accTime += Time.deltaTime;
		accJumpTime += Time.deltaTime;
	}

	private void LateUpdate()
	{
		// Zeroing the root joint after the frame's animation keeps the model at the transform's
		// position, which DoJumping sets directly.
		spineRoot.localPosition = Vector3.zero;

		MoveUpdate();
	}

	public override bool IsWalkerType()
	{
		return true;
	}

	public override void OnDeath(CharBase.DeathType deathType)
	{
		// The walk loop is stopped before base death handling so it does not keep playing on a
		// dead character.
		if (Singleton<Sound>.Instance.IsPlayLoop(walkLoopKey))
		{
			Singleton<Sound>.Instance.StopLoop(walkLoopKey);
		}

		base.OnDeath(deathType);
	}

	protected override void PlayWalkSound()
	{
		// Starts the loop only if it is not already playing, so back-to-back RUN moves keep a
		// single loop rather than stacking new ones.
		if (!Singleton<Sound>.Instance.IsPlayLoop(walkLoopKey))
		{
			walkLoopKey = Singleton<Sound>.Instance.PlayLoop(clipWalk, 2.0f);
		}
	}

	protected override void OnJumpReady()
	{
	}

	protected override void DoJumpStart()
	{
		jumpQueue[ 0 ].canGo = Singleton<MapEngine>.Instance.CanGo(transform.position, jumpQueue[ 0 ].GetTargetPos(), 0.5f * Singleton<MapEngine>.Instance.BlockSizeZ);

		// 川への移動も禁止
		if (isRiverWood)
		{
			if (Mathf.Abs(transform.position.x) > Singleton<MapEngine>.Instance.MaxValidBlockX)
			{
				jumpQueue[ 0 ].canGo = false;
			}
		}
		// 移動禁止判定
		if (!jumpQueue[ 0 ].canGo)
		{
			// When the head move is blocked, the queue is adjusted, the move is dropped and the
			// method returns before curJumpQueueInfo is set. If nothing is left, the character
			// stops and idles.
			AdjustCantGoJumpQueue();

			// 出発することすら無理な場合
			jumpQueue.RemoveAt(0);
			if (jumpQueue.Count < 1)
			{
				// ここで終了
				Singleton<Sound>.Instance.StopLoop(walkLoopKey);
				aniPlayer.CrossFade(aniIdle.name, 0.2f);
			}
			return;
		}

		// モーション
		BlockInfo.BlockType nextBlockType = Singleton<MapEngine>.Instance.GetBlockType(jumpQueue[ 0 ].GetTargetPos());
		switch (nextBlockType)
		{
		case BlockInfo.BlockType.RIVER:
		{
			// 川の丸太に乗るのか？
			Transform riverDestTrans = CheckRiverUnder(jumpQueue[ 0 ].GetTargetPos(), TagManager.Tag.RiverWood);
			if (riverDestTrans != null)
			{
				jumpQueue[ 0 ].SetTargetTrans(riverDestTrans);
			}

			// Z座標は丸める
			for (int i = 0; i < jumpQueue.Count; ++i)
			{
				jumpQueue[ i ].SetTargetPos(GetGenericPositionZ(jumpQueue[ i ].GetTargetPos()));
			}

			if(IsPlayer() == true)
			{
				Singleton<Sound>.Instance.PlayOnce(clipJump);
			}
			else
			{
				Singleton<Sound>.Instance.PlayOnce(clipJumpNpc);
			}

			curWalkType = WalkType.JUMP;
		}
		break;

		case BlockInfo.BlockType.CAR:
			curWalkType = WalkType.RUN;
			break;

		case BlockInfo.BlockType.TRAIN:
			curWalkType = WalkType.RUN;
			break;

		default:
			{
				// Every queued target is snapped on both axes, not only the head.
				for (int i = 0; i < jumpQueue.Count; ++i)
				{
					jumpQueue[ i ].SetTargetPos(GetGenericPositionX(jumpQueue[ i ].GetTargetPos()));
					jumpQueue[ i ].SetTargetPos(GetGenericPositionZ(jumpQueue[ i ].GetTargetPos()));
				}
				curWalkType = WalkType.RUN;
			}
			break;
		}

		if (curWalkType == WalkType.RUN)
		{
			//歩きの最中に川を超えようとした時だけジャンプする
			if (curDir == InputState.DRAG_DIRECTION.UP || curDir == InputState.DRAG_DIRECTION.DOWN)
			{
				if (NextIsRiver())
				{
					curWalkType = WalkType.JUMP;
				}
			}
		}

		//万が一に備えて、もしも自分の足元が川だった時は、
		//歩きではなく、ジャンモーションでいこう。
		if (curWalkType == WalkType.WALK )
		{
			BlockInfo.BlockType blocktype = Singleton<MapEngine>.Instance.GetBlockType(transform.position);
			switch (blocktype)
			{
			case BlockInfo.BlockType.RIVER:
				curWalkType = WalkType.JUMP;
				break;

			case BlockInfo.BlockType.CAR:
				curWalkType = WalkType.RUN;
				break;

			case BlockInfo.BlockType.TRAIN:
				curWalkType = WalkType.RUN;
				break;
				
			}
		}

		// モーションセット
		switch (curWalkType)
		{
		case WalkType.JUMP:
			// A higher ability.jumpTimeWeight passes through Util.ReverseWeight to set the
			// animation speed. For JUMP, DoJumping uses normalizedTime, so this speed also decides
			// how long the move takes.
			aniPlayer[aniJumpUp.name].speed    = 4.5f * Util.ReverseWeight(ability.jumpTimeWeight);
			aniPlayer.CrossFade(aniJumpUp.name, FADE_TIME);
			Singleton<Sound>.Instance.StopLoop(walkLoopKey);
			Singleton<Sound>.Instance.PlayOnce(clipJumpNpc, 0.5f);
			break;

		case WalkType.RUN:
			aniPlayer[aniRunning.name].speed    = 1.8f * Util.ReverseWeight(ability.jumpTimeWeight);
			aniPlayer.CrossFade(aniRunning.name, FADE_TIME);

			// Sound
			PlayWalkSound();
			break;

		case WalkType.WALK:
			aniPlayer[aniWalking.name].speed    = 1.5f * Util.ReverseWeight(ability.jumpTimeWeight);
			aniPlayer.CrossFade(aniWalking.name, FADE_TIME);
			break;

		default:
			break;
		}

		// The continue position is saved from where the character stands before it leaves, and
		// only if the previous move ended on a block that allows continuing.
		if (IsPlayer() && GameMain.CheckContinueAvailBlock(lastJumpEndBlockType))
		{
			// コンティニュー用の場所移動
			Singleton<GameMain>.Instance.SetLastContinuePos(transform);
		}

		// ジャンプ始動
		curJumpQueueInfo = jumpQueue[ 0 ];
		jumpStartPos = transform.position;
		accJumpTime = 0.0f;
		isWalking = true;
	}

	public override bool IsJumping()
	{
		if (curJumpQueueInfo == null)
		{
			return false;
		}

		// Turns false once a blocked move clears isWalking, even if the animation is still
		// playing.
		return isWalking && aniPlayer.isPlaying;
	}

	public override void DoJumping()
	{
		JumpQueueInfo jumpInfo = curJumpQueueInfo;

		if (jumpInfo.canGo)
		{
			// ジャンプ
			switch (curWalkType)
			{
			case WalkType.JUMP:
				transform.position = Vector3.Lerp(jumpStartPos, jumpInfo.GetTargetPos(), aniPlayer[aniJumpUp.name].normalizedTime);
				break;

			case WalkType.RUN:
				// ※複数ブロック同時ダッシュだと狂う
				transform.position = Vector3.Lerp(jumpStartPos, jumpInfo.GetTargetPos(), accJumpTime / (RUN_TIME * ability.jumpTimeWeight));
				break;

			case WalkType.WALK:
				transform.position = Vector3.Lerp(jumpStartPos, jumpInfo.GetTargetPos(), accJumpTime / (WALK_TIME * ability.jumpTimeWeight));
				break;
			}

			// ジャンプ終了条件
			if (Util.Same(transform.position, jumpInfo.GetTargetPos()))
			{
				// Snaps exactly onto the target before DoJumpEnd so small differences do not build
				// up across moves.
				transform.position = jumpInfo.GetTargetPos();
				DoJumpEnd();
				return;
			}
		}
		else
		{
			// ぶつかったまま数フレーム進まないことがあるので
			isWalking = false;
		}
	}

	protected override void DoJumpEnd()
	{
		base.DoJumpEnd();

		if (jumpQueue.Count < 1 && !isDeath)
		{
			// かつ移動終了ならアイドル状態へ
			Singleton<Sound>.Instance.StopLoop(walkLoopKey);
			aniPlayer.CrossFade(aniIdle.name, 0.2f);
		}
		
	}

	/// <summary>
	/// Checks the current block and the block one BlockSizeZ ahead in the drag direction. For
	/// example, with a block size of 1 at z=3 dragging DOWN, it tests z=2 and z=3.
	/// </summary>
	protected bool NextIsRiver()
	{
		float blockSize = Singleton<MapEngine>.Instance.BlockSizeZ;

		if (curDir == InputState.DRAG_DIRECTION.DOWN)
		{
			blockSize *= -1.0f;
		}

		bool nextJudge = Singleton<MapEngine>.Instance.GetBlockType(new Vector3(transform.position.x, transform.position.y, transform.position.z + blockSize)) == BlockInfo.BlockType.RIVER;
		bool curJudge = Singleton<MapEngine>.Instance.GetBlockType(new Vector3(transform.position.x, transform.position.y, transform.position.z)) == BlockInfo.BlockType.RIVER;
		return nextJudge || curJudge;
	}
}
}
