/*
 * Holds the character roster as a singleton: which characters exist, how each is obtained, which
 * the player owns, and which is current. LoadMyCharInfo builds myChars from the localized
 * TableCharacter and the saved FileCharacter list. It is called lazily, and again on each language
 * change. Load instantiates a character prefab, gives it its roster entry and ability values, and
 * (when asked) makes it current and saves. Purchases flip ownership, persist it and award gold or
 * achievements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class CharManager : Singleton<CharManager>
	{
		/// <summary>
		/// One roster row. keep means owned. For package rows charKey is a package key, while
		/// charType points at the character the package grants.
		/// </summary>
		public class CharGetInfo
		{
			public enum GetRoute
			{
				FREE,
				GOLD,
				PAY,
				COMMON,
				IN_GAME,
				RARE,
				
				PACKAGE,
			}
			
			public CharType charType = CharType.CHEERLEADER;
			public string	charKey;
			public string	charName;
			public bool 	keep = true;
			public GetRoute	route;
			public GameObject go;
			public float	originScale = 1f;
			
			public string 	Price;
			
			public bool		isPlayed;
		}
		
		/// <summary>
		/// Order matters. The first seven values are the forest characters in Load. MAX is a count
		/// sentinel, and the roster loop makes one row per value below it.
		/// </summary>
		public enum CharType
		{
			CUTERACCOON,
			SLEEPYPANDA,
			DEPRESSEDLION,
			FLAMBOYANTBUFFALO,
			HIPHOPDOG,
			HUNGRYELEPHANT,
			SMARTPENGUIN,

			BEACHBABE,
			BIKER,
			BUSINESSMAN,
			CHEERLEADER,
			CLOWN,
			DOCTOR,
			EMO,
			FIREFIGHTER,
			FOOTBALLER,
			HIPPIE,
			LUCHADOR,
			MOUNTIE,
			NERD,
			BOOKIE,
			POLICE,
			PRISONER,
			GIRL,
			PUNK,
			RACER,
			RIOTCOP,
			ROADWORKER,
			ROBBER,
			SHERIFF,
			STREETMAN,
			TOURIST,
			TRUCKER,
			WAITRESS,
			MAX
		}
		
		public enum ConceptType
		{
			CITY,
			MILITARY,
			FOREST,
			
			NONE
		}
		
		ConceptType _curConcept = ConceptType.CITY;
		public ConceptType CurConcept
		{
			get { return _curConcept; }
			private set { _curConcept = value; }
		}
		
		public CharType CurChar { get; set; }
		
		/// <summary>
		/// Unlike GetCharIndex, this does not skip package rows. For a type with a package
		/// (CUTERACCOON, HIPHOPDOG, BEACHBABE, CLOWN) it returns the package row, index 0 to 3.
		/// First throws if no row matches, for example when CurChar is MAX.
		/// </summary>
		public int GetCurCharIndex()
		{
			return myChars.IndexOf(	myChars.Where(	t => t.charType == CurChar 	).First());
		}
		
		/// <summary>
		/// Returns the per-type row, which sits at 4 + (int)ct. Throws if ct is MAX.
		/// </summary>
		public int GetCharIndex(CharType ct)
		{
			return myChars.IndexOf(	myChars.Where(	t => t.charType == ct && t.route != CharGetInfo.GetRoute.PACKAGE	).First());
		}
		
		/// <summary>
		/// Layout: four package rows at indices 0 to 3, then one row per CharType at 4 + (int)type.
		/// FilterLockCharacter and GetDefaultCharacter index by this layout.
		/// </summary>
		protected List<CharGetInfo> myChars = new List<CharGetInfo>();
		
		protected List<CharType> inGameChars = new List<CharType>();
		protected List<CharType> commonChars = new List<CharType>();
		protected List<CharType> rareChars = new List<CharType>();
		
		protected override void Awake()
		{
			base.Awake();
			
			// A duplicate instance stops here, so it neither resets CurChar nor registers a second
			// observer.
			if (instance_ != this) return;

			// This triggers the first LoadMyCharInfo, because the roster is still empty.
			CurChar = GetDefaultCharacter();
			
			Singleton<Talmeria.Up.Event>.Instance.RegisterObserver(GameMain.EventList.LANGUAGE_CHANGED, OnLanguageChanged);
		}

		public override void ReleaseInstance()
		{
			if (!Singleton<Talmeria.Up.Event>.CheckInstance ()) return;
			Singleton<Talmeria.Up.Event>.Instance.RemoveObserver(GameMain.EventList.LANGUAGE_CHANGED, OnLanguageChanged);
		}
		
		private void OnLanguageChanged(object[] p)
		{
			// Names are localized, so the roster is rebuilt. That also resets every isPlayed flag
			// and rereads keep from the save.
			LoadMyCharInfo();
		}
		
		protected void LoadMyCharInfo()
		{
			Singleton<TableCharacter>.Instance.Load(Singleton<FontManager>.Instance.CurrentLanguage.ToString());
			
			
			myChars.Clear();
			inGameChars.Clear();
			rareChars.Clear();
			commonChars.Clear();
			
			{
				CharGetInfo cgi = new CharGetInfo();
				cgi.charType = CharType.CUTERACCOON;
				cgi.charKey = "PACKAGE01";
				cgi.charName = Singleton<TableCharacter>.Instance.GetName (cgi.charKey);
				cgi.route = CharGetInfo.GetRoute.PACKAGE;
				// Ownership is looked up by the granted character's type name, not by "PACKAGE01".
				// This package row and the CUTERACCOON row therefore share one saved flag.
				cgi.keep = Singleton<FileCharacter>.Instance.Exists (cgi.charType.ToString());
				cgi.isPlayed = false;
				
				myChars.Add(cgi);
			}
			
			{
				CharGetInfo cgi = new CharGetInfo();
				cgi.charType = CharType.HIPHOPDOG;
				cgi.charKey = "PACKAGE02";
				cgi.charName = Singleton<TableCharacter>.Instance.GetName (cgi.charKey);
				cgi.route = CharGetInfo.GetRoute.PACKAGE;
				cgi.keep = Singleton<FileCharacter>.Instance.Exists (cgi.charType.ToString());
				cgi.isPlayed = false;
				
				myChars.Add(cgi);
			}
			
			{
				CharGetInfo cgi = new CharGetInfo();
				cgi.charType = CharType.BEACHBABE;
				cgi.charKey = "PACKAGE03";
				cgi.charName = Singleton<TableCharacter>.Instance.GetName (cgi.charKey);
				cgi.route = CharGetInfo.GetRoute.PACKAGE;
				cgi.keep = Singleton<FileCharacter>.Instance.Exists (cgi.charType.ToString());
				cgi.isPlayed = false;
				
				myChars.Add(cgi);
			}
			
			{
				CharGetInfo cgi = new CharGetInfo();
				cgi.charType = CharType.CLOWN;
				cgi.charKey = "PACKAGE04";
				cgi.charName = Singleton<TableCharacter>.Instance.GetName (cgi.charKey);
				cgi.route = CharGetInfo.GetRoute.PACKAGE;
				cgi.keep = Singleton<FileCharacter>.Instance.Exists (cgi.charType.ToString());
				cgi.isPlayed = false;
				
				myChars.Add(cgi);
			}
			
			for (int i = 0; i < (int)CharType.MAX; i++)
			{
				CharGetInfo cgi = new CharGetInfo();
				cgi.charType = (CharType)i;
				cgi.charKey = cgi.charType.ToString();
				cgi.charName = Singleton<TableCharacter>.Instance.GetName (cgi.charKey);
				// The route comes from the table as text and is parsed into GetRoute.
				cgi.route = Util.ToEnum<CharGetInfo.GetRoute>(Singleton<TableCharacter>.Instance.GetRoute (cgi.charKey));
				cgi.keep = Singleton<FileCharacter>.Instance.Exists (cgi.charKey);
				cgi.isPlayed = false;
				
				switch(cgi.route)
				{
				// FREE characters count as owned whatever the save says. COMMON characters go into
				// both the common and in-game lists, and IN_GAME ones only into the in-game list.
				// PAY, GOLD and PACKAGE routes join no list.
				case CharGetInfo.GetRoute.FREE:		cgi.keep = true;					break;
				case CharGetInfo.GetRoute.IN_GAME:	inGameChars.Add(cgi.charType);		break;
				case CharGetInfo.GetRoute.COMMON:	commonChars.Add(cgi.charType); inGameChars.Add(cgi.charType);		break;
				case CharGetInfo.GetRoute.RARE:		rareChars.Add(cgi.charType);		break;
				}
				
				myChars.Add(cgi);
			}
		}
		
		public List<CharGetInfo> GetCharInfo() {	return myChars; }
		
		public List<CharType> GetInGameChars() 	{	return inGameChars;	}
		
		public List<CharType> GetCommonCharacters()
		{
			return commonChars;
		}
		
		public bool HasLockedCommonCharacter()
		{
			GetCommonCharacters();
			
			for (int i = 0; i < commonChars.Count; i++)
			{
				// True as soon as any common character's per-type row is not owned.
				if (!myChars[GetCharIndex(commonChars[i])].keep) return true;
			}
			
			return false;
		}
		
		public bool CheckKeep(CharType t)
		{
			CharGetInfo cgi = myChars.Where ( tt => t == tt.charType && tt.route != CharGetInfo.GetRoute.PACKAGE ).First ();
			return cgi.keep;
		}
		
		public List<CharType> GetRareCharacters()
		{
			return rareChars;
		}
		
		public CharType GetDefaultCharacter()
		{			
			if (myChars.Count < 1) LoadMyCharInfo();
			
			// Scans package rows first, so an owned package returns its character type. If nothing
			// is owned it returns MAX, which the index lookups above cannot find.
			for (int i = 0; i < 4 + (int)CharType.MAX; i++)
			{
				if (myChars [i].keep)
				{
					Debug.Log ("== GetDefaultCharacter ==");
					return myChars [i].charType;
				}
			}
			return CharType.MAX;
		}
		
		public bool DoesHave(CharType ct)
		{
			foreach (CharGetInfo i in myChars)
			{
				// Checks every row, package rows included.
				if (ct == i.charType && i.keep) return true;
			}
			
			return false;
		}
		
		public CharGetInfo GetCurrentCharInfo()
		{
			return myChars.Where(t => CurChar == t.charType).First();
		}
		
		public List<CharType> FilterLockCharacter()
		{
			List<CharType> l = new List<CharType>();
			
			// Starts at 4 to leave out the package rows.
			for (int i = 4; i < 4 + (int)CharType.MAX; i++)
			{
				if (!myChars[i].keep) l.Add(myChars[i].charType);
			}
			
			return l;
		}
		
		public List<CharType> FilterLockCharacter(CharGetInfo.GetRoute route)
		{
			List<CharType> l = new List<CharType>();
			
			for (int i = 4; i < 4 + (int)CharType.MAX; i++)
			{
				if (!myChars[i].keep && myChars[i].route == route) l.Add(myChars[i].charType);
			}
			
			return l;
		}
		
		public void OnPurchased(string itemID)
		{
			for (int i = 0; i < myChars.Count; i++)
			{
				// itemID must be lowercase, for example "package01" or "cuteraccoon". Only the
				// first matching row is handled, and an already owned row changes nothing.
				if (myChars[i].charKey.ToLower() == itemID)
				{
					if (!myChars[i].keep)
					{
						myChars[i].keep = true;
						//	give 300 gold when getting a package character
						if (myChars[i].route == CharGetInfo.GetRoute.PACKAGE)
						{
							Singleton<GameMain>.Instance.Gold += 300;
						}
						
						// Marks as owned every row whose localized name equals this row's name.
						for (int ii = 0; ii < myChars.Count; ii++)
						{
							if (myChars[ii].charName == myChars[i].charName)
							{
								myChars[ii].keep = true;
							}
						}
						// Saved under charType. Buying "package01" stores CUTERACCOON, so after a
						// rebuild both that package row and the CUTERACCOON row read as owned.
						Singleton<FileCharacter>.Instance.AddCharacter(myChars[i].charType.ToString());
						Singleton<FileCharacter>.Instance.AddNewChar(myChars[i].charType.ToString());
						
						Singleton<Achievement>.Instance.SetAchievement(Achievement.ACHIEVEMENT.UNLOCK_CHARACTER, 1);
						
						Singleton<GameMain>.Instance.SaveToFile();
						
						// Moves likeUsStep from 0 to 1 only on the first purchase that reaches
						// this point.
						if (Singleton<FileOption>.Instance.likeUsStep == 0)
						{
							Singleton<FileOption>.Instance.likeUsStep = 1;
							Singleton<GameMain>.Instance.SaveToFile_Option();
						}
					}
					break;
				}
			}
		}
		
		public void OnPurchasedCancel(string itemID)
		{
			for (int i = 0; i < myChars.Count; i++)
			{
				if (myChars[i].charKey.ToLower() == itemID)
				{
					// Only this row's keep is cleared. Other rows with the same name stay owned
					// until the roster is rebuilt from the save, and any package gold stays.
					myChars[i].keep = false;
					
					Singleton<FileCharacter>.Instance.RemoveCharacter(myChars[i].charType.ToString());
					
					Singleton<GameMain>.Instance.SaveToFile();
					break;
				}
			}
		}

		public GameObject Load(CharType t, bool applyConcept = true)
		{
			if (myChars.Count < 1) LoadMyCharInfo ();
			
			// The concept is set before the prefab loads, so it changes even when loading fails.
			switch (t)
			{
			case CharType.CUTERACCOON:
			case CharType.SLEEPYPANDA:
			case CharType.DEPRESSEDLION:
			case CharType.FLAMBOYANTBUFFALO:
			case CharType.HIPHOPDOG:
			case CharType.HUNGRYELEPHANT:
			case CharType.SMARTPENGUIN:		CurConcept = ConceptType.FOREST;		break;
			default:						CurConcept = ConceptType.CITY;			break;
			}
			
			GameObject go = Singleton<Resource>.Instance.LoadInstance<GameObject>("Char/prefabs/" + t.ToString());
			if (go == null) 
			{
				Debug.LogError("Char Load fail : " + t);
				return null;
			}
			
			// The prefab always receives the per-type row, never a package row.
			CharGetInfo cgi = myChars.Where(tt => tt.charType == t && tt.route != CharGetInfo.GetRoute.PACKAGE ).First();
			
			go.GetComponent<CharBase>().MyInfo = cgi;
			
			// Each character changes only the fields listed for it. Every other CharAbility field
			// keeps its default.
			CharAbility ability = new CharAbility();
			switch (t)
			{
			case CharType.HUNGRYELEPHANT:
				ability.pizzaAddInterval = 4f;
				break;
				
			case CharType.CUTERACCOON:
				ability.gainGems = 15f;
				break;
				
			case CharType.SLEEPYPANDA:
				ability.pizzaDefenceMin = 1;
				ability.pizzaDefenceMax = 2;
				break;
				
				
			case CharType.SMARTPENGUIN:
				ability.jumpTimeWeight = 0.7f;
				break;
				
			case CharType.FLAMBOYANTBUFFALO:
				ability.thiefJumpTimeWeight = 1.4f;
				break;
				
			case CharType.HIPHOPDOG:
				ability.carSpeedWeight = 0.75f;
				break;
				
			case CharType.DEPRESSEDLION:
				ability.gangJumpTimeWeight = 1.4f;
				ability.timeOutAdjust = 5;
				break;
			}
			
			go.GetComponent<CharBase>().ability = ability;
			
			// With applyConcept false, the character is only built: the filter, CurChar, the save
			// and the music stay as they are.
			if (applyConcept)
			{
				// The integer Range excludes the upper bound, so this picks 0, 1 or 2 evenly.
				switch (UnityEngine.Random.Range(0, 3))
				{
				case 0:		GameMain.Instance.postEffect.SetFilter(PostEffect.EffectType.NORMAL);	break;
				case 1:		GameMain.Instance.postEffect.SetFilter(PostEffect.EffectType.RAIN);	break;
				case 2:		GameMain.Instance.postEffect.SetFilter(PostEffect.EffectType.SUNSET);	break;
				}
				
				CurChar = t;
				
				GameMain.Instance.SaveToFile();
				
				if (CurChar == CharType.HIPHOPDOG)
				{
					GameMain.Instance.bgm.Play(SoundBGM.BGMList.HIPHOP);
				}
			}
			return go;
		}
		
		/// <summary>
		/// Removes every object tagged Character, not only those made by Load.
		/// </summary>
		public void DestroyAllCharacter()
		{
			GameObject[] gos = GameObject.FindGameObjectsWithTag(TagManager.GetTagStr(TagManager.Tag.Character));
			
			for (int i = 0; i < gos.Length; i++)
			{
				Destroy(gos[i]);
			}
		}
		
		public void SetPlayCharacter()
		{
			if (myChars != null)
			{
				// The per-type entry, past the four package entries.
				int index = GetCharIndex(CurChar);
				int	count = 0;
				myChars[index].isPlayed = true;
				Debug.Log("=====> Play : " + index);
				
				// Counts played rows across the whole roster. Package rows are never marked here,
				// so this is the number of distinct characters played since the last rebuild.
				for (int i = 0; i < myChars.Count; i++)
				{
					if (myChars[i].isPlayed) count++;
				}
				
				// The achievement is queued on the fifth played character and again on every later
				// call.
				if (count >= 5)
				{
					Debug.Log("=====> Play 5 Character <=====");
					Singleton<GooglePlayManager>.Instance.QueueAchi("ACHIEVEMENT_ID_PLACEHOLDER");
				}
			}
		}
	}
}
