/*
 * Collects game-wide constants and lookups: scene numbers, object tags, layer numbers, scoring and
 * fever values, player-facing notices and the character roster. The roster has two numberings, the
 * CharacterType enum and zero-based array indices, and GetIndex and GetCharacterType convert
 * between them; the slot components use GetIndex to pick which child object to show.
 */
using UnityEngine;

public class GlobalDictionary
{
	/// <summary>
	/// NONE is 0 and ALIEN 1, so for the fifteen roster members from ALIEN to UNKNWON_FRIEND the
	/// enum value is one more than the matching *_INDEX constant; NONE and Random have no index.
	/// </summary>
	public enum CharacterType{
		NONE, ALIEN,					//0,1
		CRISTIANO_RONALDO,				//2
		LIONEL_MESSI,					//3
		IKER_CASILLAS,					//4
		MARIO_GOTZE,					//5
		LEE_CHUNG_YONG,					//6
		VICTOR_MOSES,					//7
		RADAMEL_FALCAO,					//8
		WU_LEI,							//9
		STEPHAN_EL_SHAARAWY,			//10
		LANDON_DONOVAN,					//11
		ALEKANDR_KERZHAKOV,				//12
		OSCAR_DOS_SANTOS,				//13		
		WAYNE_ROONEY,					//14
		UNKNWON_FRIEND,					//15
		Random							//16
	};

	/// <summary>
	/// Seconds per frame at 60 frames per second, about 0.0167.
	/// </summary>
	public const float frameInterval = 1.0f/60.0f;
	
	public const float TwoPI = 6.283185f;
	public const float PI = 3.1415925f;
	public const float HalfPI = 1.57079637f;
	public const float QuarterPI = 0.7853981f;
	public const float NearPI = 2.35619450f;

	public const int GameTitleLoadLevel = 0;
	public const int LobbyLoadLevel = 1;
	public const int SinglePlayLoadLevel = 2;
	public const int MultiPlayMatchingLoadLevel = 3;	
	public const int MultiPlayLoadLevel = 4;
	public const int SinglePlayResultLevel = 5;
	public const int MultiPlayResultLevel = 6;


	/// <summary>
	/// Tag names kept as constants so every tag comparison shares one spelling, which must match a
	/// tag defined in the Unity project.
	/// </summary>
	public const string 	PLAYER_TAG 		= "Player";
	public const string 	BALL_TAG = "Ball";
	public const string 	SPACE_SHIP_TAG = "SpaceShip";
	public const string 	GROUND_TAG = "Ground";

	/// <summary>
	/// Unity reserves layers 0 to 7 as built-in, so 8 and 9 are the first two user layers.
	/// </summary>
	public const int		ComboUILayer = 8;
	public const int		GameGUILayer = 9;
	
	public const int		SCORE_COMBO_NORMAL = 10;
	/// <summary>
	/// Derived from the normal value, so an impact combo scores 10 * 10 = 100 and changing
	/// SCORE_COMBO_NORMAL rescales it too.
	/// </summary>
	public const int		SCORE_COMBO_IMPACT = SCORE_COMBO_NORMAL*10;
	public const int		SCORE_COMBO_FACTOR = 5;
	public const int		SCORE_COMBO_BONUS_7_UNDER = 100;
	public const int		SCORE_COMBO_BONUS_7_OVER = 1000;
	
	public const int		MAX_FEVER_GUAGE = 100;
	public const float		FEVER_TIME = 15.0f;	
	public const int		FEVER_NORMAL = 2;
	public const int		FEVER_IMPACT = 2;	
	public const int		FEVER_COUNT_ATTACK = 10;	
	public const int		FEVER_COMBO_BONUS_7_UNDER = 5;
	public const int		FEVER_COMBO_BONUS_7_OVER = 10;


	/// <summary>
	/// Zero-based positions into per-character arrays such as NameTagSlot.nameTags and
	/// PhotoSlot.photos, in the same order as the enum; UNKNOWN_INDEX = -1 means the type has no
	/// slot.
	/// </summary>
	public const int		ALIEN_INDEX = 0;
	public const int		CRISTIANO_RONALDO_INDEX = 1;
	public const int		LIONEL_MESSI_INDEX = 2;
	public const int		IKER_CASILLAS_INDEX = 3;
	public const int		MARIO_GOTZE_INDEX = 4;
	public const int		LEE_CHUNG_YONG_INDEX = 5;
	public const int		VICTOR_MOSES_INDEX = 6;
	public const int		RADAMEL_FALCAO_INDEX = 7;
	public const int		WU_LEI_INDEX = 8;
	public const int		STEPHAN_EL_SHAARAWY_INDEX = 9;
	public const int		LANDON_DONOVAN_INDEX = 10;
	public const int		ALEKANDR_KERZHAKOV_INDEX = 11;
	public const int		OSCAR_DOS_SANTOS_INDEX = 12;
	public const int		WAYNE_ROONEY_INDEX = 13;
	public const int		UNKNOWN_FRIEND_INDEX = 14;
	public const int		UNKNOWN_INDEX = -1;
	
