using UnityEngine;
using System.Collections;
using Talmeria.Up;

namespace Talmeria.Pizza
{



	public class HomelessJumpAI : HomelessBase
	{

		//	============
		//	Object
		//	============
		protected Pathfinder pathfinder;
		// particle system
		protected GameObject effectDirty;

		//	============
		//	State
		//	============
		enum AIState
		{
			DECISION = 0,
			WAIT_FOR_PATH,
			JUMP_TO_CHECKPOINT,
			JUMP_TO_RANDOM,
			WAIT_FOR_SECOND,
			JUMP_TO_RIVER,
			WAIT_FOR_PLAYER,
			GET_PIZZA,
			ESCAPE,
			NONE,
		}

		private AIState curState_ = AIState.NONE;
		private AIState CurState
		{
			get
			{
				return curState_;
			}
			set
			{
				if( value == curState_ )
				{
					return;
				}
				curState_ = value;
				// The coroutine name must match the enum member's text exactly, so renaming a
				// state or its coroutine breaks the switch; setting the same state twice is
				// ignored and starts nothing.
				StartCoroutine( curState_.ToString() );
			}
		}

		//	============
		//	Fields
		//	============
		private bool isTaker = false;


		protected override void OnStart()
		{
			SetShaderDefault();
			base.OnStart();

			pathfinder = gameObject.AddComponent<Pathfinder>();
			pathfinder.CurPathMode = Pathfinder.PathMode.HOMELESS_JUMP;

			CurState = AIState.WAIT_FOR_PLAYER;

			Singleton<MapEngine>.Instance.AddDynamicNPC( gameObject );

			// register event
			Singleton<Event>.Instance.RemoveObserver( GameMain.EventList.RESPAWN, Event_Respawn );
			Singleton<Event>.Instance.RegisterObserver( GameMain.EventList.TAKE_PLAYERS_PIZZA, Event_TakePlayersPizza, false );
		}

		protected override void OnUpdate()
		{
			//	check death
			if ( isDeath )
			{
				return;
			}

			//	normal step
			MoveUpdate();

			RotateUpdate();

			UdpateTalk();

			CheckOutOfBlock();

			UpdateWarningColor();

			// While tagged Thief it keeps trying to take the player's pizza each frame.
			if ( gameObject.tag == TagManager.GetTagStr( TagManager.Tag.Thief ) )
			{
				TakePlayersPizza();
			}

			if( isTaker )
			{
				UpdatePizza();
			}

			//	updata time
			accTime += Time.deltaTime;
		}

		private new void OnDestroy()
		{
			//	check valid
			if (aniPlayer != null)
			{
				aniPlayer.Stop();
			}


			//	stop other coroutine
			StopAllCoroutines();


			//	union singleton is invalid
			if ( ! Singleton<Event>.CheckInstance() )
			{
				return;
			}

			//	unregister event
			Singleton<Event>.Instance.RemoveObserver( GameMain.EventList.REWIND_POSITION, Event_RewindPosition );
			Singleton<Event>.Instance.RemoveObserver( GameMain.EventList.TAKE_PLAYERS_PIZZA, Event_TakePlayersPizza );
		}

		protected override void DoJumpEnd()
		{
			base.DoJumpEnd();

			//	and get Pizza is no environment state
			if (CurState != AIState.GET_PIZZA && CurState != AIState.ESCAPE)
			{
				// A finished jump hands control back to DECISION, except in GET_PIZZA and ESCAPE,
				// whose own loops wait on IsJumping and start the next hop themselves.
				CurState = AIState.DECISION;
			}
		}

		protected bool NextIsRiver()
		{
			// Looks one block ahead along +z, the direction the path is built toward.
			return ( Singleton<MapEngine>.Instance.GetBlockType( new Vector3( transform.position.x, transform.position.y, transform.position.z + Singleton<MapEngine>.Instance.BlockSizeZ ) ) == BlockInfo.BlockType.RIVER );
		}


		/// <summary>
		/// route is wait.
		/// </summary>
		/// <returns></returns>
		protected bool NextIsRiverOrRoad()
		{
			BlockInfo.BlockType blockType = Singleton<MapEngine>.Instance.GetBlockType( new Vector3( transform.position.x, transform.position.y, transform.position.z + Singleton<MapEngine>.Instance.BlockSizeZ ) );
			// Roads and cable car lanes count as hazards too, which shortens the thinking delay
			// before the next hop.
			if ( blockType == BlockInfo.BlockType.RIVER ||
			     blockType == BlockInfo.BlockType.CAR ||
			     blockType == BlockInfo.BlockType.CABLE_CAR )
			{
				return true;
			}
			return false;
		}

