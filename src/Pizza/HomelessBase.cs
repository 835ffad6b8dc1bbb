/*
 * Runs a roaming NPC that is set up as a gang member with a dark effect or as a hobo, depending on
 * its tag. While it holds no pizza, it takes pizza from the current player when a Character-tagged
 * collider lies within one block to its front, left or right. The player can punch it to get the
 * pizza back and kill it, and it removes itself once it stands outside the map's block data. It
 * also drives material colours: opaque diffuse, a transparent fade-out that ends in destruction,
 * and a flashing warning tint. SetShaderDefault fills renders and must run before the other colour
 * methods, which all loop over renders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Talmeria.Up;

namespace Talmeria.Pizza
{
public class HomelessBase : CharBase, IPathfinderEvent
{
	protected GameObject effectDark;
	/// <summary>
	/// _color is the first material's colour saved by SetShaderDefault. _beginColor and _endColor
	/// bound the warning flash.
	/// </summary>
	protected Color      _color = Color.white, _beginColor = Color.white, _endColor = Color.white;
	float                takePizzaTime;
	protected float      checkOutOfBlockTime = 0.0f;

	protected Renderer[] renders;
	protected Shader     diffuse;
	protected Shader     transparent;
	protected bool       isShowWarningColor = false;

	public virtual CharBase GetCharBase()
	{
		return this;
	}

	protected override void OnStart()
	{
		base.OnStart();

		MyInfo          = new CharManager.CharGetInfo();
		MyInfo.charType = CharManager.CharType.MAX;

		if (gameObject.tag == TagManager.GetTagStr(TagManager.Tag.Homeless))
		{
			MyInfo.charName = "Gang";

			// gang専用のエフェクト
			effectDark = Singleton<Resource>.Instance.LoadInstance<GameObject>("Effect/DarkFX");

			effectDark.transform.parent      = transform;
			effectDark.transform.localPosition = Vector3.zero;
			effectDark.transform.localScale    = new Vector3(1, 1, 1);
		}
		else
		{
			MyInfo.charName = "Hobo";
		}
	}

	// 右左前の中から正面衝突しているかとる
	private bool CheckGivePoint()
	{
		Vector3  checkOrigin = transform.position;
		float    checkRange = Singleton<MapEngine>.Instance.BlockSizeZ;
		
		// The rays are cast at 0.3 block sizes above the ground. For example, with a block size of
		// 2 the origin y is 0.6 and each ray is 2 long.
		checkOrigin.y = 0.3f * checkRange;
		
		Vector3 left    = checkOrigin;
		Vector3 right   = checkOrigin;
		Vector3 forward = checkOrigin;

		// 左右
		left.x  -= checkRange;
		right.x += checkRange;

		// 前
		forward.z -= checkRange;


		// The forward ray is cast first, then left, then right, and the method returns on the
		// first Character hit.
		Vector3 direction = (forward - checkOrigin).normalized;
		RaycastHit[] hits = Physics.RaycastAll(checkOrigin, direction, checkRange); // コスト高いので原点から単位ベクトルね
		Debug.DrawRay(checkOrigin, direction * checkRange, Color.cyan, 5.0f);
		
		if (hits != null && hits.Length > 0)
		{
			for (int i = 0; i < hits.Length; ++i)
			{
				if (hits[ i ].transform.tag == TagManager.GetTagStr(TagManager.Tag.Character) )
				{
					return true;
				}
			}
		}
		
		// 左右
		direction = (left - checkOrigin).normalized;
		hits = Physics.RaycastAll(checkOrigin, direction, checkRange); // コスト高いので原点から単位ベクトル化して
		Debug.DrawRay(checkOrigin, direction * checkRange, Color.cyan, 5.0f);

		if (hits != null && hits.Length > 0)
		{
			for (int i = 0; i < hits.Length; ++i)
			{
				if (hits[ i ].transform.tag == TagManager.GetTagStr(TagManager.Tag.Character) )
				{
					return true;
				}
			}
		}

		direction = (right - checkOrigin).normalized;
		hits = Physics.RaycastAll(checkOrigin, direction, checkRange); // コスト高いので原点から単位ベクトルね
		Debug.DrawRay(checkOrigin, direction * checkRange, Color.cyan, 5.0f);

		
		if (hits != null && hits.Length > 0)
		{
			for (int i = 0; i < hits.Length; ++i)
			{
				if (hits[ i ].transform.tag == TagManager.GetTagStr(TagManager.Tag.Character) )
				{
					return true;
				}
			}
		}

		return false;
	}

	public virtual void TakePlayersPizza()
	{
		//ホームレスだったら、
		//だれかタッチしたらそいつのピザを持っていく。

		if (Time.time < takePizzaTime || Singleton<GameMain>.Instance.IsWaitForStart || curPizzaIdx > 0)
		{
			return;
		}

		// 先ず近くのプレイヤーを捜す
		if (CheckGivePoint())
		{
			CharBase playerBase = Singleton<GameMain>.Instance.CurrentCharBase;
			//1はピザゼロ対策
			int      allPizza = Mathf.Max(playerBase.PizzaGiveToNpc(Random.Range(playerBase.ability.pizzaDefenceMin, playerBase.ability.pizzaDefenceMax)), 1);

			//let npc add pizza
			TakePizzaScore(allPizza);

			//通知処理とってたら、通知が教えてくれる。
			Singleton<Talmeria.Up.Event>.Instance.NotifyObservers(GameMain.EventList.TAKE_PLAYERS_PIZZA, new object[]{ this });

			playerBase.TalkPizzaLost();
		}

		takePizzaTime = Time.time + 0.2f;
	}

	public void PunchOfPlayer(Vector3 dir)
	{
		CharBase playerBase = Singleton<GameMain>.Instance.CurrentCharBase;

		// 持ち帰り
		for (int i = 0; i < curPizzaIdx; ++i)
		{
			playerBase.AddPizza();
		}
		Singleton<GameMain>.Instance.punched = true;

		// 投げた方向に飛んで逝く
		ClearPizza();
		crashDir = dir;
		// crashDir is set before OnDeath so the death handling can use the punch direction.
		OnDeath(DeathType.HOMELESS);
	}

	protected virtual void TakePizzaScore(int addScore)
	{
	}

	public void DestroyMe()
	{
		// The NPC is taken off MapEngine's dynamic list before the GameObject is destroyed.
		Singleton<MapEngine>.Instance.RemoveDynamicNPC(gameObject);
		Destroy(gameObject);
	}

	protected void CheckOutOfBlock()
	{
		// ブロック情報外のゾーン（川の向こうとか 2013.06.08)
		// isDeathにすると、プレイヤーに当たった時無敵になるので、別の変数でワンタッチキル処理をするようにした
		if (checkOutOfBlockTime > Time.time) return;

		// BLOCK_TYPE_MAX from GetBlockType marks a position with no block data, so the NPC is
		// removed there. The check runs at most once per second.
		if (Singleton<MapEngine>.Instance.GetBlockType(transform.position) == BlockInfo.BlockType.BLOCK_TYPE_MAX)
		{
			DestroyMe();
		}

		checkOutOfBlockTime = Time.time + 1.0f;
	}

	//20130808 ShaderをMaterial.colorで変化させると、画像が無い場所も透けて見えちゃう感じになるので、
	//Diffuseシェーダーでマテリアルやり直しがいる。

	protected void SetShaderDefault()
	{
		//Diffuse Material 保存
		if (diffuse == null)
		{
			diffuse = Shader.Find("Diffuse");
		}

		// Unity's Renderer.materials returns per-renderer material instances, so these shader and
		// colour changes affect only this NPC. The loop bound comes from sharedMaterials, which
		// has the same count.
		renders = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renders.Length; ++i)
		{
			for (int j = 0; j < renders[ i ].sharedMaterials.Length; ++j)
			{
				renders[ i ].materials[ j ].shader = diffuse;

				if (i == 0 && j == 0)
				{
					_color = renders[ i ].materials[ j ].GetColor("_Color");
				}
			}
		}
	}

	protected void SetShaderTransparent()
	{
		//Transparent Material 保存
		if (transparent == null)
		{
			transparent = Shader.Find("Transparent/Diffuse");
		}

		Color col = _color;

		// The saved colour is reapplied at full alpha so the switch to the transparent shader does
		// not change how the NPC looks.
		col.a = 1.0f;
		for (int i = 0; i < renders.Length; ++i)
		{
			for (int j = 0; j < renders[ i ].sharedMaterials.Length; ++j)
			{
				renders[ i ].materials[ j ].shader = transparent;
				renders[ i ].materials[ j ].SetColor("_Color", col);
			}
		}
	}

	protected IEnumerator FadeOutDestroy()
	{
		Color col = Color.white;
		float alpha = 1.0f;

		SetShaderTransparent();

		for (; ; )
		{
			// Alpha falls by 0.5 per second, so the fade lasts about 2 seconds. Each step sets
			// plain white with that alpha, not _color, before DestroyMe runs at the end.
			alpha -= Time.deltaTime * 0.5f;

			if (alpha < 0)
			{
				break;
			}

			col.a = alpha;

			for (int i = 0; i < renders.Length; ++i)
			{
				for (int j = 0; j < renders[ i ].materials.Length; ++j)
				{
					renders[ i ].materials[ j ].SetColor("_Color", col);
				}
			}

			yield return 0;
		}

		DestroyMe();
	}

	protected void ShowWarningColor(Color beginColor, Color endColor)
	{
		_beginColor = beginColor;
		_endColor = endColor;
		// This only stores the colours; the flashing happens in UpdateWarningColor.
		isShowWarningColor = true;
	}

	protected void HideWarningColor()
	{
		isShowWarningColor = false;

		for (int i = 0; i < renders.Length; ++i)
		{
			for (int j = 0; j < renders[ i ].materials.Length; ++j)
			{
				// The tint returns to _beginColor, not to the saved _color.
				renders[ i ].materials[ j ].SetColor("_Color", _beginColor);
			}
		}
	}

	protected void UpdateWarningColor()
	{
		if (!isShowWarningColor)
		{
			return;
		}

		// PingPong moves between 0 and 0.33, so t runs from 0 to about 0.99. For example, at
		// Time.time 0.5 PingPong gives 0.16 and t is 0.48. Alpha is left at Color's default of 1.
		float t = Mathf.PingPong(Time.time, 0.33f) * 3;
		Color color = new Color(_beginColor.r + (_endColor.r - _beginColor.r) * t, _beginColor.g + (_endColor.g - _beginColor.g) * t, _beginColor.b + (_endColor.b - _beginColor.b) * t);

		for (int i = 0; i < renders.Length; ++i)
		{
			for (int j = 0; j < renders[ i ].materials.Length; ++j)
			{
				renders[ i ].materials[ j ].SetColor("_Color", color);
			}
		}
	}
}
}