	/// <summary>
	/// Maps a roster type to its array index through the switch, e.g. ALIEN (enum 1) gives 0 and
	/// UNKNWON_FRIEND (enum 15) gives 14; NONE, Random or any other cast value falls to the default
	/// and gives -1.
	/// </summary>
	public static int GetIndex(CharacterType type)
	{
		switch (type) {
			case CharacterType.ALIEN: return ALIEN_INDEX;
			case CharacterType.CRISTIANO_RONALDO: return CRISTIANO_RONALDO_INDEX;
			case CharacterType.LIONEL_MESSI: return LIONEL_MESSI_INDEX;
			case CharacterType.IKER_CASILLAS: return IKER_CASILLAS_INDEX;
			case CharacterType.MARIO_GOTZE: return MARIO_GOTZE_INDEX;
			case CharacterType.LEE_CHUNG_YONG: return LEE_CHUNG_YONG_INDEX;
			case CharacterType.VICTOR_MOSES: return VICTOR_MOSES_INDEX;
			case CharacterType.RADAMEL_FALCAO: return RADAMEL_FALCAO_INDEX;
			case CharacterType.WU_LEI: return WU_LEI_INDEX;
			case CharacterType.STEPHAN_EL_SHAARAWY: return STEPHAN_EL_SHAARAWY_INDEX;
			case CharacterType.LANDON_DONOVAN: return LANDON_DONOVAN_INDEX;
			case CharacterType.ALEKANDR_KERZHAKOV: return ALEKANDR_KERZHAKOV_INDEX;
			case CharacterType.OSCAR_DOS_SANTOS: return OSCAR_DOS_SANTOS_INDEX;
			case CharacterType.WAYNE_ROONEY: return WAYNE_ROONEY_INDEX;
			case CharacterType.UNKNWON_FRIEND:  return UNKNOWN_FRIEND_INDEX;
			default: return UNKNOWN_INDEX;
		}
	}

	/// <summary>
	/// Reverses GetIndex for 0 to 14; every other integer, -1 included, gives NONE, and Random is
	/// never returned, so GetIndex followed by GetCharacterType turns Random into NONE.
	/// </summary>
	public static CharacterType GetCharacterType(int index)
	{
		switch (index)
		{
		// These case labels compile only because the *_INDEX fields are const; making them static
		// readonly would break this switch.
		case GlobalDictionary.ALIEN_INDEX: return CharacterType.ALIEN;
		case GlobalDictionary.CRISTIANO_RONALDO_INDEX: return CharacterType.CRISTIANO_RONALDO;
		case GlobalDictionary.LIONEL_MESSI_INDEX: return CharacterType.LIONEL_MESSI;
		case GlobalDictionary.IKER_CASILLAS_INDEX: return CharacterType.IKER_CASILLAS;
		case GlobalDictionary.MARIO_GOTZE_INDEX: return CharacterType.MARIO_GOTZE;
		case GlobalDictionary.LEE_CHUNG_YONG_INDEX: return CharacterType.LEE_CHUNG_YONG;
		case GlobalDictionary.VICTOR_MOSES_INDEX: return CharacterType.VICTOR_MOSES;
		case GlobalDictionary.RADAMEL_FALCAO_INDEX: return CharacterType.RADAMEL_FALCAO;
		case GlobalDictionary.WU_LEI_INDEX: return CharacterType.WU_LEI;
		case GlobalDictionary.STEPHAN_EL_SHAARAWY_INDEX: return CharacterType.STEPHAN_EL_SHAARAWY;
		case GlobalDictionary.LANDON_DONOVAN_INDEX: return CharacterType.LANDON_DONOVAN;
		case GlobalDictionary.ALEKANDR_KERZHAKOV_INDEX: return CharacterType.ALEKANDR_KERZHAKOV;
		case GlobalDictionary.OSCAR_DOS_SANTOS_INDEX: return CharacterType.OSCAR_DOS_SANTOS;
		case GlobalDictionary.WAYNE_ROONEY_INDEX: return CharacterType.WAYNE_ROONEY;
		case GlobalDictionary.UNKNOWN_FRIEND_INDEX: return CharacterType.UNKNWON_FRIEND;
		default: return CharacterType.NONE;
		}
	}

	/// <summary>
	/// Player-facing messages; each embedded \n starts a new line in the displayed text.
	/// </summary>
	public const string NOTICE_GROUP_PLAY_NOT_SUPPORTED 	= "GroupPlay is not supported.\n Quavilor mobile device with \nAndroid 4.3 required for Group Play.";
	public const string NOTICE_GROUP_PLAY_CONNECTING 		= "GroupPlay is connecting...";
	public const string NOTICE_GROUP_PLAY_DISCONNECTED 		= "GroupPlay Disconnected.";
	public const string NOTICE_EXIT 						= "Are you sure you want to exit?";
	public const string NOTICE_OPPONENT_LEFT				= "GroupPlay Disconnected.\nThe opponent has left the match.";
	public const string NOTICE_REGISTRATION_NETWORK_PROBLEM	= "There was a problem with the network.\n";
	public const string NOTICE_BAD_NETWORKING               = "Paused\n\nNetwork is unstable.";
}