		//	override all special function

		//	============
		//	For Death
		public override void OnDeath( DeathType t )
		{

			aniPlayer.Stop();
			//	show death
			ShowDeathScene( t );

			//	die
			this.isDeath = true;
			// Clearing the tag stops the thief and fugitive checks that compare against the tag.
			gameObject.tag = TagManager.GetTagStr( TagManager.Tag.Untagged );
			//	play die sound
			if ( IsSoundValidDistance() )
			{
				Singleton<Sound>.Instance.PlayOnce( this.clipDie );
			}

			//	disable look at object component
			GetComponent<LookAtObject>().enabled = false;

			//	fade via
			StartCoroutine( FadeOutDestroy() );
		}

		//	============
		//	Warning For Player
		protected override void OnCollisionEnterNPC( Collision col )
		{
			//	Attack by player
			if ( col.transform.tag == TagManager.GetTagStr( TagManager.Tag.Character ) &&
			     CurState == AIState.ESCAPE )
			{
				// Knocked over by the player only while escaping; contact in any other state does
				// nothing here.
				PunchOfPlayer( col.contacts[0].normal );
			}
		}

		//	============
		//	Decision State
		private IEnumerator DECISION()
		{
			//	make path to river
			if ( pathfinder.MakePath( this, NextIsRiver() ) )
			{
				CurState = AIState.WAIT_FOR_PATH;
				yield break;
			}

			//	wait for recheck
			yield return new WaitForSeconds( 1.5f );

			//	make path again
			if ( pathfinder.MakePath( this, NextIsRiver() ) )
			{
				CurState = AIState.WAIT_FOR_PATH;
			}
			else
			{
				CurState = AIState.JUMP_TO_RANDOM;
			}
		}

		//	============
		//	Wait For Path Making
		private IEnumerator WAIT_FOR_PATH()
		{

			//	wait for done
			while ( ! pathfinder.IsDone() )
			{
				yield return new WaitForSeconds( 0.1f );
			}

			//	wait for think
			if ( NextIsRiverOrRoad() ) {
				yield return new WaitForSeconds( UnityEngine.Random.Range( 0.0f, 0.1f ) );
			}
			else
			{
				yield return new WaitForSeconds( UnityEngine.Random.Range( 0.0f, 0.3f ) );
			}

			// With no usable direction it chooses evenly between a random hop and a one second
			// rest.
			if ( pathfinder.NextDirection() == InputState.DRAG_DIRECTION.NONE )
			{
				if ( UnityEngine.Random.Range( 0, 100 ) < 50 )
				{
					CurState = AIState.JUMP_TO_RANDOM;
				}
				else
				{
					CurState = AIState.WAIT_FOR_SECOND;
				}
			}
			else
			{
				//	if next index is river index
				CurState = AIState.JUMP_TO_CHECKPOINT;
			}
		}

		//	============
		//	Jump To Next Checkpoint
		private IEnumerator JUMP_TO_CHECKPOINT()
		{
			// rotate head
			InputState.DRAG_DIRECTION turnDir = InputState.DRAG_DIRECTION.NONE;;
			switch ( pathfinder.NextDirection() )
			{
			case InputState.DRAG_DIRECTION.UP:
				turnDir = InputState.DRAG_DIRECTION.UP;
				break;
			case InputState.DRAG_DIRECTION.DOWN:
				turnDir = InputState.DRAG_DIRECTION.DOWN;
				break;
			case InputState.DRAG_DIRECTION.LEFT:
				turnDir = InputState.DRAG_DIRECTION.LEFT;
				break;
			case InputState.DRAG_DIRECTION.RIGHT:
				turnDir = InputState.DRAG_DIRECTION.RIGHT;
				break;
			}
			OnTurn( turnDir );

			//	wait for think
			if ( NextIsRiverOrRoad() ) {
				yield return new WaitForSeconds( UnityEngine.Random.Range( 0.0f, 0.08f ) );
			}
			else
			{
				yield return new WaitForSeconds( UnityEngine.Random.Range( 0.0f, 0.25f ) );
			}

			//	jump
			OnJumpUp();
		}

		//	============
		//	Jump To Next Random
		private IEnumerator JUMP_TO_RANDOM()
		{
			//	rotate head
			InputState.DRAG_DIRECTION turnDir = InputState.DRAG_DIRECTION.NONE;
			// Random.Range with ints excludes the upper bound, so only 0 or 1 come out and the
			// random hop is always sideways.
			switch ( UnityEngine.Random.Range( 0, 2 ) )
			{
			case 0:
				turnDir = InputState.DRAG_DIRECTION.LEFT;
				break;
			case 1:
				turnDir = InputState.DRAG_DIRECTION.RIGHT;
				break;
			}
			OnTurn( turnDir );

			//	wait for think
			yield return new WaitForSeconds( UnityEngine.Random.Range( 0.0f, 0.25f ) );

			//	jump
			OnJumpUp();
		}

		//	============
		//	Take a rest
		private IEnumerator WAIT_FOR_SECOND()
		{
			//	waiting for second
			yield return new WaitForSeconds( 1.0f );

			//	decision again
			CurState = AIState.DECISION;
		}

		//	============
		//	Jump to River
		private IEnumerator JUMP_TO_RIVER()
		{
			yield break;
		}


		//	============
		//	Wait For Player Rush
		private IEnumerator WAIT_FOR_PLAYER()
		{
			//	valid check and wait for start
			while ( Singleton<GameMain>.Instance.CurrentCharacter == null ||
			        Singleton<GameMain>.Instance.IsWaitForStart )
			{
				yield return new WaitForSeconds(1.0f);
			}

			//	when player is close homeless check player ap
			while ( transform.position.z + Singleton<MapEngine>.Instance.BlockSizeZ * 0.5f > Singleton<GameMain>.Instance.CurrentCharacter.transform.position.z )
			{
				yield return new WaitForSeconds( 1.0f );
			}

			//	show warning
			ShowWarningColor( Util.ToColor( 255, 255, 255, 255 ),
			                  Util.ToColor( 255, 64, 64, 255 ) );

			//	and decision
			CurState = AIState.DECISION;
		}

		//	============
		//	Take Away Pizza
		private IEnumerator GET_PIZZA()
		{
			//	thief homeless may attack player to get more
			if ( isTaker )
			{
				base.LoadPizza();

				//	if character doesn't has pizza
				int pizzaCount = Mathf.Max( Singleton<GameMain>.Instance.CurrentCharBase.GetLastGivePizza(), 1 );

				for ( int i = 0 ; i < pizzaCount ; i++ )
				{
					base.AddPizza();
				}
			}

			//	set homeless path mode
			pathfinder.CurPathMode = Pathfinder.PathMode.HOMELESS_COMEBACK;

			HideWarningColor();
			// Faster jump animation while carrying the pizza, scaled by the player's ability
			// weight; with a weight of 1 the clip plays at 2.5 times speed.
			aniPlayer[aniJumpUp.name].speed = 2.5f * Singleton<GameMain>.Instance.CurrentCharBase.ability.thiefJumpTimeWeight;

			GetComponent<LookAtObject>().enabled = false;
			Destroy( effectDirty );
			effectDirty = null;


			// The taker looks left, right, then back down before turning fugitive; the other
			// homeless skip this and become obstacles that walk the comeback path.
			if ( isTaker )
			{
				//	wait for view player
				OnTurn( InputState.DRAG_DIRECTION.LEFT );
				aniPlayer.Play( aniJumpUp.name );
				yield return new WaitForSeconds( 0.33f );
				OnTurn( InputState.DRAG_DIRECTION.RIGHT );
				aniPlayer.Play( aniJumpUp.name );
				yield return new WaitForSeconds( 0.33f );
				OnTurn( InputState.DRAG_DIRECTION.DOWN );
				aniPlayer.Play( aniJumpUp.name );

				//	delay
				yield return new WaitForSeconds( Random.Range( 0.6f, 1.0f ) );

				//	change tag
				gameObject.tag = TagManager.GetTagStr( TagManager.Tag.Fugitive );

				//	and escape
				CurState = AIState.ESCAPE;
				yield break;
			}

			//	tag become obstacle
			gameObject.tag = TagManager.GetTagStr( TagManager.Tag.Obstacle );

			// Loops for the rest of its life; a failed path or an empty direction waits 1.5
			// seconds and tries again rather than leaving the state.
			while ( true )
			{
				//	do path finding
				if ( ! pathfinder.MakePath( this, NextIsRiver() ) )
				{
					yield return new WaitForSeconds( 1.5f );
					continue;
				}

				//	wait for done
				while ( ! pathfinder.IsDone() )
				{
					yield return new WaitForSeconds( 0.1f );
				}

				//	if no path, just wait and path find again
				if ( pathfinder.NextDirection() == InputState.DRAG_DIRECTION.NONE )
				{
					yield return new WaitForSeconds( 1.5f );
					continue;
				}

				//	check next drection
				InputState.DRAG_DIRECTION turnDir = InputState.DRAG_DIRECTION.NONE;
				switch ( pathfinder.NextDirection() )
				{
				case InputState.DRAG_DIRECTION.UP:
					turnDir = InputState.DRAG_DIRECTION.UP;
					break;
				case InputState.DRAG_DIRECTION.DOWN:
					turnDir = InputState.DRAG_DIRECTION.DOWN;
					break;
				case InputState.DRAG_DIRECTION.LEFT:
					turnDir = InputState.DRAG_DIRECTION.LEFT;
					break;
				case InputState.DRAG_DIRECTION.RIGHT:
					turnDir = InputState.DRAG_DIRECTION.RIGHT;
					break;
				}

				//	rotate
				OnTurn( turnDir );

				//	delay for rotate
				yield return new WaitForSeconds( 0.1f );

				//	jump up
				OnJumpUp();

				//	wait for jump start
				yield return new WaitForSeconds( 0.1f );

				//	wait
				while ( IsJumping() )
				{
					yield return null;
				}
			}
		}

		//	============
		//	ESCAPE!!!!
		private IEnumerator ESCAPE()
		{
			//	make fugitive path
			pathfinder.CurPathMode = Pathfinder.PathMode.HOMELESS_ESCAPE;

			while ( true )
			{
				//	do path finding
				if ( ! pathfinder.MakePath( this, NextIsRiver() ) )
				{
					yield return new WaitForSeconds( 1.5f );
					continue;
				}

				//	wait for done
				while ( ! pathfinder.IsDone() )
				{
					yield return new WaitForSeconds( 0.1f );
				}

				//	if no path, just wait and path find again
				if ( pathfinder.NextDirection() == InputState.DRAG_DIRECTION.NONE )
				{
					yield return new WaitForSeconds( 1.5f );
					continue;
				}

				//	check next drection
				InputState.DRAG_DIRECTION turnDir = InputState.DRAG_DIRECTION.NONE;
				switch ( pathfinder.NextDirection() )
				{
				case InputState.DRAG_DIRECTION.UP:
					turnDir = InputState.DRAG_DIRECTION.UP;
					break;
				case InputState.DRAG_DIRECTION.DOWN:
					turnDir = InputState.DRAG_DIRECTION.DOWN;
					break;
				case InputState.DRAG_DIRECTION.LEFT:
					turnDir = InputState.DRAG_DIRECTION.LEFT;
					break;
				case InputState.DRAG_DIRECTION.RIGHT:
					turnDir = InputState.DRAG_DIRECTION.RIGHT;
					break;
				}

				//	rotate
				OnTurn( turnDir );

				//	delay for rotate
				yield return null;

				//	jump up
				OnJumpUp();

				//	wait for jump start
				yield return new WaitForSeconds( 0.1f );

				//	wait
				while ( IsJumping() )
				{
					yield return null;
				}
			}
		}


		/// <summary>
		/// load pizza.
		/// </summary>
		public override void LoadPizza()
		{
			// do not load pizza
		}
		
		/// <summary>
		/// add pizza.
		/// </summary>
		public override void AddPizza()
		{
			// do not add pizza
		}

		/// <summary>
		/// rewind to finish line
		/// </summary>
		/// <param name="rewindLength">Parameter.</param>
		/// The first parameter is rewind length. 
		/// The Vector3 is rewind start position;
		/// The Vector3 is rewind forward;
		public override void Event_RewindPosition( object[] rewindLength )
		{
			//	check valid
			if( this == null )
			{
				return;
			}
			base.Event_RewindPosition( rewindLength );

			// Positions shift on rewind, so the current path is rebuilt from the new place.
			pathfinder.RemakePath();
		}

		//	============
		//	Event
		public void Event_TakePlayersPizza( object[] taker )
		{
			//	tag is not Thief, do not
			//	the fugitive homeless thief is constant thief
			if ( gameObject.tag == TagManager.GetTagStr( TagManager.Tag.Homeless ) ||
			     CurState == AIState.GET_PIZZA ||
			     CurState == AIState.ESCAPE ||
			     IsDeath() )
			{
				return;
			}

			//	judge taker
			CharBase taker_ = (CharBase)taker[0];
			// Only the homeless that the event names becomes the taker; the others just rush if
			// they are already active.
			if ( taker_ == this )
			{
				isTaker = true;
			}

			//	receive rush signal
			if ( CurState != AIState.WAIT_FOR_PLAYER ||
			     isTaker )
			{
				// Stops the running state coroutine first, since the setter only starts the new
				// one and the old loop would keep steering the jump.
				StopAllCoroutines();
				CurState = AIState.GET_PIZZA;
			}
		}

	}
}
